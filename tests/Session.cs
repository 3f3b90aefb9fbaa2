using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// A run of the example host, started as the app starts the viewer and run until the app has heard
/// Launch; the viewer's singletons start afresh, as in a new process.
/// </summary>
public sealed class Session
{
    public ViewerHost Host { get; private set; }
    public List<string> Log { get; } = new List<string>();

    private static Session _current;

    static Session()
    {
        Debug.Logged += (line, error) => { Session s = _current; if (s != null) lock (s.Log) s.Log.Add(line); };
    }

    public Session(RuntimePlatform platform = RuntimePlatform.Android, bool testerMode = true)
    {
        _current = this;
        Host = NewHost(platform);
        Host.App.TesterMode = testerMode;
        Host.Start();
        // Only the Android proxy tells the app that the map is ready; elsewhere the same time passes.
        if (platform != RuntimePlatform.Android) Host.Frames(200);
        for (int i = 0; i < 600 && platform == RuntimePlatform.Android && !Calls.Contains("Launch"); i++) Host.Frames(1);
        Assert.True(platform != RuntimePlatform.Android || Calls.Contains("Launch"));
    }

    /// <summary>A host over the sample map, with the viewer's singletons started afresh.</summary>
    public static ViewerHost NewHost(RuntimePlatform platform)
    {
        typeof(ProxyUnityToEclipse).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        RendererSettings.Instance.SetDefaultOptions();
        return new ViewerHost(Paths.MapData(), platform);
    }

    public List<string> Calls { get { lock (Host.AppCalls) return Host.AppCalls.ToList(); } }
    public Building Building { get { return GameObject.Find("BuildingObject").GetComponent<Building>(); } }
    public Transform Rail { get { return Building.RefVDCamera.SelectedCameraRail; } }
    public Camera Camera { get { return Building.RefVDCamera.SelectedCamera; } }

    public void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Execute(line);
    }

    public void Frames(int count) { Host.Frames(count); }

    public Block Block(int shapeId)
    {
        return Building.FloorScripts.Values.SelectMany(f => f.BlocksScript).First(b => b.ShapeId == shapeId);
    }

    /// <summary>Where a world point shows on the screen (pixels, y from the bottom).</summary>
    public string ScreenPoint(Vector3 world)
    {
        Transform t = Camera.transform;
        Vector3 local = Quaternion.Inverse(t.rotation) * (world - t.position);
        float tan = (float)Math.Tan(Camera.fieldOfView * Mathf.Deg2Rad / 2f), aspect = (float)Screen.width / Screen.height;
        float x = (local.x / (local.z * tan * aspect) + 1f) / 2f * Screen.width, y = (local.y / (local.z * tan) + 1f) / 2f * Screen.height;
        return FormattableString.Invariant($"{x} {y}");
    }

    public string ScreenCentre { get { return (Screen.width / 2) + " " + (Screen.height / 2); } }

    public static bool Near(Vector3 a, Vector3 b, float tolerance = 0.5f) { return Vector3.Distance(a, b) < tolerance; }
}
