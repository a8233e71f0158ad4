using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the popups. Show creates one from a Resources prefab on the scene's Canvas. Close
/// destroys it and then runs onCloseEvent, so a listener can open the next popup.
/// </summary>
public class BasePopUp : MonoBehaviour
{
    public UnityEvent onCloseEvent = new UnityEvent();

    private bool closed = false;

    public static T Show<T>(string path) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.Log("BasePopUp: no popup prefab at " + path);
            return null;
        }

        GameObject canvas = GameObject.Find("/Canvas");
        GameObject popUp = canvas != null ? Instantiate(prefab, canvas.transform) : Instantiate(prefab);
        T component = popUp.GetComponent<T>();
        if (component == null)
        {
            component = popUp.AddComponent<T>();
        }
        return component;
    }

    private void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Closes once; the popup stops taking clicks (its handlers check enabled) and is destroyed.
    /// </summary>
    public virtual void Close()
    {
        if (closed)
        {
            return;
        }
        closed = true;
        enabled = false;

        Destroy(gameObject);
        onCloseEvent.Invoke();
    }
}
