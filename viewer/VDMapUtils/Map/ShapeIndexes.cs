/*
 * Holds the list of shape ids that a destination uses.
 */
using System.Collections.Generic;

namespace VDMapUtils.Map
{
    public class ShapeIndexes
    {
        public List<ShapeId> ActualShapeList { get; set; }
    }
}
