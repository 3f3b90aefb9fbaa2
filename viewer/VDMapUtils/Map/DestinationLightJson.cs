
/*
 * Holds a destination's ids, descriptions and shapes. The constructor creates ShapeIndexes, but
 * its ActualShapeList can still be null.
 */
namespace VDMapUtils.Map
{
    public class DestinationLightJson
    {
        public int Id { get; set; }
        public int[] Categories { get; set; }
        public int[] Topics { get; set; }
        public int[] HiddenTopics { get; set; }
        public Resource Description { get; set; }
        public Resource TextResource { get; set; }
        public ShapeIndexes ShapeIndexes { get; private set; }

        public DestinationLightJson()
        {
            ShapeIndexes = new ShapeIndexes();
        }
    }
}
