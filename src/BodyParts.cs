/*
 * Shows a photo as a character's face by hiding the HideParts and giving the texture to the Face
 * material; Hand is where served food gets parented.
 */
using UnityEngine;
using UnityEngine.UI;

public class BodyParts : MonoBehaviour
{
    public Transform[] HideParts;
    public SpriteRenderer Face;
    public Transform Hand;

    const int standardWidth = 706;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ChangeFace(Texture2D tex)
    {
        if (tex == null) return;

        for (int i = 0; i < HideParts.Length; i++)
        {
            HideParts[i].gameObject.SetActive(false);
        }

        Debug.Log(tex.width +" * "+tex.height);

        Face.material.SetTexture("_FaceTex", tex);
        // GetComponentInChildren also checks the parent itself, so the first MeshRenderer found
        // there or below is the one switched off.
        Face.transform.parent.GetComponentInChildren<MeshRenderer>().enabled = false;
    }

}
