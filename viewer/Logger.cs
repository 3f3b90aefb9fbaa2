/*
 * Static helpers: DebugLog passes text to Unity's Debug.Log, LogTime does nothing, and OnGuiClick
 * is a shared flag.
 */
using UnityEngine;
using System;

using VDConstants;

public class Logger {

	public Logger () {
	}
	
	#region tools

    public static bool OnGuiClick { get; set; }


	public static void DebugLog(string msg){

        Debug.Log(msg);
	}

    public static void LogTime(string functionName, System.DateTime startTime) 
    {
    }
	#endregion

}
