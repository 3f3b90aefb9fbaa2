using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using VDMapUtils;
using VDMapUtils.Map;
using VDConstants;

/// <summary>
/// Proxy unity to iOs.
/// </summary>
public class ProxyUnityToIOS : IMapDataHandler {

    #region iOS native methods
    [DllImport("__Internal")]
    private static extern string _iosGetBuildingJson();

    [DllImport("__Internal")]
    private static extern string _iosGetDestinationJson(int id);

    [DllImport("__Internal")]
    private static extern string _iosGetFloorJson(int id);

    [DllImport("__Internal")]
    private static extern string _iosGetTopicJson(int id);

    [DllImport("__Internal")]
    private static extern string _iosGetHiddenTopicJson(int id);

    [DllImport("__Internal")]
    private static extern string _iosGetCategoryJson(int id);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetDestinationPhoto(int id, ref int size);

    [DllImport("__Internal")]
    private static extern string _iosGetDestinationMapLogo(int id, int langId);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetDestinationInterfaceLogo(int id, int langId, ref int size);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetTopicLogo(int id, int langId, ref int size);

    [DllImport("__Internal")]
    private static extern string _iosGetFloorTexture(string id);

    [DllImport("__Internal")]
    private static extern void _iosSendMapIsReady();

    [DllImport("__Internal")]
    private static extern void _iosGotoShopInfo(int id);

    [DllImport("__Internal")]
    private static extern void _iosSelectDestination(int id);

    [DllImport("__Internal")]
    private static extern void _iosSetCodeRevision(string codeRevision);

    [DllImport("__Internal")]
    private static extern string _iosGetJsonItineray();

    [DllImport("__Internal")]
    private static extern void _iosSetItinerary(string[] instructions, int size);

    [DllImport("__Internal")]
    private static extern void _iosOnChangeFloor(string id);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetInitialCameraOrientation(ref int size);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetWireframesColor(ref int size);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetUnityBackgroundColor(ref int size);

    [DllImport("__Internal")]
    private static extern IntPtr _iosGetImportantCategoriesId(ref int size);
    
    [DllImport("__Internal")]
    private static extern string _iosGetShopInfoButtonTexture();

    [DllImport("__Internal")]
    private static extern long _iosGetFloorTextureSizeMax();

    [DllImport("__Internal")]
    private static extern bool _iosEnableDrawWireframe();

    [DllImport("__Internal")]
    private static extern bool _iosEnableDrawJustTopWireframe();

    [DllImport("__Internal")]
    private static extern bool _iosEnableTesterMode();
    
    [DllImport("__Internal")]
    private static extern string _iosGetNodePoints();
    
    [DllImport("__Internal")]
    private static extern string _iosGetPathEdges();

    [DllImport("__Internal")]
    private static extern string _iosGetDefaultLogo();

    [DllImport("__Internal")]
    private static extern float _iosGetSelectionDestinationZoomCoef();

    [DllImport("__Internal")]
    private static extern float _iosGetSelectionPathZoomCoef();

    [DllImport("__Internal")]
    private static extern bool _iosEnableClickOnLogo();
    #endregion

    /// <summary>
    /// Unlike the Android proxy, Instance takes no lock here.
    /// </summary>
    private ProxyUnityToIOS() {
    }

    private static ProxyUnityToIOS _instance = null;

    public bool IsPaused { get; private set; }

    /// <summary>
    /// Gets the instance of UnityProxy.
    /// </summary>
    /// <value>The instance.</value>
    public static ProxyUnityToIOS Instance {
        get {
            if (_instance == null) {
                _instance = new ProxyUnityToIOS();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Loads everything in one pass and, unlike the Android proxy, keeps no state. If the JSON is
    /// null it is only logged, and parsing goes ahead anyway.
    /// </summary>
    public MapDataJsonLight BuildMap() {
        MapDataJsonLight mapData = new MapDataJsonLight();

        SetCodeRevision();

        string json = _iosGetBuildingJson();

        if (json == null) {
            Logger.DebugLog("Json is null!!!!");
        }

        MapBuilder builder = new MapBuilder(ref json);
        mapData.Building = builder.GetBuilding();

        mapData.Floors = new FloorFullJson[mapData.Building.Floors.Length];
        int index = 0;
        foreach (var floor in mapData.Building.Floors) {
            // Floor names have to be numeric strings here. Convert.ToInt32 throws on a name such
            // as "B1".
            json = _iosGetFloorJson(Convert.ToInt32(floor.TextResource.Name));
            builder = new MapBuilder(ref json);
            mapData.Floors[index] = builder.GetFullFloor();
            index++;
        }

        index = 0;
        mapData.HiddenTopics = new Dictionary<int, HiddenTopic>();
        foreach (var hiddenTopicId in mapData.Building.HiddenTopicsId) {
            json = _iosGetHiddenTopicJson(hiddenTopicId);
            builder = new MapBuilder(ref json);
            HiddenTopic hiddenTopic = builder.GetHiddenTopic();
            // Adding to the dictionary throws if two hidden topics share the same Id. The same
            // applies to categories below.
            mapData.HiddenTopics.Add(hiddenTopic.Id, hiddenTopic);
        }

        index = 0;
        mapData.Categories = new Dictionary<int, Category>();
        foreach (var catId in mapData.Building.CategoriesId) {
            json = _iosGetCategoryJson(catId);
            builder = new MapBuilder(ref json);
            var category = builder.GetCategory();
            mapData.Categories.Add(category.Id, category);
        }

        // These local versions always return empty dictionaries, so on this platform the building
        // never gets node points or path edges.
        mapData.Building.NodePoints = GetNodePoints();
        mapData.Building.PathEdges = GetPathEdges();

		return mapData;
    }

    private void SetCodeRevision() {
        _iosSetCodeRevision(Constants.CodeRevision);
    }

    /// <summary>
    /// Gets the json from itinerary(converted from eclipse to json).
    /// </summary>
    /// <returns>The itinerary json.</returns>
    public string GetItineraryJson() {
        return _iosGetJsonItineray();
    }

    /// <summary>
    /// Gets the destination photo.
    /// </summary>
    /// <returns>The destination photo (as byte[]).</returns>
    /// <param name="id">Destination Id.</param>
    public byte[] GetDestinationPhoto(int id) {
        // An array cannot be a P/Invoke return value, so the native side hands a pointer and a size.
        int size = 0;
        IntPtr result = _iosGetDestinationPhoto(id, ref size);
        return CopyNativeBytes(result, size);
    }

    public byte[] GetDestinationMapLogo(int id, int langId) {
        return new byte[0];
    }

    /// <summary>
    /// Returns a topic picture.
    /// </summary>
    /// <returns>Picture.</returns>
    /// <param name="id">Topic Id.</param>
    public byte[] GetTopicLogo(int id, int langId) {
        int size = 0;
        IntPtr result = _iosGetTopicLogo(id, langId, ref size);
        return CopyNativeBytes(result, size);
    }

    /// <summary>
    /// Copies size bytes from a native pointer, as the camera orientation floats are copied; empty
    /// when size is 0.
    /// </summary>
    private static byte[] CopyNativeBytes(IntPtr result, int size) {
        byte[] bytes = new byte[Math.Max(size, 0)];
        if (size > 0) {
            Marshal.Copy(result, bytes, 0, size);
        }
        return bytes;
    }

    /// <summary>
    /// Gets the floor texture.
    /// </summary>
    /// <returns>The floor texture.</returns>
    /// <param name="id">Identifier.</param>
    public byte[] GetFloorTexture(string id) {
        return new byte[0];
    }

    /// <summary>
    /// Gets the floor path.
    /// This function is calling from unity editor.
    /// </summary>
    /// <returns>The floor path saved on iOs.</returns>
    /// <param name="id">Identifier.</param>
    public string GetFloorPath(string id) {
        return string.Empty;
    }

    /// <summary>
    /// Selects the destination by identifier.
    /// This function is calling from unity editor.
    /// </summary>
    /// <param name="destinationId">Destination identifier.</param>
    public void SelectDestinationById(int destinationId) {
        Logger.DebugLog("###UnityProxy:SelectDestinationById(" + destinationId + ")");
    }

    /// <summary>
    /// Sends to unity that map is ready (Functionality only for iOs).
    /// </summary>
    /// <returns>No return</returns>
    public void SendMapIsReady() {
        _iosSendMapIsReady();
    }

    /// <summary>
    /// Sets the selected destination on Unity (called when is selected a destination "by unity").
    ///
    /// Functionality only for iOs.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void SelectDestination(int id) {
        _iosSelectDestination(id);
    }

    /// <summary>
    /// Gos to shop info.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void GoToShopInfo(int id) {
        _iosGotoShopInfo(id);
    }
    
    /// <summary>
    /// Sets the itinerary.
    ///
    /// Functionality only for iOs.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="instructions">Instructions.</param>
    public void SetItinerary(string[] instructions) {
        // The length is passed separately because the native side receives a bare array. A null
        // instructions value throws here.
        _iosSetItinerary(instructions, instructions.Length);
    }

    /// <summary>
    /// Sets the on Unity (called when is changed a floor "by unity").
    ///
    /// Functionality only for iOs.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void OnChangeFloor(string id) {
        _iosOnChangeFloor(id);
    }

    /// <summary>
    /// Gets the initial camera orientation.
    ///
    /// Functionality only for iOs.
    /// </summary>
    /// <returns>Vector3(vectorX, vectorY, vectorZ)</returns>
    public Vector3 GetInitialCameraOrientation() {
        Vector3 cameraOrientation = Vector3.zero;
        try {
            Logger.DebugLog("GetInitialCameraOrientation start");

            int size = 0;
            IntPtr result = _iosGetInitialCameraOrientation(ref size);

            Logger.DebugLog("got raw value");

            // The native side reports how many floats it returned through size. When size is 0,
            // the result stays Vector3.zero.
            if (size > 0) {
                float[] vectors = new float[size];
                Marshal.Copy(result, vectors, 0, size);

                // Needs at least 3 values. With fewer, the index goes out of range, the catch
                // block runs, and the result is Vector3.zero.
                cameraOrientation = new Vector3(vectors[0], vectors[1], vectors[2]);

                Logger.DebugLog(string.Format("X: {0}, Y: {1}, Z: {2}", vectors[0], vectors[1], vectors[2]));
            }

            Logger.DebugLog("GetInitialCameraOrientation end");
        }
        catch {
            Logger.DebugLog("Error when trying to parse default camera orientation!");
        }
        return cameraOrientation;
    }

    public bool GetWireframesColor(out Color color) {
        return GetNativeColor(_iosGetWireframesColor, out color);
    }

    public bool GetUnityBackgroundColor(out Color color) {
        return GetNativeColor(_iosGetUnityBackgroundColor, out color);
    }

    private delegate IntPtr NativeFloats(ref int size);

    /// <summary>
    /// Reads a color (r, g, b, a) from the native side, as the camera orientation is read.
    /// </summary>
    /// <returns><c>true</c> if the native side gave a color; otherwise, <c>false</c>.</returns>
    private bool GetNativeColor(NativeFloats native, out Color color) {
        color = Color.clear;
        try {
            int size = 0;
            IntPtr result = native(ref size);

            if (size >= 4) {
                float[] values = new float[size];
                Marshal.Copy(result, values, 0, size);
                color = new Color(values[0], values[1], values[2], values[3]);
                return true;
            }
        }
        catch {
            Logger.DebugLog("Error when trying to get a color!");
        }
        return false;
    }

    /// <summary>
    /// Gets the important categories identifier.
    /// [1, 3] - Store and Custom Wayfinding Destinations
    /// </summary>
    /// <returns>The important categories identifier.</returns>
    public int[] GetImportantCategoriesId() {
        int[] categoriesId;

        int size = 0;
        categoriesId = null;
        string printable = string.Empty;

        try {
            // Default when the native side reports nothing: categories 1 and 3. A size greater
            // than 0 replaces this with the native values.
            categoriesId = new int[] { 1, 3 };

            // The log text names the background color, but this method reads the important
            // category ids.
            Logger.DebugLog("GetUnityBackgroundColor start");

            IntPtr result = _iosGetImportantCategoriesId(ref size);

            Logger.DebugLog("got raw value");

            if (size > 0) {
                categoriesId = new int[size];
                Marshal.Copy(result, categoriesId, 0, size);
            }

            if (categoriesId != null) {
                for (int i = 0; i < categoriesId.Length; i++) {
                    // Values are joined with no separator, for example "Value[0]: 1Value[1]: 3".
                    printable += string.Format("Value[{0}]: {1}", i, categoriesId[i]);
                }
            }

            Logger.DebugLog(printable);

            Logger.DebugLog("GetUnityBackgroundColor end");
        }
        catch {
            Logger.DebugLog("Error when trying to get important categories id!");
        }
		
        return categoriesId;
    }

    /// <summary>
    /// Returns a base64 string texture from iOS DataCore.
    /// </summary>
    /// <returns>a base64 string texture from iOS DataCore.</returns>
    public string GetShopInfoButtonTexture() {
        return string.Empty;
    }

    public Dictionary<int, NodePoint> GetNodePoints() {
        return new Dictionary<int, NodePoint>();
    }

    public Dictionary<int, Path> GetPathEdges() {
        return new Dictionary<int, Path>();
    }

    /// <summary>
    /// Returns a texture of the shop info button.
    /// </summary>
    /// <returns>a texture of the shop info button.</returns>
    public byte[] GetShopInfoButtonTextureRaw()
    {
        return null;
    }

    /// <summary>
    /// Gets the maximum size of the floor texture resolution.
    /// </summary>
    /// <returns>The floor texture maximum size.</returns>
    public long GetFloorTextureSizeMax() {
        return 0;
    }

    /// <summary>
    /// Gets a value indicating whether unity should draw wireframe.
    /// </summary>
    /// <returns><c>true</c> if unity should draw wireframe; otherwise, <c>false</c>.</returns>
    public bool EnableDrawWireframe() {
        return true;
    }

    /// <summary>
    /// Gets a value indicating whether enable draw wireframe for top layer.
    /// </summary>
    /// <returns><c>true</c> if unity should draw wireframe just for top layer; otherwise, <c>false</c>.</returns>
    public bool EnableDrawJustTopWireframe() {
        return true;
    }

    /// <summary>
    /// Gets a value indicating whether enable draw gizmos in editor.
    /// </summary>
    /// <returns><c>true</c> if unity should draw gizmos in editor; otherwise, <c>false</c>.</returns>
    public bool EnableTesterMode() {
        return true;
    }

    /// <summary>
    /// Returns a texture of the default logo.
    /// </summary>
    /// <returns>a texture of the default logo.</returns>
    public byte[] GetDefaultLogo() {
        return null;
    }

    /// <summary>
    /// Gets the coefficient (distance between the camera and selected destination).
    /// </summary>
    /// <returns>The coefficient (distance between the camera and selected destination).</returns>
    public float GetSelectionDestinationZoomCoef() {
        return 1.0f;
    }

    /// <summary>
    /// Gets the coefficient (distance between the camera and path).
    /// </summary>
    /// <returns>The coefficient (distance between the camera and path).</returns>
    public float GetSelectionPathZoomCoef() {
        return 1.0f;
    }

    /// <summary>
    /// Enable click on logo.
    /// When enable unity map is able to notify that won't be destined for the app (only when destination is connecting other floors).
    /// Default = true;
    /// </summary>
    public bool EnableClickOnLogo() {
        return true;
    }
}
