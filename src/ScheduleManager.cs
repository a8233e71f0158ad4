using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs callbacks after a delay, once or repeatedly, on the frames of the current scene. The
/// runner lives in the scene, so whatever is still waiting is dropped when the scene changes.
/// </summary>
public class ScheduleManager : MonoBehaviour
{
    private class Task
    {
        public UnityAction action;
        public float time;
        public bool repeat;
        public float interval;
    }

    private static ScheduleManager m_instance;

    private List<Task> tasks = new List<Task>();

    private static ScheduleManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("ScheduleManager");
                go.hideFlags = HideFlags.HideInHierarchy;
                m_instance = go.AddComponent<ScheduleManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Calls action once delay seconds from now; with repeat it is called again every interval
    /// seconds after that, for as long as the scene lasts.
    /// </summary>
    public static void Schedule(UnityAction action, float delay, bool repeat = false, float interval = 0f)
    {
        if (action == null)
        {
            return;
        }

        Task task = new Task();
        task.action = action;
        task.time = Time.time + delay;
        task.repeat = repeat;
        task.interval = interval;
        Instance.tasks.Add(task);
    }

    private void Update()
    {
        Task[] current = tasks.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            Task task = current[i];
            if (Time.time < task.time)
            {
                continue;
            }

            if (task.repeat)
            {
                task.time = Time.time + task.interval;
            }
            else
            {
                tasks.Remove(task);
            }
            task.action();
        }
    }
}
