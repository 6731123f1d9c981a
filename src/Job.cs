using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine started on the JobManager that can be killed at any point.
/// </summary>
public class Job
{
    private JobManager manager;
    private Coroutine coroutine;

    public static Job make(IEnumerator routine)
    {
        Job job = new Job();
        job.manager = JobManager.instance;
        job.coroutine = job.manager.StartCoroutine(routine);
        return job;
    }

    public void kill()
    {
        if (manager)
            manager.StopCoroutine(coroutine);
    }
}
