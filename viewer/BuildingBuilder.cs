/*
 * Builds the building from the raw data string on a ThreadHelper worker and stores it in the
 * shared map data object. It then logs how long that took and invokes the callback.
 */
using System;

public class BuildingBuilder : ThreadHelper
{
	private string _data;
	private VDMapUtils.MapDataJsonLight _mapdata;
	private Action _callback;

    public BuildingBuilder(ref string data, ref VDMapUtils.MapDataJsonLight mapdata, Action callback)
	{
		_data = data;
		_mapdata = mapdata;
		_callback = callback;
	}
	protected override void ThreadFunction()
	{
        MapBuilder mapBuilder = new MapBuilder(ref _data);
        // Marks the start time so LogTime can report how long GetBuilding took.
        DateTime time = DateTime.Now;
        _mapdata.Building = mapBuilder.GetBuilding();
        Logger.LogTime("SetBuilding", time);

        OnFinished();
	}
	protected override void OnFinished()
	{
		_callback();
	}
}
