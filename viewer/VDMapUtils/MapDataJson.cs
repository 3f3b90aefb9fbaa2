namespace VDMapUtils
{
    /// <summary>
    /// The full map data that MapBuilder.GetMapData is to return.
    /// </summary>
    public class MapDataJson
    {
    }
}
