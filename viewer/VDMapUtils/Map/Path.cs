
namespace VDMapUtils.Map
{
    /// <summary>
    /// An edge of the walkway graph between two node points.
    /// </summary>
    public class Path
    {
        public int Id { get; set; }
        public int StartPointId { get; set; }
        public int FinishPointId { get; set; }
        public DirectionOption PathDirection { get; set; }
        public bool AccesibleToDisabledPeople { get; set; }
        public int? UsableFromDay { get; set; }
        public int? UsableFromHour { get; set; }
        public int? UsableTillDay { get; set; }
        public int? UsableTillHour { get; set; }
    }
}
