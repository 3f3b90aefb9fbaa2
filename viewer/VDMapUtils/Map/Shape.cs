/*
 * Holds a shape's id, centre, centre offset, colour, height and assigned nodes, whether it is
 * selectable, its outline points and its title baseline.
 */
using UnityEngine;

namespace VDMapUtils.Map
{
    public class Shape
    {
        public int Id { get; set; }
        public Vector3 Center { get; set; }
        public Vector3 CenterModifier { get; set; }
        public Color Color { get; set; }
        public float Height { get; set; }
        public int[] NodesAssigned { get; set; }
        public bool Selectable { get; set; }
        public Vector2[] ShapePoints;
        public Vector2[] TitleBaseline { get; set; }
    }
}
