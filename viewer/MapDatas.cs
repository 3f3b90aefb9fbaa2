using UnityEngine;
using VDMapUtils;

/**
 * When the Map scene is loaded, the map.json file is parsed and those datas are stored into this Singleton in order to load them faster
 */
public class MapDatas : MonoBehaviour
{
    public MapDataJsonLight MapJsonData { get; private set; }

    private void Start()
    {
        DontDestroyOnLoad(gameObject.transform);
    }

    public void Initialize(MapDataJsonLight mapData)
    {
        MapJsonData = mapData;
    }
}
