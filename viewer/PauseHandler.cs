/*
 * Pauses or resumes game time only for the exact strings "true" or "false"; any other value leaves
 * Time.timeScale unchanged.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour
{
    public PauseHandler ()
	{
	}

    public void SetPause(string pause)
    {
        if (pause == "true")
        {
            Time.timeScale = 0.0F;
            Logger.DebugLog("Unity in pause");
        }
        else if (pause == "false")
        {
            Time.timeScale = 1.0F;
            Logger.DebugLog("Unity is resumed");
        }
    }
}
