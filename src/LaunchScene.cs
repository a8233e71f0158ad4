using UnityEngine;

public class LaunchScene : MonoBehaviour
{

	// Use this for initialization
	void Start () 
    {
        UIManager.OpenHomeScene(ConstDefine.LOADING_TIME, true, true);
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}



}
