
namespace VDMapUtils.Map
{
    /// <summary>
    /// A shape of a destination: the floor it stands on and its id in that floor.
    /// </summary>
    public struct ShapeId
    {
        public int FloorId;
        public int Id;
    }
}
