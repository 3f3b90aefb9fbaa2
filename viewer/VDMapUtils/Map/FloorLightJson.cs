
/*
 * Holds only the name resource of a floor.
 */
namespace VDMapUtils.Map
{
    public class FloorLightJson
    {
        public Resource TextResource { get; set; }
    }
}
