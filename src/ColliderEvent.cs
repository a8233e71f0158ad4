using UnityEngine;
using UnityEngine.Events;

public class ColliderEvent : MonoBehaviour
{
    public Collider2D colliderTarget;

    public UnityEvent onTriggerEnter
    {
        get { return _onTriggerEnter; }
    }

    // Store the collider exit event
    public UnityEvent onTriggerExit
    {
        get { return _onTriggerExit; }
    }


    [SerializeField]
    protected UnityEvent _onTriggerEnter = new UnityEvent();
    [SerializeField]
    protected UnityEvent _onTriggerExit = new UnityEvent();

    void Start()
    {

    }

    void Update()
    {

    }

    // When the object with collider enter into the collider
    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("Enter: " + other.name);
        this.colliderTarget = other;
        _onTriggerEnter.Invoke();
    }

    // When the object with collider exit the collider
    void OnTriggerExit2D(Collider2D other)
    {
        Debug.Log("Exit: " + other.name);
        this.colliderTarget = other;
        _onTriggerExit.Invoke();
    }
}
