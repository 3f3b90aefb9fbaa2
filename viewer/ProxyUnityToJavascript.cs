using UnityEngine;
using System.Collections.Generic;
using VDMapUtils;
using VDMapUtils.Map;

/// <summary>
/// Proxy unity to Browser.
/// </summary>
public class ProxyUnityToJavascript : MonoBehaviour, IMapDataHandler {

    // Unity Methods
    public void Awake() {
    }

    public MapDataJsonLight BuildMap() {
        // An empty map object, with no building, floors or categories filled in.
        return new MapDataJsonLight();
    }

    /// <summary>
    /// Gets the json from itinerary(converted from eclipse to json).
    /// </summary>
    /// <returns>The itinerary json.</returns>
    public string GetItineraryJson() {
        return string.Empty;
    }

    /// <summary>
    /// Gets the destination photo.
    /// </summary>
    /// <returns>The destination photo (as byte[]).</returns>
    /// <param name="id">Destination Id.</param>
    public byte[] GetDestinationPhoto(int id) {
        // Returns null rather than an empty array. The other byte getters in this class do the
        // same.
        return null;
    }

    public byte[] GetDestinationMapLogo(int id, int langId) {
        return null;
    }

    public byte[] GetDestinationInterfaceLogo(int id, int langId) {
        return null;
    }

    public byte[] GetTopicLogo(int id, int langId) {
        return null;
    }

    /// <summary>
    /// Gets the floor texture.
    /// </summary>
    /// <returns>The floor texture.</returns>
    /// <param name="id">Identifier.</param>
    public byte[] GetFloorTexture(string id) {
        return null;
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
    /// Gets the pause state.
    /// </summary>
    public void GetPauseState() {
        Logger.DebugLog("###UnityProxy:OnPause()");
    }

    /// <summary>
    /// Sends to unity that map is ready (Functionality only for Browser).
    /// </summary>
    /// <returns>No return</returns>
    public void SendMapIsReady() {
    }

    public void SendBackButtonPressed() {
    }

    public void SetBuildingJson(string json) {
    }

    private void SetCodeRevision() {
    }

    public void SetDestination(string json) {
    }

    /// <summary>
    /// Sets the floor.
    ///
    /// Functionality only for Browser.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="json">Json floor.</param>
    public void SetFloor(string json) {
    }

    /// <summary>
    /// Sets the category.
    ///
    /// Functionality only for Browser.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="json">Json category.</param>
    public void SetCategory(string json) {
    }

    /// <summary>
    /// Sets the topic.
    /// This function is calling from unity editor.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="json">Json topic.</param>
    public void SetTopic(string json) {
    }

    /// <summary>
    /// Sets the hidden topic.
    /// This function is calling from unity editor.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="json">Json topic.</param>
    public void SetHiddenTopic(string json) {
    }


    /// <summary>
    /// Sets the itinerary.
    ///
    /// Functionality only for Browser.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="instructions">Instructions.</param>
    public void SetItinerary(string[] instructions) {
    }

    /// <summary>
    /// Gos to shop info.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void GoToShopInfo(int id) {
        // Calls the JavaScript function of the same name on the hosting page, passing the id as
        // its argument.
        Application.ExternalCall("GoToShopInfo", id);
    }

    /// <summary>
    /// Sets the selected destination on Unity (called when is selected a destination "by unity").
    ///
    /// Functionality only for Browser.
    /// </summary>
    /// <returns>No return</returns>
    /// <param name="id">Identifier.</param>
    public void SelectDestination(int id) {
        Application.ExternalCall("SelectDestination", id);
    }

    /// <summary>
    /// The name differs from the other proxies, but it sends OnChangeFloor to the page using a
    /// numeric floor id.
    /// </summary>
    public void SetCurrentFloor(int id) {
        Application.ExternalCall("OnChangeFloor", id);
    }

    public void OnChangeFloor(string id) {
        Application.ExternalCall("OnChangeFloor", id);
    }

    public Dictionary<int, NodePoint> GetNodePoints() {
        return new Dictionary<int, NodePoint>();
    }

    public Dictionary<int, Path> GetPathEdges() {
        return new Dictionary<int, Path>();
    }

    public Vector3 GetInitialCameraOrientation() {
        return Vector3.zero;
    }

    public bool GetWireframesColor(out Color color) {
        color = Color.clear;
        return false;
    }

    public int[] GetImportantCategoriesId() {
        return new int[0];
    }

    public bool GetUnityBackgroundColor(out Color color) {
        color = Color.clear;
        return false;
    }

    public byte[] GetShopInfoButtonTextureRaw() {
        return null;
    }

    private void DebugLog(string msg) {
    }
}
