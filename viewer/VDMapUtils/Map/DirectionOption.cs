
namespace VDMapUtils.Map
{
    /// <summary>
    /// Which way an edge can be walked.
    /// </summary>
    public enum DirectionOption
    {
        BothWays = 0,
        StartToFinish = 1,
        FinishToStart = 2
    }
}
