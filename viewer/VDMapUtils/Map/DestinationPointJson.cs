
/*
 * An empty destination point type with no fields of its own.
 */
namespace VDMapUtils.Map
{
    public class DestinationPointJson
    {
    }
}
