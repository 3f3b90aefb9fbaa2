/*
 * A named and typed external record made of string key-value pairs.
 */
using System.Collections.Generic;

namespace VDMapUtils.Map
{
    public class RelationExternalData
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public List<KeyValuePair<string, string>> Data { get; set; }
    }
}
