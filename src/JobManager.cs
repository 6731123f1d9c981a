using UnityEngine;

/// <summary>
/// Runs the Jobs. It is created on demand in the current scene, so a scene change ends its Jobs.
/// </summary>
public class JobManager : MonoBehaviour
{
    private static JobManager _instance;

    public static JobManager instance
    {
        get
        {
            if (!_instance)
                _instance = new GameObject("JobManager").AddComponent<JobManager>();
            return _instance;
        }
    }
}
