/*
 * Supplies viewer map data from the ProxyUnityToWindowsPhone Proxy through a lazily created
 * instance. BuildMap fetches the building JSON, then one JSON per floor, per hidden topic id and
 * per category id, parsing each with a fresh MapBuilder. Most other members return fixed values:
 * null image bytes, empty dictionaries and strings, green wireframes, a clear background, and
 * callbacks that do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VDMapUtils;
using VDMapUtils.Map;
using ProxyUnityToWindowsPhone;

public class ProxyUnityToWP8 : IMapDataHandler
{
    private ProxyUnityToWP8()
    {
    }

    /// <summary>
    /// Created on the first read of Instance and kept in this static field afterwards.
    /// </summary>
    private static ProxyUnityToWP8 _instance = null;

    public bool IsPaused { get; private set; }

    public static ProxyUnityToWP8 Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyUnityToWP8();
            }
            return _instance;
        }
    }

    public MapDataJsonLight BuildMap()
    {
        MapDataJsonLight mapDatas = new MapDataJsonLight();

        string json = Proxy.GetBuildingJson();
        // A null or empty result is only logged; parsing still goes ahead with it.
        if (json == null || json.Length == 0)
        {
            Logger.DebugLog("Json is null!!!!");
        }

        MapBuilder mapBuilder = new MapBuilder(ref json);
        mapDatas.Building = mapBuilder.GetBuilding();

        // Sized from Building.Floors and filled in the same order, so Floors[i] is the full form
        // of Building.Floors[i].
        mapDatas.Floors = new FloorFullJson[mapDatas.Building.Floors.Length];

        int index = 0;
        foreach (FloorLightJson floor in mapDatas.Building.Floors)
        {
            Logger.DebugLog("Getting floor: " + floor.TextResource.Name);

            // Each floor's JSON is requested by its text resource name.
            json = Proxy.GetFloorJson(floor.TextResource.Name);
            if (json == null || json.Length == 0)
            {
                Logger.DebugLog("Json is null!!!!");
            }
            
            mapBuilder = new MapBuilder(ref json);
            mapDatas.Floors[index] = mapBuilder.GetFullFloor();
            index++;
        }

        index = 0;
        mapDatas.HiddenTopics = new Dictionary<int, HiddenTopic>();
        foreach (Int32 id in mapDatas.Building.HiddenTopicsId)
        {
            json = Proxy.GetHiddenTopicJson(id);
            mapBuilder = new MapBuilder(ref json);
            HiddenTopic hiddenTopic = mapBuilder.GetHiddenTopic();
            // Keyed by the id the parsed topic reports; Dictionary.Add throws if two topics report
            // the same id.
            mapDatas.HiddenTopics.Add(hiddenTopic.Id, hiddenTopic);
        }
        index = 0;
        mapDatas.Categories = new Dictionary<int, Category>();
        foreach (Int32 id in mapDatas.Building.CategoriesId)
        {
            json = Proxy.GetCategoriesJson(id);
            mapBuilder = new MapBuilder(ref json);
            Category category = mapBuilder.GetCategory();
            // Same keying as hidden topics, so a repeated category id also makes Add throw.
            mapDatas.Categories.Add(category.Id, category);
        }

        // Node points and path edges start empty, matching what GetNodePoints and GetPathEdges
        // return.
        mapDatas.Building.NodePoints = new Dictionary<int, NodePoint>();
        mapDatas.Building.PathEdges = new Dictionary<int, VDMapUtils.Map.Path>();
        return mapDatas;
    }

    public byte[] GetDestinationPhoto(int id)
    {
        return null;
    }

    public byte[] GetDestinationMapLogo(int id, int langId)
    {
        return null;
    }

    public byte[] GetTopicLogo(int id, int langId)
    {
        return null;
    }

    public byte[] GetFloorTexture(string id)
    {
        return null;
    }

    public string GetFloorPath(string id)
    {
        // Builds an asset path from the id, e.g. id "2" gives Assets/MapData/Floors/2/Texture.png.
        return string.Format("Assets/MapData/Floors/{0}/Texture.png", id);
    }

    public Dictionary<int, NodePoint> GetNodePoints()
    {
        return new Dictionary<int, NodePoint>();
    }

    public Dictionary<int, VDMapUtils.Map.Path> GetPathEdges()
    {
        return new Dictionary<int, VDMapUtils.Map.Path>();
    }

    public Vector3 GetInitialCameraOrientation()
    {
        return Vector3.zero;
    }

    public bool GetWireframesColor(out Color color)
    {
        // Returns true with a fixed green, so callers treat the wireframe colour as supplied.
        color = Color.green;
        return true;
    }

    public int[] GetImportantCategoriesId()
    {
        // Fixed ids 0 to 4, independent of the categories BuildMap loaded.
        return new int[]{ 0,
            1,
            2,
            3,
            4};
    }

    public bool GetUnityBackgroundColor(out Color color)
    {
        // Returns true with a fully transparent colour as the background.
        color = Color.clear;
        return true;
    }


    public byte[] GetShopInfoButtonTextureRaw()
    {
        return null; 
    }

    public string GetShopInfoButtonTexture()
    {
        return "test.png";
    }

    public void OnChangeFloor(string id)
    {
    }

    public void SelectDestination(int id)
    {
    }

    public string GetItineraryJson()
    {
        return string.Empty;
    }

    public void SetItinerary(string[] instructions)
    {
    }

    public void SendMapIsReady()
    {
    }

    public void GoToShopInfo(int id)
    {
    }
    public long GetFloorTextureSizeMax()
    {
        return Floor._TEXTURE_SIZE_MAX_DEFAULT;
    }

    public bool EnableDrawWireframe()
    {
        return false;
    }

    public bool EnableDrawJustTopWireframe()
    {
        return false;
    }

    public bool EnableTesterMode()
    {
        return true;
    }

    public byte[] GetDefaultLogo()
    {
        return null;
    }

    public float GetSelectionDestinationZoomCoef()
    {
        return 1;
    }

    public float GetSelectionPathZoomCoef()
    {
        return 1;
    }

    public bool EnableClickOnLogo()
    {
        return true;
    }
}
