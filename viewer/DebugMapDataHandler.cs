/*
 * Serves map content for debugging by reading JSON and PNG files from the fixed device folder
 * /storage/emulated/0/.MapData. BuildMap reads building.json first. It then uses the floor names
 * and the topic and category ids listed there to find one JSON file per item, and passes each
 * file's text to a new MapBuilder. The image getters build a path from an id and return the file's
 * bytes, or null when the file is absent. Members this source cannot answer throw
 * NotSupportedException, as do the explicit interface versions of GetNodePoints and GetPathEdges.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using SimpleJSON;
using VDMapUtils;
using VDMapUtils.Map;
using Path = System.IO.Path;

public class DebugMapDataHandler : IMapDataHandler
{
	/// <summary>
	/// Set to Application.persistentDataPath on the first Instance access; the paths below are
	/// built from the fixed storage folder instead.
	/// </summary>
	private static string _rootPath;

	private DebugMapDataHandler()
	{
		DisplayLogs = false;
	}
  private static DebugMapDataHandler _instance = null;

  /// <summary>
  /// Calls made through IMapDataHandler throw here, while BuildMap fills node points and path edges
  /// through the private methods of the same names.
  /// </summary>
  Dictionary<int, NodePoint> IMapDataHandler.GetNodePoints()
  {
    throw new System.NotSupportedException();
  }

  Dictionary<int, VDMapUtils.Map.Path> IMapDataHandler.GetPathEdges()
  {
    throw new System.NotSupportedException();
  }

  public bool DisplayLogs
  {
    get;
    private set;
  }

  /// <summary>
  /// Creates the single handler lazily on first access and records the persistent data path at that
  /// moment; later accesses return the same object.
  /// </summary>
  public static DebugMapDataHandler Instance
  {
    get
    {
      if (_instance == null)
      {
				_instance = new DebugMapDataHandler();
        _rootPath = Application.persistentDataPath;
      }
      return _instance;
    }
  }

	/// <summary>
	/// Returns a file's whole text. A path containing "://" is read through Unity's WWW, and any
	/// other path is read from disk with File.ReadAllText. Its IO errors, such as a missing file,
	/// are not UnityException, so they pass up unlogged.
	/// </summary>
	private string StreamAssetReader(string filePath)
	{
		string result = string.Empty;

		try
		{
			if (filePath.Contains("://"))
			{
				WWW www = new WWW(filePath);
				result = www.text;
			}
			else
			{
				result = File.ReadAllText(filePath);
			}
		}
		catch (UnityException ex)
		{
			// A UnityException is logged and then rethrown, so the caller still sees the failure.
			Debug.LogError(ex.Message);
			throw ex;
		}

		return result;
	}

	/// <summary>
	/// Reads the whole file into an array sized to the stream length, and returns null instead of
	/// throwing when the file does not exist.
	/// </summary>
	private byte[] GetImageFromFile(string path)
	{
		byte[] fileData = null;

		if (File.Exists(path))
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				fileData = new byte[fs.Length];
				fs.Read(fileData, 0, fileData.Length);
			}
		}

		return fileData;
	}

	/// <summary>
	/// Reads Nodes/nodes.json under the map folder; a missing file yields an empty dictionary, so a
	/// map without navigation nodes still builds.
	/// </summary>
	private Dictionary<int, NodePoint> GetNodePoints()
	{
		string dataPath = "/storage/emulated/0/.MapData";
		string path = Path.Combine(dataPath, "Nodes");
		path = Path.Combine(path, "nodes.json");

		if (File.Exists(path))
		{
			var rawJson = StreamAssetReader(path);
			MapBuilder mapBuilder = new MapBuilder(ref rawJson);
			return mapBuilder.GetNodePoints();
		}

		return new Dictionary<int, NodePoint>();
	}

	/// <summary>
	/// Follows the same pattern for PathEdges/pathedges.json: an absent file gives an empty
	/// dictionary, not an error.
	/// </summary>
	private Dictionary<int, VDMapUtils.Map.Path> GetPathEdges()
	{
		string dataPath = "/storage/emulated/0/.MapData";
		string path = Path.Combine(dataPath, "PathEdges");
		path = Path.Combine(path, "pathedges.json");

		if (File.Exists(path))
		{
			var rawJson = StreamAssetReader(path);
			MapBuilder mapBuilder = new MapBuilder(ref rawJson);
			return mapBuilder.GetPathEdges();
		}

		return new Dictionary<int, VDMapUtils.Map.Path>();
	}

	/// <summary>
	/// Builds the map in a fixed order: building.json, then one file per listed floor, hidden topic
	/// and category, then nodes and edges. A missing required file makes StreamAssetReader throw
	/// and stops the build.
	/// </summary>
	public MapDataJsonLight BuildMap()
	{
		// Get map data root path
		string dataPath = "/storage/emulated/0/.MapData";
    Logger.DebugLog(string.Format("Map data filepath: {0}", dataPath));

    // Get building.json on specific folder and build map
    string path = Path.Combine(dataPath, "building.json");
    var rawJson = StreamAssetReader(path);
		MapBuilder mapBuilder = new MapBuilder(ref rawJson);
		var map = new MapDataJsonLight();
		map.Building = mapBuilder.GetBuilding();
    // Floors keep the order of Building.Floors, so map.Floors[i] belongs to Building.Floors[i].
    map.Floors = new FloorFullJson[map.Building.Floors.Length];
    int index = 0;

    foreach (var lightFloor in map.Building.Floors)
    {
      //Get floor.json on specific folder
      path = Path.Combine(dataPath, "Floors");
      // A floor's folder and file both use its resource name: a floor named F1 is read from
      // Floors/F1/F1.json.
      path = Path.Combine(path, lightFloor.TextResource.Name);
      path = Path.Combine(path, lightFloor.TextResource.Name + ".json");

      rawJson = StreamAssetReader(path);
      mapBuilder = new MapBuilder(ref rawJson);
      map.Floors[index] = mapBuilder.GetFullFloor();
      index++;
    }

    index = 0;
    map.HiddenTopics = new Dictionary<int, HiddenTopic>();
    // Each id names a folder and a file, e.g. id 7 reads HiddenTopics/7/7.json. Entries are keyed
    // by the Id parsed from the file, and Dictionary.Add throws if two files carry the same Id.
    foreach (int htId in map.Building.HiddenTopicsId)
    {
      //Get hiddenTopic.json on specific folder
      path = Path.Combine(dataPath, "HiddenTopics");
      path = Path.Combine(path, htId.ToString());
      path = Path.Combine(path, htId.ToString() + ".json");

      rawJson = StreamAssetReader(path);
      mapBuilder = new MapBuilder(ref rawJson);
      var ht = mapBuilder.GetHiddenTopic();
      map.HiddenTopics.Add(ht.Id, ht);
    }

    index = 0;
    map.Categories = new Dictionary<int, Category>();
    // Categories follow the hidden-topic pattern, Categories/<id>/<id>.json, and are keyed by the
    // parsed Id.
    foreach (int categoryId in map.Building.CategoriesId)
    {
      //Get category.json on specific folder
      path = Path.Combine(dataPath, "Categories");
      path = Path.Combine(path, categoryId.ToString());
      path = Path.Combine(path, categoryId.ToString() + ".json");

      rawJson = StreamAssetReader(path);
      mapBuilder = new MapBuilder(ref rawJson);
      var category = mapBuilder.GetCategory();
      map.Categories.Add(category.Id, category);
    }

    map.Building.NodePoints = GetNodePoints();
    map.Building.PathEdges = GetPathEdges();
    
    return map;
	}

	/// <summary>
	/// Returns the raw text of Itinerary/itinerary.json without parsing it.
	/// </summary>
	public string GetItineraryJson()
	{
		//Get root map folder path
		string filePath = "/storage/emulated/0/.MapData";
		//Get itenerary.json on specific folder
		filePath = Path.Combine(filePath, "Itinerary");
		filePath = Path.Combine(filePath, "itinerary.json");
		return StreamAssetReader(filePath);
	}

	public byte[] GetDestinationPhoto(int id)
	{
		//Get root map folder path
		string filePath = "/storage/emulated/0/.MapData";
		//Get image.png on specific folder
		filePath = Path.Combine(filePath, "Destinations");
		filePath = Path.Combine(filePath, id.ToString());
		filePath = Path.Combine(filePath, "Photo.png");
		return GetImageFromFile(filePath);
	}

	/// <summary>
	/// The file name carries the language: id 12 with langId 3 reads Destinations/12/MapLogo_3.png.
	/// </summary>
	public byte[] GetDestinationMapLogo(int id, int langId)
	{
		//Get root map folder path
		string filePath = "/storage/emulated/0/.MapData";
		//Get image.png on specific folder
		filePath = Path.Combine(filePath, "Destinations");
		filePath = Path.Combine(filePath, id.ToString());
		filePath = Path.Combine(filePath, string.Format("{0}{1}.png", "MapLogo_", langId));
		return GetImageFromFile(filePath);
	}

	/// <summary>
	/// Works like GetDestinationMapLogo but under Topics, e.g. Topics/5/Logo_2.png.
	/// </summary>
	public byte[] GetTopicLogo(int id, int langId)
	{
		//Get root map folder path
		string filePath = "/storage/emulated/0/.MapData";
		//Get image.png on specific folder
		filePath = Path.Combine(filePath, "Topics");
		filePath = Path.Combine(filePath, id.ToString());
		filePath = Path.Combine(filePath, string.Format("{0}{1}.png", "Logo_", langId));
		return GetImageFromFile(filePath);
	}

	public byte[] GetFloorTexture(string id)
	{
    //Get root map folder path
    string filePath = "/storage/emulated/0/.MapData";
    //Get image.png on specific folder
    filePath = Path.Combine(filePath, "Floors");
    filePath = Path.Combine(filePath, id.ToString());
    filePath = Path.Combine(filePath, "Texture.png");
    return GetImageFromFile(filePath);
	}

  /// <summary>
  /// Returns the same path that GetFloorTexture reads, without checking that the file exists.
  /// </summary>
  public string GetFloorPath(string id)
  {
    //Get root map folder path
    string filePath = "/storage/emulated/0/.MapData";
    //Get image.png on specific folder
    filePath = Path.Combine(filePath, "Floors");
    filePath = Path.Combine(filePath, id.ToString());
    filePath = Path.Combine(filePath, "Texture.png");

    return filePath;
  }

  /// <summary>
  /// This member and every one below it throw NotSupportedException on this handler.
  /// </summary>
  public Vector3 GetInitialCameraOrientation()
  {
    throw new System.NotSupportedException();
  }

  public bool GetWireframesColor(out Color color)
  {
    throw new System.NotSupportedException();
  }

  public int[] GetImportantCategoriesId()
  {
    throw new System.NotSupportedException();
  }

  public bool GetUnityBackgroundColor(out Color color)
  {
    throw new System.NotSupportedException();
  }

  public byte[] GetShopInfoButtonTextureRaw()
  {
    throw new System.NotSupportedException();
  }

  public void OnChangeFloor(string id)
  {
    throw new System.NotSupportedException();
  }

  public void SelectDestination(int id)
  {
    throw new System.NotSupportedException();
  }

  public void SetItinerary(string[] instructions)
  {
    throw new System.NotSupportedException();
  }

  public void SendMapIsReady()
  {
    throw new System.NotSupportedException();
  }

  public void GoToShopInfo(int id)
  {
    throw new System.NotSupportedException();
  }
}
