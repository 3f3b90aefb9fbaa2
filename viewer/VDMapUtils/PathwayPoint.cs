using UnityEngine;

namespace VDMapUtils
{
    /// <summary>
    /// A point of a found route, remarkable when the route's description names it.
    /// </summary>
    public class PathwayPoint
    {
        public int NodeId { get; set; }
        public Vector3 Position { get; set; }
        public bool Remarkable { get; set; }
    }
}
