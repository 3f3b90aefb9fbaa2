/*
 * A topic with its id and name; its colour is nullable.
 */
using UnityEngine;

namespace VDMapUtils.Map
{
    public class TopicJson
    {
        public int Id { get; set; }
        public Color? Color { get; set; }
        public Resource TextResource { get; set; }
    }
}
