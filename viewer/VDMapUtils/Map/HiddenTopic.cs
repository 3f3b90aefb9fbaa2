
namespace VDMapUtils.Map
{
    /// <summary>
    /// A topic that is not shown to the user, such as "_grandesEnseignes".
    /// </summary>
    public class HiddenTopic : TopicJson
    {
    }
}
