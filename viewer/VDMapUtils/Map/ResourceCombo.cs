
/*
 * One translation: a language abbreviation and its text.
 */
namespace VDMapUtils.Map
{
    public class ResourceCombo
    {
        public string Abbreviation { get; set; }
        public string Text { get; set; }
    }
}
