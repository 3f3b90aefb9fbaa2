
/*
 * Holds a category's id, its priority and its translatable name resource.
 */
namespace VDMapUtils.Map
{
    public class Category
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public Resource TextResource { get; set; }
    }
}
