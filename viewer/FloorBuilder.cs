/*
 * Parses one floor's JSON through ThreadHelper. It builds a FloorFullJson, stores it into the
 * shared map at the floor id, logs the elapsed time, then passes the floor name to the callback.
 */
using UnityEngine;
using VDMapUtils;
using VDMapUtils.Map;
using System;

public class FloorBuilder : ThreadHelper
{
  private string _data;
  private string _floorName;
  private int _floorId;
  private MapDataJsonLight _mapdata;
  private Action<string> _callback;

	public FloorBuilder(int floorId, string floorName, ref string data, ref MapDataJsonLight mapdata, Action<string> callback)
	{
		_data = data;
    _floorName = floorName;
    _floorId = floorId;
    _mapdata = mapdata;
    _callback = callback;
	}

	protected override void ThreadFunction()
	{
    MapBuilder mapBuilder = new MapBuilder(ref _data);
    DateTime start = System.DateTime.Now;
    // _mapdata.Floors must already be allocated with a length greater than _floorId.
    _mapdata.Floors[_floorId] = mapBuilder.GetFullFloor();
    Logger.LogTime("SetFloor", start);
    OnFinished();
  }

  /// <summary>
  /// Called directly at the end of ThreadFunction, so the callback runs on the thread that did the
  /// parse.
  /// </summary>
  protected override void OnFinished()
  {
    _callback(_floorName);
  }
}
