/*
 * Turns one raw JSON string into map model objects using SimpleJSON. Each public Get* method
 * parses the stored text again and reads only the fields it needs. One instance can therefore be
 * read in several ways, at the cost of a new parse on each call. Private helpers handle the shared
 * parts: text resources with translations, integer arrays, vectors parsed with the invariant
 * culture, and colors unpacked from an ARGB integer. X is negated for node positions, floor bounds
 * and shape outlines, but not for shape centers or floor positions.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Globalization;
using VDMapUtils.Map;
using VDMapUtils;

public class MapBuilder
{
	private string _rawJson;

	/// <summary>
	/// Only keeps the string; no parsing happens until a Get* call.
	/// </summary>
	public MapBuilder(ref string json)
	{
		_rawJson = json;
	}

	public MapDataJson GetMapData()
	{
		throw new UnityException("Not yet implemented!");
	}

	/// <summary>
	/// Destinations become a dictionary keyed by Id and Floors an array in file order holding only
	/// their text resource. The topic, hidden-topic and category id lists are also read, and
	/// BuildMap later resolves them to files.
	/// </summary>
	public BuildingJson GetBuilding()
	{
		int index = 0;
		BuildingJson building = new BuildingJson();
    JSONNode compactRoot = JSON.Parse(_rawJson);

		DebugLogs("Getting destinations array from json...");
    JSONArray array = compactRoot["Destinations"].AsArray;
    DebugLogs("Destinations array got!");
    DebugLogs("Creating list of LightDestination object...");

    building.Destinations = new Dictionary<int, DestinationLightJson>();
    // Each destination is guarded on its own: a malformed entry or a repeated Id is logged and
    // skipped, and the rest still load.
    foreach (JSONNode obj in array)
    {
      try
      {
        DebugLogs(string.Format("Creating LightDestination object_{0}...", index));
        DestinationLightJson lightDest = GetLightDestination(obj);
        building.Destinations.Add(lightDest.Id, lightDest);
        DebugLogs(string.Format("LightDestination object_{0} has been created!", index));
      }
      catch (Exception ex)
      {
        Debug.LogError(ex.Message);
      }
      index++;
    }

    index = 0;
    DebugLogs("Getting floors array from json...");
    array = compactRoot["Floors"].AsArray;
    DebugLogs("Floors array got!");
		DebugLogs("Creating list of LightFloor object...");
    building.Floors = new FloorLightJson[array.Count];
		// Floors have no guard, so one bad floor entry stops the whole building.
		foreach (JSONNode obj in array)
		{
			DebugLogs(string.Format("Creating LightFloor object for floor_{0}...", index));
			building.Floors[index] = GetLightFloor(obj);
			DebugLogs(string.Format("LightFloor object for floor_{0} created!", index));
			index++;
		}
    DebugLogs("Cist of LightFloor object created!");

    building.TopicsId = GetArrayOfInt(compactRoot["TopicsId"].AsArray);
    building.HiddenTopicsId = GetArrayOfInt(compactRoot["HiddenTopicsId"].AsArray);
    building.CategoriesId = GetArrayOfInt(compactRoot["CategoriesId"].AsArray);
    building.TextResource = GetResources(compactRoot["TextResource"].AsObject);
    
    return building;
	}

  /// <summary>
  /// Destination entries are stored as key/value pairs, so their fields sit under "Value".
  /// </summary>
  private DestinationLightJson GetLightDestination(JSONNode node)
  {
    node = node["Value"];

    DestinationLightJson ld = new DestinationLightJson();

    ld.Id = node["Id"].AsInt;
    ld.Categories = GetArrayOfInt(node["Categories"].AsArray);
    ld.Description = GetResources(node["Description"].AsObject);
    ld.HiddenTopics = GetArrayOfInt(node["HiddenTopics"].AsArray);
    ld.Topics = GetArrayOfInt(node["Topics"].AsArray);
    ld.TextResource = GetResources(node["TextResource"].AsObject);
    ld.ShapeIndexes.ActualShapeList = GetShapeIndexes(node["ShapeIndexes"].AsObject);

    return ld;
  }

	/// <summary>
	/// Builds a full destination from a JSON object at the root of the text, including its external
	/// data entries.
	/// </summary>
	public DestinationFullJson GetFullDestination()
	{
    JSONNode compactRoot = JSON.Parse(_rawJson);

    DestinationFullJson destination = new DestinationFullJson();

    destination.Id = compactRoot["Id"].AsInt;
    destination.HasAdditionalInfo = compactRoot["HasAdditionalInfo"].AsBool;
    destination.Categories = GetArrayOfInt(compactRoot["Categories"].AsArray);
    destination.Description = GetResources(compactRoot["Description"].AsObject);
    destination.DestinationsPoints = GetDestinationPoints(compactRoot["DestionationsPoints"].AsArray);
    destination.ShapeIndexes.ActualShapeList = GetShapeIndexes(compactRoot["ShapeIndexes"].AsObject);
    destination.HiddenTopics = GetArrayOfInt(compactRoot["HiddenTopics"].AsArray);
    destination.Topics = GetArrayOfInt(compactRoot["Topics"].AsArray);
    destination.TextResource = GetResources(compactRoot["TextResource"].AsObject);
    destination.ExternalDatas = GetExternalData(compactRoot["ExternalDatas"].AsArray);

		return destination;
	}

  /// <summary>
  /// Expects the whole text to be a JSON array of node objects, as in nodes.json.
  /// </summary>
  public Dictionary<int, NodePoint> GetNodePoints()
  {
    DebugLogs("List of destinations created!");

    Dictionary<int, VDMapUtils.Map.NodePoint> res;

    JSONArray array = JSON.Parse(_rawJson).AsArray;

    DebugLogs("Creating list of NodePoint object...");
    res = GetNodePointsList(array);
    DebugLogs("List of NodePoint created!");

    return res;
  }

  public Dictionary<int, VDMapUtils.Map.Path> GetPathEdges()
  {
    Dictionary<int, VDMapUtils.Map.Path> res;

    JSONArray array = JSON.Parse(_rawJson).AsArray;

    DebugLogs("Creating list of Path edges object...");
    res = GetPathEdgesList(array);
    DebugLogs("List of Path edges created!");

    return res;
  }

  /// <summary>
  /// A resource is a Name plus its Translations, each an Abbreviation and Text pair, kept in file
  /// order.
  /// </summary>
  private Resource GetResources(JSONNode node)
  {
    Resource res = new Resource();
    res.Name = node["Name"].Value;
    JSONArray array = node["Translations"].AsArray;
    res.Translations = new ResourceCombo[array.Count];
    int index = 0;
    foreach (JSONNode obj in array)
    {
      res.Translations[index] = new ResourceCombo();
      res.Translations[index].Abbreviation = obj["Abbreviation"].Value;
      res.Translations[index].Text = obj["Text"].Value;
      index++;
    }

    return res;
  }

  private List<DestinationPointJson> GetDestinationPoints(JSONArray array)
  {
    return new List<DestinationPointJson>();
  }

  /// <summary>
  /// Returns null when ActualShapeList is not an array. ShapeId must be a value type because one
  /// uninitialized local is filled and added repeatedly, so each Add stores a separate copy.
  /// </summary>
  private List<ShapeId> GetShapeIndexes(JSONNode node)
  {
    var shapesArray = node["ActualShapeList"].AsArray;
    if (shapesArray == null)
      return null;
    List<ShapeId> shapeList = new List<ShapeId>();
    ShapeId shapeId;

    foreach (JSONNode obj in shapesArray)
    {
      int floorId = obj["FloorId"].AsInt;
      int shapeIndex = obj["Id"].AsInt;

      shapeId.FloorId = floorId;
      shapeId.Id = shapeIndex;

      shapeList.Add(shapeId);
    }

    return shapeList;
  }

  /// <summary>
  /// A null array gives null, not an empty list. Data pairs use lowercase "key" and "value" and go
  /// into a list, so repeated keys are all kept.
  /// </summary>
  private List<RelationExternalData> GetExternalData(JSONArray array)
  {
    if (array == null)
      return null;

    List<RelationExternalData> externalDatas = new List<RelationExternalData>();
    foreach(JSONNode obj in array)
    {
      RelationExternalData external = new RelationExternalData();
      external.Data = new List<KeyValuePair<string, string>>();
      external.Name = obj["Name"].Value;
      external.Type = obj["Type"].Value;
      JSONArray dataArray = obj["Data"].AsArray;
      foreach(JSONNode node in dataArray)
      {
        string key = node["key"].Value;
        string value = node["value"].Value;
        external.Data.Add(new KeyValuePair<string, string>(key, value));
      }

      externalDatas.Add(external);
    }

    return externalDatas;
  }

  /// <summary>
  /// A null array gives an empty dictionary. Ids must be unique, because Dictionary.Add throws on a
  /// repeat.
  /// </summary>
  private Dictionary<int, VDMapUtils.Map.NodePoint> GetNodePointsList(JSONArray array)
  {
    Dictionary<int, VDMapUtils.Map.NodePoint> nodePoints = new Dictionary<int, VDMapUtils.Map.NodePoint>();
    VDMapUtils.Map.NodePoint nd;
    JSONArray refArray;
    JSONNode single = null;
    Vector3 pos;

    if (array != null)
    {
      foreach (JSONNode obj in array)
      {
        nd = new VDMapUtils.Map.NodePoint();
        nd.DestinationReference = new List<int>();
        refArray = obj["DestinationReference"].AsArray;
        if (refArray != null)
        {
          // The foreach casts each reference element to JSONData, which is then read as an int.
          foreach (JSONData data in refArray)
          {
            nd.DestinationReference.Add(data.AsInt);
          }
        }
        nd.Floor = obj["Floor"].AsInt;
        nd.Name = obj["Name"].Value;
        nd.Id = obj["Id"].AsInt;
        pos = new Vector3().Deserialize(obj["Position"].AsObject);
        // X is mirrored: a stored position (2, 0, 5) becomes (-2, 0, 5).
        nd.Position = new Vector3(pos.x * -1, pos.y, pos.z);
        // Null when the key is missing or null, so the node has no single path reference.
        single = obj["SinglePathReference"];
        if (string.IsNullOrEmpty(single.Value))
        {
          nd.SinglePathReference = null;
        }
        else
        {
          nd.SinglePathReference = single.AsInt;
        }

        nodePoints.Add(nd.Id, nd);
      }
    }

    return nodePoints;
  }

  /// <summary>
  /// Same rules as GetNodePointsList: a null array yields an empty dictionary, and duplicate Ids
  /// throw.
  /// </summary>
  private Dictionary<int, VDMapUtils.Map.Path> GetPathEdgesList(JSONArray array)
  {
    Dictionary<int, VDMapUtils.Map.Path> pathEdges = new Dictionary<int, VDMapUtils.Map.Path>();
    VDMapUtils.Map.Path path;
    JSONNode single = null;

    if (array != null)
    {
      foreach (JSONNode obj in array)
      {
        path = new VDMapUtils.Map.Path();
        path.AccesibleToDisabledPeople = obj["AccesibleToDisabledPeople"].AsBool;
        path.FinishPointId = obj["FinishPointId"].AsInt;
        path.Id = obj["Id"].AsInt;
        // Any integer is cast to DirectionOption without a range check.
        path.PathDirection = (VDMapUtils.Map.DirectionOption)obj["PathDirection"].AsInt;
        path.StartPointId = obj["StartPointId"].AsInt;
        // Each Usable* key that is missing or null leaves its value null, which presumably means
        // the edge is not limited on that side.
        single = obj["UsableFromDay"];
        // Only a missing or empty value gives null; a stored 0 stays 0.
        if (string.IsNullOrEmpty(single.Value))
        {
          path.UsableFromDay = null;
        }
        else
        {
          path.UsableFromDay = single.AsInt;
        }
        single = obj["UsableFromHour"];
        if (string.IsNullOrEmpty(single.Value))
        {
          path.UsableFromHour = null;
        }
        else
        {
          path.UsableFromHour = single.AsInt;
        }
        single = obj["UsableTillDay"];
        if (string.IsNullOrEmpty(single.Value))
        {
          path.UsableTillDay = null;
        }
        else
        {
          path.UsableTillDay = single.AsInt;
        }
        single = obj["UsableTillHour"];
        if (string.IsNullOrEmpty(single.Value))
        {
          path.UsableTillHour = null;
        }
        else
        {
          path.UsableTillHour = single.AsInt;
        }

        pathEdges.Add(path.Id, path);
      }
    }

    return pathEdges;
  }

	private FloorLightJson GetLightFloor(JSONNode node)
	{
		return new FloorLightJson
		{
			TextResource = GetResources(node["TextResource"].AsObject),
		};
	}

	/// <summary>
	/// Floor bounds have X negated like shape points; Position is read unchanged.
	/// </summary>
	public FloorFullJson GetFullFloor()
	{
    JSONNode compactRoot = JSON.Parse(_rawJson);

    FloorFullJson floor = new FloorFullJson();

    floor.LowerPoint = GetVector2(compactRoot["LowerPoint"].AsObject);
    floor.LowerPoint = new Vector2(floor.LowerPoint.x * -1, floor.LowerPoint.y);
    JSONArray array = compactRoot["Shapes"].AsArray;
    floor.Shapes = new Dictionary<int, Shape>();
    foreach (JSONNode obj in array)
    {
      Shape s = GetShape(obj);
      floor.Shapes.Add(s.Id, s);
    }
    floor.TextResource = GetResources(compactRoot["TextResource"].AsObject);
    floor.UpperPoint = GetVector2(compactRoot["UpperPoint"].AsObject);
    floor.UpperPoint = new Vector2(floor.UpperPoint.x * -1, floor.UpperPoint.y);
    floor.Position = GetVector3(compactRoot["Position"].AsObject);
    floor.Position = new Vector3(floor.Position.x, floor.Position.y, floor.Position.z);
    // Color is required here: if GetColorFromPackedValue returns null, reading .Value throws
    // InvalidOperationException.
    floor.Color = GetColorFromPackedValue(compactRoot["Color"].AsObject).Value;

    return floor;
	}

  /// <summary>
  /// Shape entries are wrapped under "Value". Height is parsed with the invariant culture, so "1.5"
  /// reads as 1.5 whatever the device locale. TitleBaseline is set only when its PointList exists;
  /// otherwise it keeps its default.
  /// </summary>
  private Shape GetShape(JSONNode node)
  {
    node = node["Value"].AsObject;
    Shape shape = new Shape();

    shape.Center = GetVector3(node["Center"].AsObject);
    shape.CenterModifier = GetVector3(node["CenterModifier"].AsObject);
    shape.Color = GetColorFromPackedValue(node["Color"].AsObject).Value;
    shape.Height = Convert.ToSingle(node["Height"].Value, CultureInfo.InvariantCulture);
    shape.Id = node["Id"].AsInt;
    shape.NodesAssigned = GetArrayOfInt(node["NodesAssigned"].AsArray);
    shape.Selectable = node["Selectable"].AsBool;
    shape.ShapePoints = GetArrayOfVector2(node["ShapePoints"].AsArray);
    if (node["TitleBaseline"] != null && node["TitleBaseline"].AsObject["PointList"] != null)
    {
      shape.TitleBaseline = GetArrayOfVector2(node["TitleBaseline"].AsObject["PointList"].AsArray);
    }

    return shape;
  }

	public TopicJson GetTopic()
	{
		TopicJson topic = new TopicJson();
    JSONNode compactRoot = JSON.Parse(_rawJson);
		// Topic colors stay nullable, unlike floor and shape colors, so a topic without a color
		// still parses.
		topic.Color = GetColorFromPackedValue(compactRoot["Color"].AsObject);
		topic.Id = compactRoot["Id"].AsInt;
		topic.TextResource = GetResources(compactRoot["TextResource"].AsObject);
		return topic;
	}

	public HiddenTopic GetHiddenTopic()
	{
		HiddenTopic topic = new HiddenTopic();
    JSONNode compactRoot = JSON.Parse(_rawJson);
		topic.Color = GetColorFromPackedValue(compactRoot["Color"].AsObject);
		topic.Id = compactRoot["Id"].AsInt;
		topic.TextResource = GetResources(compactRoot["TextResource"].AsObject);
		return topic;
	}

	public Category GetCategory()
	{
		Category category = new Category();
    JSONNode compactRoot = JSON.Parse(_rawJson);
		category.Id = compactRoot["Id"].AsInt;
		category.Priority = compactRoot["Priority"].AsInt;
		category.TextResource = GetResources(compactRoot["TextResource"].AsObject);
		return category;
	}

	/// <summary>
	/// Null in gives null out; otherwise the ints keep their array order.
	/// </summary>
	private int[] GetArrayOfInt(JSONArray node)
	{
    if (node == null)
      return null;
		int index = 0;
    int[] array = new int[node.Count];
    foreach (JSONNode obj in node)
		{
			array[index] = obj.AsInt;
			index++;
		}
    return array;
	}

	private Vector2 GetVector2(JSONNode node)
	{
    float x = Convert.ToSingle(node["X"].Value, CultureInfo.InvariantCulture);
    float y = Convert.ToSingle(node["Y"].Value, CultureInfo.InvariantCulture);
    return new Vector2(x, y);
	}

	/// <summary>
	/// Negates X for each point: {"X":"3.5","Y":"2"} gives (-3.5, 2).
	/// </summary>
	private Vector2[] GetArrayOfVector2(JSONArray array)
	{
		int index = 0;
		Vector2[] res = new Vector2[array.Count];
    foreach (JSONNode obj in array)
		{
      float x = Convert.ToSingle(obj["X"].Value, CultureInfo.InvariantCulture) * -1;
      float y = Convert.ToSingle(obj["Y"].Value, CultureInfo.InvariantCulture);
			res[index] = new Vector2(x, y);
			index++;
		}

    return res;
  }

  /// <summary>
  /// Reads X, Y and Z as invariant-culture text with no mirroring; used for shape centers and the
  /// floor position.
  /// </summary>
  private Vector3 GetVector3(JSONNode node)
  {
    float x = Convert.ToSingle(node["X"].Value, CultureInfo.InvariantCulture);
    float y = Convert.ToSingle(node["Y"].Value, CultureInfo.InvariantCulture);
    float z = Convert.ToSingle(node["Z"].Value, CultureInfo.InvariantCulture);
    return new Vector3(x, y, z);
  }

  /// <summary>
  /// Unpacks an ARGB integer stored as text: 4281558681 (0xFF336699) gives A 255, R 51, G 102, B
  /// 153, i.e. Color(0.2, 0.4, 0.6, 1). Returns null when the object or packedValue is absent;
  /// non-numeric text makes uint.Parse throw.
  /// </summary>
  private Color? GetColorFromPackedValue(JSONNode node)
	{
		if (node != null && node["packedValue"] != null)
		{
			uint value = uint.Parse(node["packedValue"].Value);
			byte A = (byte)((value >> 24) & 0xff);
			byte R = (byte)((value >> 16) & 0xff);
			byte G = (byte)((value >> 8) & 0xff);
			byte B = (byte)((value >> 0) & 0xff);
			return new Color(R / 255f, G / 255f, B / 255f, A / 255f);
		}
		return null;
	}

	/// <summary>
	/// Every progress message in this class goes through here to Logger.DebugLog.
	/// </summary>
	private void DebugLogs(string msg)
	{
		Logger.DebugLog(msg);
	}
}
