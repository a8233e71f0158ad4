/*
 * A component shell whose constructor, Start and Update all do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollEnhance : MonoBehaviour {
	public ScrollEnhance ()
	{
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
