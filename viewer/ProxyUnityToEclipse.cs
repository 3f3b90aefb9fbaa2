using UnityEngine;
using System.Collections.Generic;
using VDMapUtils;
using VDMapUtils.Map;
using VDConstants;

/// <summary>
/// Android side of the map data bridge. Every call forwards to the Java object fetched in BuildMap,
/// so BuildMap must run before any other member, or _androidObj is null and each call throws.
/// </summary>
public class ProxyUnityToEclipse : IMapDataHandler {

    public bool IsPaused { get; private set; }
    public bool IsFloorBuilded { get; private set; }
    public bool IsBuildingBuilded { get; private set; }
    public bool IsMapDataReady { get; private set; }

    /// <summary>
    /// Private so that the only way in is through Instance. All readiness flags start false and the
    /// built floor list starts empty.
    /// </summary>
    private ProxyUnityToEclipse() {
        IsPaused = false;
        IsMapDataReady = false;
        IsFloorBuilded = false;
        IsBuildingBuilded = false;

        _floorBuilded = new List<string>();
    }

    private static ProxyUnityToEclipse _instance = null;
    /// <summary>
    /// Gets the instance of UnityProxy.
    /// </summary>
    /// <value>The instance.</value>
    public static ProxyUnityToEclipse Instance {
        get {
            // Lock around the check and the create so that two threads asking for the first time
            // still share a single instance.
            lock (_synchLock) {
                if (_instance == null) {
                    _instance = new ProxyUnityToEclipse();
                }
                return _instance;
            }
        }
    }

    private static object _synchLock = new object();

    /// <summary>
    /// Static, so once BuildMap has set these they stay shared by every later call on the single
    /// instance.
    /// </summary>
    private static AndroidJavaClass _androidClass = null;
    private static AndroidJavaObject _androidObj = null;

    private MapDataJsonLight _mapData;
    private List<string> _floorBuilded;

    /// <summary>
    /// Any failure in the Java call or the parsing is logged and turns into an empty dictionary, so
    /// callers never get null here.
    /// </summary>
    public Dictionary<int, NodePoint> GetNodePoints() {
        try {
            string json = _androidObj.Call<string>("GetNodePointsJson");
            MapBuilder b = new MapBuilder(ref json);
            return b.GetNodePoints();
        } catch (System.Exception e) {
            Logger.DebugLog(e.Message);
        }
        return new Dictionary<int, NodePoint>();
    }

    public Dictionary<int, Path> GetPathEdges() {
        try {
            string json = _androidObj.Call<string>("GetPathEdgesJson");
            MapBuilder b = new MapBuilder(ref json);
            return b.GetPathEdges();
        } catch (System.Exception e) {
            Logger.DebugLog(e.Message);
        }
        return new Dictionary<int, Path>();
    }

    public void BuildingBuilded() {
        IsBuildingBuilded = true;
    }

    /// <summary>
    /// Building runs through BuildingBuilder, and IsBuildingBuilded turns true only when that
    /// builder calls BuildingBuilded back.
    /// </summary>
    public void SetBuilding(string data, ref MapDataJsonLight mapdata) {
        BuildingBuilder builder = new BuildingBuilder(ref data, ref mapdata, BuildingBuilded);
        builder.Start();
    }

    /// <summary>
    /// Called once for each floor that finishes. IsFloorBuilded turns true when the count reaches
    /// the number of floors in the building, for example on the third call when there are 3 floors.
    /// The list does not skip duplicate names, so a floor reported twice also counts twice.
    /// </summary>
    public void FloorsBuilded(string floorName) {
        _floorBuilded.Add(floorName);

        // Needs _mapData.Building, so this only works after the building data has been loaded.
        if (_floorBuilded.Count == _mapData.Building.Floors.Length) {
            IsFloorBuilded = true;
        }
    }

    // For unity floor ID is floorName
    public void SetFloor(string floorName, string data, ref MapDataJsonLight mapdata) {
        System.Action<string> floorBuilded = new System.Action<string>(FloorsBuilded);

        // Finds the position of the floor by its name. If no floor matches, index ends up equal to
        // Floors.Length, one past the last floor.
        int index = 0;
        foreach (var floor in _mapData.Building.Floors) {
            if (floor.TextResource.Name == floorName) {
                break;
            }
            index++;
        }

        FloorBuilder builder = new FloorBuilder(index, floorName, ref data, ref mapdata, floorBuilded);
        builder.Start();
    }

    /// <summary>
    /// Creates a new _mapData and binds the Java proxy. Both have to exist before BuildMapBis and
    /// before any getter that calls into Java.
    /// </summary>
    public MapDataJsonLight BuildMap() {
        _mapData = new MapDataJsonLight();

        // If this line throws, the exception is not caught, because it sits before the try.
        _androidClass = new AndroidJavaClass("com.jalnetix.viadirect.data.ProxyUnityToEclispe");
        _androidObj = _androidClass.CallStatic<AndroidJavaObject>("Instance");

        try {
            // The code revision is sent to the Java side before the building is asked for.
            SetCodeRevision();
            string json = _androidObj.Call<string>("GetBuildingJson");

            if (json == null) {
                DebugLog("Json is null!!!!");
            }
        } catch (System.Exception e) {
            Debug.LogError(e.Message);
        }
        return _mapData;
    }

    /// <summary>
    /// Second stage of loading. It reads _mapData.Building, so the building has to be set first.
    /// IsMapDataReady turns true only when every step has finished without throwing, since nothing
    /// in here is caught.
    /// </summary>
    public void BuildMapBis() {
        string json = string.Empty;
        // One argument array is reused for every Java call, and its single slot is overwritten
        // each time before the call.
        object[] args = new object[1];

        DebugLog("Getting floors...");
        // The floors array is allocated to match the floor count. Each floor is fetched by its
        // name.
        _mapData.Floors = new FloorFullJson[_mapData.Building.Floors.Length];
        int index = 0;
        foreach (var floor in _mapData.Building.Floors) {
            args[0] = floor.TextResource.Name;
            DebugLog(string.Format("Getting floor_{0}.json...", index));
			json = _androidObj.Call<string>("GetFloorJson", args);
            index++;
        }
        DebugLog("Loading floors finished!");

        index = 0;
        // Topics keep the same order as Building.TopicsId, slot for slot.
        _mapData.Topics = new TopicJson[_mapData.Building.TopicsId.Length];
        foreach (var topicId in _mapData.Building.TopicsId) {
            args[0] = topicId;
			json = _androidObj.Call<string>("GetTopicJson", args);
            MapBuilder builder = new MapBuilder(ref json);
            TopicJson topic = builder.GetTopic();
            _mapData.Topics[index] = topic;
            index++;
        }

        index = 0;
        _mapData.HiddenTopics = new Dictionary<int, HiddenTopic>();
        foreach (var hiddenTopicId in _mapData.Building.HiddenTopicsId) {
            args[0] = hiddenTopicId;
			json = _androidObj.Call<string>("GetHiddenTopicJson", args);
            MapBuilder builder = new MapBuilder(ref json);
            HiddenTopic hiddenTopic = builder.GetHiddenTopic();
            // Adding to the dictionary throws if two hidden topics share the same Id.
            _mapData.HiddenTopics.Add(hiddenTopic.Id, hiddenTopic);
        }

        index = 0;
        _mapData.Categories = new Dictionary<int, Category>();
        foreach (var catId in _mapData.Building.CategoriesId) {
            args[0] = catId;
			json = _androidObj.Call<string>("GetCategoryJson", args);
            MapBuilder builder = new MapBuilder(ref json);
            var category = builder.GetCategory();
            // Adding to the dictionary throws if two categories share the same Id.
            _mapData.Categories.Add(category.Id, category);
        }

        // Both calls fall back to empty dictionaries when they fail, so the map can still become
        // ready without node or path data.
        _mapData.Building.NodePoints = GetNodePoints();
        _mapData.Building.PathEdges = GetPathEdges();

        IsMapDataReady = true;
    }

    public string GetItineraryJson() {
        return _androidObj.Call<string>("GetItineraryJson");
    }
	
    private void SetCodeRevision() {
        object[] args = new object[1];
        // Revision string reported to the native side. The iOS proxy sends the same value.
        args[0] = Constants.CodeRevision;
        _androidObj.Call("SetUnityCodeVersion", args);
    }

    public byte[] GetDestinationPhoto(int id) {
        object[] args = new object[1];
        args[0] = id;
        return _androidObj.Call<byte[]>("GetDestinationPhoto", args);
    }

    /// <summary>
    /// Returns null when the call fails, and whatever Java returns otherwise. Callers should expect
    /// null as well as an empty array.
    /// </summary>
    public byte[] GetDestinationMapLogo(int id, int langId) {
        byte[] logo = new byte[0];
        try {
            object[] args = new object[2];
            args[0] = id;
            args[1] = langId;
            DebugLog(string.Format("Getting map logo for destination: '{0}' | lang: '{1}'", id, langId));

            logo = _androidObj.Call<byte[]>("GetDestinationMapLogo", args);

            DebugLog(string.Format("Map logo got, size '{0}'", (logo != null ? logo.Length : 0)));
        } catch(System.Exception e) {
            DebugLog(e.Message);
            logo = null;
        }

        return logo;
    }

    public byte[] GetTopicLogo(int id, int langId) {
        object[] args = new object[2];
        args[0] = id;
        args[1] = langId;
        return _androidObj.Call<byte[]>("GetTopicLogo", args);
    }

    public byte[] GetFloorTexture(string id) {
        byte[] texture = new byte[0];
        object[] args = new object[1];
        args[0] = id;

        DebugLog(string.Format("Getting texture for floor: '{0}'", id));

        texture = _androidObj.Call<byte[]>("GetFloorTexture", args);

        DebugLog(string.Format("Texture size '{0}'", (texture != null ? texture.Length : 0)));
        return texture;
    }

    public string GetFloorPath(string id) {
        object[] args = new object[1];
        args[0] = id;
        return _androidObj.Call<string>("GetFloorPath", args);
    }

    /// <summary>
    /// Sends to unity that map is ready (Functionality only for Android/Eclipse).
    /// </summary>
    /// <returns>No return</returns>
    public void SendMapIsReady() {
        // On other platforms this does nothing at all.
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }

        // The call goes to the current Unity activity, not to the data proxy. Both using blocks
        // release their Java references when they end.
        using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity")) {
                DebugLog("===========> Call 'Launch' method from unity!");
                currentActivity.Call("Launch");
            }
        }
    }

    /// <summary>
    /// Gos to shop info.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void GoToShopInfo(int id) {
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }
        
        object[] args = new object[1];
        args[0] = id;
        _androidObj.Call("GoToShopInfo", args);
    }

    /// <summary>
    /// Sets the selected destination on Unity (called when is selected a destination "by unity").
    ///
    /// Functionality only for Android/Eclipse.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void SelectDestination(int id) {
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }

        object[] args = new object[1];
        args[0] = id;
        _androidObj.Call("OnSelectDestination", args);
    }

    /// <summary>
    /// Sets the itinerary.
    ///
    /// Functionality only for Android/Eclipse.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="instructions">Array of intructions</param>
    public void SetItinerary(string[] instructions) {
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }

        object[] args = new object[1];
        args[0] = instructions;
        _androidObj.Call("SetItinerary", args);
    }

    /// <summary>
    /// Sets the on Unity (called when is changed a floor "by unity").
    ///
    /// Functionality only for Android/Eclipse.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void OnChangeFloor(string id) {
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }
        object[] args = new object[1];
        args[0] = id;
        _androidObj.Call("OnChangeFloor", args);
    }

    /// <summary>
    /// Gets the initial camera orientation.
    ///
    /// Functionality only for Android/Eclipse.
    /// </summary>
    /// <returns>Vector3(vectorX, vectorY, vectorZ)</returns>
    public Vector3 GetInitialCameraOrientation() {
        Vector3 cameraOrientation = Vector3.zero;

        if (Application.platform != RuntimePlatform.Android) {
            return cameraOrientation;
        }

        // This call is outside the try, so a failure inside Java reaches the caller. Only a short
        // or null array from Java falls back to Vector3.zero.
        float[] cameraValues = _androidObj.Call<float[]>("GetCameraRailDefaultOrientation");

        try {
            cameraOrientation = new Vector3(cameraValues[0], cameraValues[1], cameraValues[2]);
        }
        catch {
            Logger.DebugLog("Error when trying to parse default camera orientation!");
        }
		
        return cameraOrientation;
    }

    /// <summary>
    /// Gets the wireframes color (r, g, b, a), as the camera orientation is got.
    /// </summary>
    /// <returns><c>true</c> if the app gave a color; otherwise, <c>false</c>.</returns>
    public bool GetWireframesColor(out Color color) {
        return GetColor("GetWireframesColor", out color);
    }

    /// <summary>
    /// Gets the background color of the map (r, g, b, a).
    /// </summary>
    /// <returns><c>true</c> if the app gave a color; otherwise, <c>false</c>.</returns>
    public bool GetUnityBackgroundColor(out Color color) {
        return GetColor("GetUnityBackgroundColor", out color);
    }

    private bool GetColor(string methodName, out Color color) {
        color = Color.clear;
        float[] values = _androidObj.Call<float[]>(methodName);

        if (values == null || values.Length < 4) {
            return false;
        }
        color = new Color(values[0], values[1], values[2], values[3]);
        return true;
    }

    /// <summary>
    /// Gets the important categories identifier.
    /// [1, 3] - Store and Custom Wayfinding Destinations
    /// </summary>
    /// <returns>The important categories identifier.</returns>
    public int[] GetImportantCategoriesId() {
        // Stays null if the call fails.
        int[] categoriesId = null;

        try {
            categoriesId = _androidObj.Call<int[]>("GetImportantCategoriesId");
        }
        catch {
            Logger.DebugLog("Error when trying to get important categories id!");
        }

        return categoriesId;
    }

    private void DebugLog(string msg) {
        Logger.DebugLog(msg);
    }

    /// <summary>
    /// Returns a texture of the shop info button.
    /// </summary>
    /// <returns>a texture of the shop info button.</returns>
    public byte[] GetShopInfoButtonTextureRaw() {
        byte[] texture = new byte[0];

        DebugLog("Getting texture for shop info button");

        texture = _androidObj.Call<byte[]>("GetShopInfoButtonTextureRaw");

        DebugLog(string.Format("Texture size '{0}'", (texture != null ? texture.Length : 0)));
        return texture;
    }

    /// <summary>
    /// Gets the maximum size of the floor texture resolution.
    /// </summary>
    /// <returns>The floor texture maximum size.</returns>
    public long GetFloorTextureSizeMax() {
        return _androidObj.Call<long>("GetFloorTextureSizeMax");
    }

    /// <summary>
    /// Gets a value indicating whether unity should draw wireframe.
    /// </summary>
    /// <returns><c>true</c> if unity should draw wireframe; otherwise, <c>false</c>.</returns>
    public bool EnableDrawWireframe() {
        return _androidObj.Call<bool>("EnableDrawWireframe");
    }

    /// <summary>
    /// Gets a value indicating whether enable draw wireframe for top layer.
    /// </summary>
    /// <returns><c>true</c> if unity should draw wireframe just for top layer; otherwise, <c>false</c>.</returns>
    public bool EnableDrawJustTopWireframe() {
        return _androidObj.Call<bool>("EnableDrawJustTopWireframe");
    }

    /// <summary>
    /// Gets a value indicating whether enable draw gizmos in editor.
    /// </summary>
    /// <returns><c>true</c> if unity should draw gizmos in editor; otherwise, <c>false</c>.</returns>
    public bool EnableTesterMode() {
        return _androidObj.Call<bool>("EnableTesterMode");
    }

    /// <summary>
    /// Returns a texture of the default logo.
    /// </summary>
    /// <returns>a texture of the default logo.</returns>
    public byte[] GetDefaultLogo() {
        byte[] texture = null;

        // The log text here is the same as in GetShopInfoButtonTextureRaw, even though this method
        // fetches the default logo.
        DebugLog("Getting texture for shop info button");

        texture = _androidObj.Call<byte[]>("GetDefaultLogo");

        DebugLog(string.Format("Default Logo Size '{0}'", (texture != null ? texture.Length : 0)));
        return texture;
    }

    /// <summary>
    /// Gets the coefficient (distance between the camera and selected destination).
    /// </summary>
    /// <returns>The coefficient (distance between the camera and selected destination).</returns>
    public float GetSelectionDestinationZoomCoef() {
        return _androidObj.Call<float>("GetSelectionDestinationZoomCoef");
    }

    /// <summary>
    /// Gets the coefficient (distance between the camera and path).
    /// </summary>
    /// <returns>The coefficient (distance between the camera and path).</returns>
    public float GetSelectionPathZoomCoef() {
        return _androidObj.Call<float>("GetSelectionPathZoomCoef");
    }

    /// <summary>
    /// Enable click on logo.
    /// When enable unity map is able to notify that won't be destined for the app (only when destination is connecting other floors).
    /// Default = true;
    /// </summary>
    public bool EnableClickOnLogo() {
        return _androidObj.Call<bool>("EnableClickOnLogo");
    }
}
