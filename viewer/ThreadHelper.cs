using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs ThreadFunction on a worker thread. Update, polled from the main thread, returns true and
/// calls OnFinished once that thread is done, and false before.
/// </summary>
public abstract class ThreadHelper
{
    private volatile bool _isDone = false;
    private Thread _thread = null;

    public bool IsDone
    {
        get { return _isDone; }
    }

    public virtual void Start()
    {
        _isDone = false;
        _thread = new Thread(Run);
        _thread.IsBackground = true;
        _thread.Start();
    }

    public virtual bool Update()
    {
        if (IsDone)
        {
            OnFinished();
            return true;
        }
        return false;
    }

    protected abstract void ThreadFunction();

    protected virtual void OnFinished()
    {
    }

    private void Run()
    {
        try
        {
            ThreadFunction();
        }
        catch (Exception e)
        {
            // As the engine does for its threads, the failure is logged and the thread ends.
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
        finally
        {
            _isDone = true;
        }
    }
}
