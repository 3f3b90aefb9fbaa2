/*
 * Holds a full floor: its lower and upper corners, position, colour, shapes keyed by id, and name
 * resource.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VDMapUtils.Map
{
    public class FloorFullJson
    {
        public Vector2 LowerPoint { get; set; }
        public Vector2 UpperPoint { get; set; }
        public Vector3 Position { get; set; }
        public Color Color { get; set; }
        public Dictionary<int, Shape> Shapes { get; set; }
        public Resource TextResource { get; set; }
    }
}
