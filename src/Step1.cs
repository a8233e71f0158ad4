/*
 * Runs the first cooking step: spoon sugar into the bowl, then crack two eggs into it. Start
 * slides the tools in and wires drag callbacks. Only the spoon can be dragged at first. Dropping
 * the spoon animates the pour and then unlocks the eggs. Dropping an egg runs its crack animation,
 * and the other egg is locked until that egg is done. eggSplitCount counts finished eggs, and the
 * step moves on to step 2 once both have split. The drag handlers pick what to do by GameObject
 * name, so the scene objects must keep the names SugarSpoon, Egg1 and Egg2.
 */
using UnityEngine;
using DG.Tweening;

public class Step1 : StepBase
{

    public GameObject bowl;
    public GameObject egg1;
    public GameObject egg2;
    public GameObject sugar;
    public GameObject sugar1;
    public GameObject sugarSpoon;
    public GameObject sugarInSpoon;
    public GameObject sugarInBowl;
    public GameObject eggInBowl;
    public GameObject eggInBowl2;


    /// <summary>
    /// Incremented once per finished egg; at 2 the level moves to step 2.
    /// </summary>
    int eggSplitCount = 0;
    // Use this for initialization
    void Start()
    {
        base.Start();

        UIManager.instance.LockScreen(2.0f);

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Tools slide in and out.mp3", true), 1.0f, 0);

        // All tools move 3 units left over 1 s together. The hand hint waits for the spoon's tween
        // to finish, so it starts from the spoon's final position.
        egg1.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1f);
        egg2.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1f);
        sugar.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1f);
        sugar1.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1f);
        sugarSpoon.transform.DOBlendableMoveBy(new Vector3(-3, 0, 0), 1f).OnComplete(() =>
        {
            FingerScript.doJumpFinger(finger.transform, sugarSpoon.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
        });

        sugarSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBeginAction;
        sugarSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        egg1.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;
        egg2.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEndAction;

        // The eggs stay locked until the sugar has been poured, which keeps the steps in order.
        sugarSpoon.GetComponent<SpriteDrag>().enabled = true;
        egg1.GetComponent<SpriteDrag>().enabled = false;
        egg2.GetComponent<SpriteDrag>().enabled = false;

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A zero direction makes the raycast return whatever collider lies under the pointer.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition), Vector2.zero);
            if (hit.collider != null)
            {
                Debug.Log("click:  " + hit.collider.gameObject.name);
                switch (hit.collider.gameObject.name)
                {
                    case "Sugar":
                        break;
                    default:
                        break;
                }
            }
        }
    }

    void OnDragBeginAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "SugarSpoon":
                // Grabbing the spoon shows the sugar in it, so it looks filled while being
                // dragged.
                sugarInSpoon.SetActive(true);

                break;
            default:
                break;
        }
    }

    void OnDragEndAction(SpriteDrag spriteDrag)
    {
        Debug.Log("OnDragEndAction: " + spriteDrag.gameObject.name);
        switch (spriteDrag.gameObject.name)
        {
            case "SugarSpoon":

                sugarSpoonAction();
                // Turning off the spoon's drag stops the player from picking it up again during
                // the pour.
                spriteDrag.enabled = false;
                FingerScript.HideFinger(finger);

                break;
            case "Egg1":
                eggAction(egg1);
                // Both eggs are locked so only one cracks at a time; eggSplit unlocks the other
                // one when this one is done.
                disableDrag(egg1);
                disableDrag(egg2);
                FingerScript.HideFinger(finger);
                break;
            case "Egg2":
                eggAction(egg2);
                disableDrag(egg1);
                disableDrag(egg2);
                FingerScript.HideFinger(finger);
                break;
            default:
                break;
        }
    }


    void sugarSpoonAction()
    {

        Sequence mySequence = DOTween.Sequence();

        // The target sits half the collider width, less 0.3, right of the bowl sugar and 3 units
        // above it, so the sugar in the spoon ends up over the bowl.
        mySequence.Append(sugarSpoon.transform.DOMove(new Vector3(sugarInBowl.transform.position.x + sugarSpoon.GetComponent<BoxCollider2D>().size.x / 2 - 0.3f, sugarInBowl.transform.position.y + 3, 0), 1f));
        mySequence.AppendCallback(() =>
        {
            sugarInSpoonAction(sugarSpoon);

        });
    }

    void sugarInSpoonAction(GameObject pSugarSpoon)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Pour Cereal.mp3", true), 1.0f, 0.5f);
        // The spoon's sugar drops to 0.5 above the bowl sugar in 0.5 s. Only on completion does
        // the spoon vanish, the eggs unlock, sugar1 slide back out 3 units, the bowl sugar appear
        // and the hint move to egg1.
        sugarInSpoon.transform.DOMove(new Vector3(sugarInSpoon.transform.position.x, sugarInBowl.transform.position.y + 0.5f, 0), 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Sweet.mp3", true), 1.0f, 0);
            sugarSpoon.SetActive(false);
            egg1.GetComponent<SpriteDrag>().enabled = true;
            egg2.GetComponent<SpriteDrag>().enabled = true;

            sugar1.transform.DOBlendableMoveBy(new Vector3(3, 0, 0), 1f).OnComplete(() =>
            {

            });

            sugarInSpoon.SetActive(false);
            sugarInBowl.SetActive(true);
            FingerScript.doJumpFinger(finger.transform, egg1.transform.TransformPoint(Vector3.zero), bowl.transform.position, 1.4f);
        });
    }

    void eggAction(GameObject egg)
    {
        Debug.Log("eggAction: " + egg.name);

        Sequence eggSequence = DOTween.Sequence();

        // The egg moves to 2 units right of and 1 above the bowl, shakes there as the crack, then
        // moves to 2 above the bowl centre before splitting.
        eggSequence.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x + 2f, bowl.transform.position.y + 1f, 0), 1f));

		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Hit glass.mp3", true), 1.0f, 1.5f);
        eggSequence.Append(egg.transform.DOShakePosition(0.5f, 1f, 1, 1f));
        eggSequence.Append(egg.transform.DOMove(new Vector3(bowl.transform.position.x, bowl.transform.position.y + 2f, 0), 1f));
        eggSequence.AppendCallback(() =>
        {
            eggSplit(egg);
        });
    }

    void eggSplit(GameObject egg)
    {
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Egg break.mp3", true), 1.0f,0);
		AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(voices10, true), 1.0f, 0);
        Sequence eggSequence = DOTween.Sequence();

        // Swaps the egg's art through three frames 0.5 s apart by changing the DynamicAsset url.
        // The bowl's egg contents appear together with the third frame.
        eggSequence.AppendCallback(() =>
        {

            egg.GetComponent<DynamicAsset>().url = "icecream_cut/1/egg1.png";
        });
        eggSequence.AppendInterval(0.5f);
        eggSequence.AppendCallback(() =>
        {
            egg.GetComponent<DynamicAsset>().url = "icecream_cut/1/egg2.png";
        });

        eggSequence.AppendInterval(0.5f);
        eggSequence.AppendCallback(() =>
        {
            if (egg == egg1)
            {
                eggInBowl.SetActive(true);

            }
            else if (egg == egg2)
            {
                eggInBowl2.SetActive(true);
            }
            egg.GetComponent<DynamicAsset>().url = "icecream_cut/1/egg3.png";
        });

        eggSequence.AppendInterval(0.5f);
        eggSequence.AppendCallback(() =>
        {
            // The used egg slides 10 units right, and the other egg is unlocked. For example, Egg1
            // first makes the count 1 and frees Egg2, then Egg2 makes it 2 and calls goStep(2).
            egg.transform.DOBlendableMoveBy(new Vector3(10, 0, 0), 1f);
            if (egg == egg1)
            {
                eggSplitCount++;
                enableDrag(egg2);

            }
            else if (egg == egg2)
            {
                eggSplitCount++;
                enableDrag(egg1);
            }
            if (eggSplitCount >= 2)
            {
                goStep(2);
            }

        });



    }
}
