using System.Collections.Generic;
using UnityEngine;

namespace VDMapUtils.Map
{
    /// <summary>
    /// A node of a route: a node point with its neighbours in the graph and its distance from the
    /// start of the route.
    /// </summary>
    public class Node
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Floor { get; set; }
        public Vector3 Position { get; set; }
        public int? SinglePathReference { get; set; }
        public List<int> DestinationsId { get; set; }
        public List<Node> EdgeNodes { get; set; }
        public float DistanceToStart { get; set; }
    }
}
