/*
 * Gives each child of this container a z just behind the previous one, so the order of children
 * also sets their depth.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecorationContainer : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
	
    }

    public void RefreshChildZPosition()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            Vector3 target = child.position;
            // Child i sits 0.001 × i below the container's z; with the container at z 0, child 2
            // gets −0.002. Its x and y stay the same.
            target.z = transform.position.z - i * 0.001f;
            child.position = target;
        }

    }


}
