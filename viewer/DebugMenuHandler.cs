/*
 * Drives viewer start-up as a per-frame state machine. Awake loads the MapDatas scene additively,
 * and Update polls until its MapDatas object exists, then builds the map data. Once
 * ProxyUnityToEclipse reports the map data ready and the floor built, Launch hands that data to
 * MapDatas and loads the Viewer scene. Flags make each stage run once, and a separate flag
 * triggers BuildMapBis once after the building is built.
 */
using System;
using UnityEngine;
using System.IO;
using VDMapUtils;
using SimpleJSON;

public class DebugMenuHandler : MonoBehaviour
{
    #region Attributes

    /// <summary>
    /// Built in LoadMap, changed in place by SetFloor and SetBuilding, and passed to the MapDatas
    /// component in Launch.
    /// </summary>
    private MapDataJsonLight _mapJson;
    private bool _viewerIsLaunched;
    private bool _buildingLaunched;
    private bool _mapDatasLevelLoaded;
    private GameObject _mapdataGameObject;
    #endregion

    #region MonobehaviorEvents

    void Awake()
    {
        _viewerIsLaunched = false;
        _buildingLaunched = false;
        _mapDatasLevelLoaded = false;
        _mapdataGameObject = null;
        // The additively loaded scene's objects appear only on a later frame, which is why Update
        // keeps polling.
        Application.LoadLevelAdditive("MapDatas");
    }

    void Update()
    {
        // Si le MapDatas n'est pas chargé on attend : peut prendre plusieurs frames
        if (!_mapDatasLevelLoaded)
        {
            LoadMap();
        }

        // Si le viewer n'a pas été laucnhé
        if (!_viewerIsLaunched && ProxyUnityToEclipse.Instance.IsMapDataReady
            && ProxyUnityToEclipse.Instance.IsFloorBuilded)
        {
            Launch();
        }

        if (!_buildingLaunched && ProxyUnityToEclipse.Instance.IsBuildingBuilded)
        {
            _buildingLaunched = true;
            ProxyUnityToEclipse.Instance.BuildMapBis();
        }
    }
    #endregion

    #region Public methods

    private void ReleaseMemory()
    {
    }

    private void BuildMapFromJsonAndroid()
    {
        _mapJson = ProxyUnityToEclipse.Instance.BuildMap();
    }

    private void BuildMapFromJsonWP8()
    {
    }

    private void BuildMapFromJsonDebug()
    {
        _mapJson = DebugMapDataHandler.Instance.BuildMap();
    }

    private void BuildMapFromJsonIOS()
    {
        _mapJson = ProxyUnityToIOS.Instance.BuildMap();
    }

    private void BuildMapFromJavascript()
    {
       GameObject script = GameObject.Find("MapDatas");
       if(script != null)
       {
            // If no MapDatas object exists, _mapJson keeps its previous value.
            _mapJson = script.GetComponent<ProxyUnityToJavascript>().BuildMap();
       }
    }

    private void BuildMapFromJson()
    {
        // ANDROID
        BuildMapFromJsonAndroid();
    }

    private void LoadMap()
    {
        if (_mapDatasLevelLoaded)
        {
            return;
        }

        try
        {
            Logger.DebugLog("Loading Viewer...");

            _mapdataGameObject = GameObject.Find("MapDatas");
            if (_mapdataGameObject != null)
            {
                // Set before building, so an exception thrown while building is logged below and
                // the build is not tried again.
                _mapDatasLevelLoaded = true;
                
                BuildMapFromJson();
                ReleaseMemory();

                ReleaseMemory();
            }
        }
        catch (IOException e)
        {
            Debug.LogError("IOException:" + e.Message + "\nStackTrace:" + e.StackTrace);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception:" + e.Message + "\nStackTrace:" + e.StackTrace);
        }
        finally
        {

        }
    }

    public void Launch()
    {
        // Set first, so Update stops calling this even when no MapDatas object was found and no
        // scene is loaded.
        _viewerIsLaunched = true;
        if (_mapdataGameObject != null)
        {
            _mapdataGameObject.GetComponent<MapDatas>().Initialize(_mapJson);
            Application.LoadLevelAdditive("Viewer");
        }
    }
    #endregion

    public void SetFloor(String data)
    {
        // Splits at the first ';' only: "2;Level 2;x" gives ["2", "Level 2;x"]. Empty parts are
        // dropped, so input without text on both sides of a ';' leaves fewer than two entries and
        // args[1] throws.
        string[] args = data.Split(new[] { ';' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // Passed by ref so the proxy can change or replace the map data that Launch hands on.
        ProxyUnityToEclipse.Instance.SetFloor(args[0], args[1], ref _mapJson);
    }

    public void SetBuilding(String data)
    {
        ProxyUnityToEclipse.Instance.SetBuilding(data, ref _mapJson);
    }
}
