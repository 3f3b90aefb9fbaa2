using System.Collections.Generic;

namespace VDMapUtils.Map
{
    /// <summary>
    /// The building: its destinations by id, its floors in order (a floor number is its index), the
    /// topic, hidden topic and category ids, and the walkway graph.
    /// </summary>
    public class BuildingJson
    {
        public Dictionary<int, DestinationLightJson> Destinations;
        public FloorLightJson[] Floors { get; set; }
        public int[] TopicsId { get; set; }
        public int[] HiddenTopicsId { get; set; }
        public int[] CategoriesId { get; set; }
        public Resource TextResource { get; set; }
        public Dictionary<int, NodePoint> NodePoints { get; set; }
        public Dictionary<int, Path> PathEdges { get; set; }
    }
}
