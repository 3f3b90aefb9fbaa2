
namespace VDMapUtils.Map
{
    /// <summary>
    /// A named text with its translations, one per language, in the order of the itinerary tables.
    /// </summary>
    public class Resource
    {
        public string Name { get; set; }
        public ResourceCombo[] Translations { get; set; }
    }
}
