using System.Collections.Generic;
using UnityEngine;

namespace VDMapUtils.Map
{
    /// <summary>
    /// A point of the walkway graph, on a floor (its number), with the destinations it serves.
    /// </summary>
    public class NodePoint
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Floor { get; set; }
        public Vector3 Position { get; set; }
        public int? SinglePathReference { get; set; }
        public List<int> DestinationReference { get; set; }
    }
}
