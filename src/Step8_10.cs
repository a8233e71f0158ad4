/*
 * Adds two toppings to the mould in a fixed order, sprinkles then spice, and then offers the next
 * button that leads to step 8_11. Comeout picks the mould sprite from the parent ClassicIceCream's
 * name, slides both boxes in and enables only the sprinkle box. The finished sprinkle pour enables
 * the spice box, and the finished spice pour shows the next button.
 */
using UnityEngine;
using DG.Tweening;

public class Step8_10 : StepBase
{

    public GameObject spiceBox;
    public GameObject sprinkleBox;

    public GameObject spiceInMold;
    public GameObject sprinkleInMold;
    public GameObject mixInMold;

    private GameObject curBowl;
    /// <summary>
    /// Fallback name for the sprite path, kept when the parent's name is empty.
    /// </summary>
    private string newIcecreamName = "milkyway";
    private GameObject[] mixInBowls = new GameObject[4]; 

    // Use this for initialization
    void Start()
    {
        base.Start();

        spiceBox.GetComponent<SpriteDrag>().OnEndDragAction += OnEndDragAction;
        sprinkleBox.GetComponent<SpriteDrag>().OnEndDragAction+= OnEndDragAction;
    }

    /// <summary>
    /// Registers the next-button handler and builds the mould image path from the name; "milkyway",
    /// for example, gives icecream_cut/13-17/8-5/2/milkyway.png.
    /// </summary>
    protected override void Comeout()
    {
        _nextButtonClick += nextButtonClick;
        string topIceCreamName = GetComponentInParent<ClassicIceCream>().newIcecreamName;
        if (topIceCreamName.Length > 0 )
        {
            newIcecreamName = topIceCreamName;
        }
        mixInMold.GetComponent<DynamicAsset>().url = "icecream_cut/13-17/8-5/2/" + newIcecreamName + ".png";

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3"));

        spiceBox.transform.DOBlendableMoveBy(new Vector3(-5.48f, 0, 0), 1.0f);
        sprinkleBox.transform.DOBlendableMoveBy(new Vector3(-5.48f, 0, 0), 1.0f).OnComplete(() =>
        {
            enableDrag(sprinkleBox);

            FingerScript.doJumpFinger(finger.transform,
                sprinkleBox.transform.position,
                new Vector3(spiceInMold.transform.position.x,
                spiceInMold.transform.position.y + 3, 0),
                1.4f);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Hides the hint, then switches off the dropped box's SpriteDrag so each box pours only once.
    /// </summary>
    private void OnEndDragAction(SpriteDrag spriteDrag)
    {
        FingerScript.HideFinger(finger);
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "SprinkleBox":
                sprinkleBoxAction(sprinkleBox);
                spriteDrag.enabled = false;
                break;
            case "SpiceBox":
                spiceBoxAction(spriteDrag.gameObject);
                spriteDrag.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Moves the box to 3 units above spiceInMold and tips it 90 degrees. It then reveals the
    /// spice, resets the rotation and slides the box off. The next button appears only after that
    /// exit move ends.
    /// </summary>
    private void spiceBoxAction(GameObject go)
    {

        Sequence seq = DOTween.Sequence();

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake sprinkles.mp3"),1,1);

        seq.Append(go.transform.DOMove(new Vector3(spiceInMold.transform.position.x,
          spiceInMold.transform.position.y + 3, 0), 1f));
        seq.Append(go.transform.DORotate(new Vector3(0, 0, 90), 0.5f));
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Fabulous.mp3"));
            spiceInMold.SetActive(true);
            go.transform.rotation = Quaternion.Euler(Vector3.zero);
            go.transform.DOMoveX(exitPositionX, exitTime).OnComplete(() =>
            {
                showNextButton();
            });
        });
    }

    /// <summary>
    /// Follows the same pour path and point as spiceBoxAction, but its callback hands over to the
    /// spice box and moves the hint to it instead of ending the step.
    /// </summary>
    private void sprinkleBoxAction(GameObject go)
    {
        Sequence seq = DOTween.Sequence();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shake sprinkles.mp3"), 1, 1);

        seq.Append(go.transform.DOMove(new Vector3(spiceInMold.transform.position.x,
          spiceInMold.transform.position.y + 3, 0), 1f));
        seq.Append(go.transform.DORotate(new Vector3(0, 0, 90), 0.5f));

        seq.AppendCallback(()=>
        {
            sprinkleInMold.SetActive(true);
            go.transform.rotation = Quaternion.Euler(Vector3.zero);
            go.transform.DOMoveX (exitPositionX, exitTime);

            enableDrag(spiceBox);
            FingerScript.doJumpFinger(finger.transform,
                spiceBox.transform.position,
                new Vector3(spiceInMold.transform.position.x,
                spiceInMold.transform.position.y + 3, 0),
                1.4f);

            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Nice.mp3"), 1, 0);
        });
    }

    /// <summary>
    /// Runs when the next button is pressed, through the handler added in Comeout.
    /// </summary>
    protected virtual void nextButtonClick()
    {
        goStep("8_11");
    }
}
