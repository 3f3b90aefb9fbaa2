/*
 * Declares what a platform data source gives the viewer: the assembled map data, raw image bytes,
 * navigation graphs, colours and camera orientation. It also declares the calls the viewer makes
 * back on floor change, destination choice, itinerary and readiness. Colour getters return whether
 * a colour was supplied through the out parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using VDMapUtils;
using VDMapUtils.Map;

public interface IMapDataHandler
{
    MapDataJsonLight BuildMap();
    byte[] GetDestinationPhoto(int id);
    byte[] GetDestinationMapLogo(int id, int langId);
    byte[] GetTopicLogo(int id, int langId);
    byte[] GetFloorTexture(string id);
    Dictionary<int, NodePoint> GetNodePoints();
    Dictionary<int, VDMapUtils.Map.Path> GetPathEdges();
    Vector3 GetInitialCameraOrientation();
    bool GetWireframesColor(out Color color);
    int[] GetImportantCategoriesId();
    bool GetUnityBackgroundColor(out Color color);
    byte[] GetShopInfoButtonTextureRaw();

    void OnChangeFloor(string id);
    void SelectDestination(int id);
    string GetItineraryJson();
    void SetItinerary(string[] instructions);
    void SendMapIsReady();
    void GoToShopInfo(int id);
}
