/*
 * Runs one scene in two modes, chosen by the static Mode before the scene loads. In AddPhoto,
 * OnClickAddPhoto swaps the chosen character into the photo spot and opens a webcam window.
 * Capture copies the screen pixels under portraitImage, and OK puts that texture on the
 * character's face and saves it as a JPG whose path joins a four-slot list in PlayerPrefs. Awake
 * reloads the saved faces in both modes. In ServeFood the characters start at x 10, and Start runs
 * Serve, which walks one guest in, hands it CurrentFood and walks it out.
 */
using UnityEngine;
using System.Collections;
using Bone2D;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.IO;

public class CharacterSceneScript : MonoBehaviour
{
    public enum SceneMode
    {
        AddPhoto,
        ServeFood,
    }

    /// <summary>
    /// Static, so it keeps its value across scene loads; Awake and Start read it once, so it must
    /// be set before the scene loads.
    /// </summary>
    public static SceneMode Mode = SceneMode.AddPhoto;

    public Button NextButton;
    public Button HomeButton;
    public RawImage CameraPreview;
    public RawImage PhotoPreview;
    public RawImage portraitImage;
    public RectTransform uiLayer;
    public RectTransform portraitWindow;
    public WebCamTextureHelper m_WebCameTexHelper;
    public Button closeBtn;
    public Button turnBtn;
    public Button resetBtn;
    public Button takeBtn;
    public Button okBtn;
    public ClickableSlot[] ClickSlots;
    public Bone2D.Armature boy;
    public Bone2D.Armature girl1;
    public Bone2D.Armature girl2;
    public Bone2D.Armature girl3;
	public SpriteRenderer Desk;

    /// <summary>
    /// PlayerPrefs key for the four photo paths, stored comma-joined in the same order as chileren.
    /// </summary>
    const string key = "photo_info";
    /// <summary>
    /// Fixed order boy, girl1, girl2, girl3; indices match mPaths, m_Current and the inx given to
    /// OnClickAddPhoto.
    /// </summary>
    Armature[] chileren;

	// Use this for initialization
	void Awake () 
    {
        HomeButton.onClick.RemoveAllListeners();
        HomeButton.onClick.AddListener(() =>
        {
            HomeButton.gameObject.SetActive(false);
        });
        NextButton.onClick.RemoveAllListeners();
        NextButton.onClick.AddListener(() =>
        {
            NextButton.gameObject.SetActive(false);
        });

        chileren = new Armature[] { boy, girl1, girl2, girl3 };
        mPaths = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };

        if (PlayerPrefs.HasKey(key))
        {
            string s = PlayerPrefs.GetString(key);

            Debug.Log("Path: " + s);

            // Only a list of exactly four parts is kept; for example "a,b" splits into two and is
            // replaced by four empty slots, so index i still means chileren[i].
            mPaths = s.Split(',');

            if (mPaths.Length != 4)
            {
                mPaths = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            }

        }

        // resume 
        for (int i = 0, len = mPaths.Length; i < len; i++)
        {
            string path = mPaths[i];
            // A path whose file is gone gives null from LoadTexture, which ChangeFace ignores.
            if (!string.IsNullOrEmpty(path))
            {
                Texture2D tex = LoadTexture(path);
                chileren[i].GetComponent<BodyParts>().ChangeFace(tex);
            }
        }

        switch (Mode)
        {
            case SceneMode.AddPhoto:
                closeBtn.onClick.AddListener(ClosePortraitWindow);
                turnBtn.onClick.AddListener(OnChangeCameraButton);
                resetBtn.onClick.AddListener(OnClickReset);
                takeBtn.onClick.AddListener(OnTakePhoto);
                okBtn.onClick.AddListener(OnClickOk);
                Desk.gameObject.SetActive(false);
                break;
            case SceneMode.ServeFood:
                for (int i = 0; i < ClickSlots.Length; i++)
                {
                    ClickSlots[i].GetComponent<MeshRenderer>().enabled = false;
                }

                for (int i = 0; i < chileren.Length; i++)
                {
                    // Every character starts at x 10 with normal scale; Serve walks the chosen one
                    // to x 0 and then out to x -10.
                    chileren[i].transform.localPosition = new Vector3(10, -1.97f);
                    chileren[i].transform.localScale = Vector3.one;
                }
				Desk.gameObject.SetActive(true);
                break;
        }
	}

    /// <summary>
    /// Runs after Awake. It shows the characters 0.2 s apart (0.8 s for four), then in ServeFood
    /// waits 0.5 s and runs one Serve pass inside this coroutine.
    /// </summary>
    IEnumerator Start()
    {
        for (int i = 0; i < chileren.Length; i++)
        {
            chileren[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
        }

        switch (Mode)
        {
            case SceneMode.AddPhoto:
                break;
            case SceneMode.ServeFood:
                yield return new WaitForSeconds(0.5f);
                yield return Serve();
                break;
        }
    }

    /// <summary>
    /// LoadImage replaces the 2x2 placeholder size with the image's own size; returns null when no
    /// file exists at the path.
    /// </summary>
    Texture2D LoadTexture(string path)
    {
        Debug.Log(path);

        if (System.IO.File.Exists(path))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
            tex.Apply();
            return tex;
        }
        else
        {
            return null;
        }
    }
   




    // save photo
    private void SaveTexture(Texture2D tex, int inx)
    {
        // Any exception is only logged. If it comes from encoding or writing, the slot keeps its
        // old path and file.
        try
        {
            var bytes = tex.EncodeToJPG();

            string path = System.IO.Path.Combine(Application.persistentDataPath, System.Guid.NewGuid()+".jpg");
            System.IO.File.WriteAllBytes(path, bytes);
            // The old file is deleted only after the new one is written; an empty slot path never
            // exists, so nothing is deleted for it.
            if (System.IO.File.Exists(mPaths[inx])) System.IO.File.Delete(mPaths[inx]);

            mPaths[inx] = path;

            string saveStr = string.Join(",", mPaths);

            Debug.Log("path set:"+saveStr);

            PlayerPrefs.SetString(key, saveStr);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        

    }

    public void ClosePortraitWindow()
    {
        m_WebCameTexHelper.Dispose();
        CameraPreview.gameObject.SetActive(false);
        PhotoPreview.gameObject.SetActive(false);
        portraitWindow.gameObject.SetActive(false);
    }

    public void OpenPortraitWindow()
    {
        portraitWindow.gameObject.SetActive(true);
        m_WebCameTexHelper.gameObject.SetActive(true);
        m_WebCameTexHelper.Init();
        PhotoPreview.gameObject.SetActive(true);
    }

    public void OnChangeCameraButton()
    {
        m_WebCameTexHelper.Init(null, m_WebCameTexHelper.requestWidth, m_WebCameTexHelper.requestHeight, !m_WebCameTexHelper.requestIsFrontFacing);
    }

    public void OnTakePhoto()
    {
        Rect rect = Extension.RectTransformToScreenSpace(portraitImage.rectTransform, Camera.main);
        Debug.Log(rect);
        StartCoroutine(Capture(rect));
    }

    // web cam #####

    public void OnInit()
    {
        WebCamTexture texture = m_WebCameTexHelper.GetWebCamTexture();
        CameraPreview.material.mainTexture = texture;
        CameraPreview.material.SetFloat("_FlipStyle", m_WebCameTexHelper.FlipCode);

        CameraPreview.texture = texture;

        CameraPreview.DOColor(Color.white, 0.5f);

        Rect rect = this.GetComponent<RectTransform>().rect;
        Debug.Log(texture.width + " * " + texture.height + "     rect: " + rect);

        float aspect = (texture.width * 1.0f) / texture.height;

        // An even FlipCode inverts the ratio: a 1280x720 feed (aspect 1.78) gets 0.5625, while an
        // odd code keeps 1.78.
        if (m_WebCameTexHelper.FlipCode % 2 == 0)
        {
            CameraPreview.GetComponent<AspectRatioFitter>().aspectRatio = 1 / aspect;
        }
        else
        {
            CameraPreview.GetComponent<AspectRatioFitter>().aspectRatio = aspect;
        }

        CameraPreview.SetNativeSize();

        Debug.Log(texture.width + " * " + texture.height + "     rect: " + CameraPreview.rectTransform.rect);

    }


    /// <summary>
    /// Index of the character standing in the photo spot; starts at 3, girl3.
    /// </summary>
    int m_Current = 3;
    public void OnClickAddPhoto(int inx)
    {
        // Another pick swaps position and scale with the current character over 1.5 s and opens
        // the window when the tween ends. m_Current changes at once, so a second tap on the same
        // index during the tween opens the window straight away.
        if (m_Current != inx)
        {
            Armature p1 = chileren[inx];
            Armature p2 = chileren[m_Current];

            p1.animator.Play("run");
            p2.animator.Play("run");

            Vector3 p1Scale = p1.transform.localScale;
            Vector3 p2Scale = p2.transform.localScale;

            p1.transform.DOScale(p2Scale, 1.5f);
            p2.transform.DOScale(p1Scale, 1.5f);

            Vector3 p1Origin = p1.transform.localPosition;
            Vector3 p2Origin = p2.transform.localPosition;

            p1.transform.DOLocalMove(p2Origin, 1.5f);
            p2.transform.DOLocalMove(p1Origin, 1.5f).OnComplete(() =>
            {
                OpenPortraitWindow();

                p1.animator.Play("stand by");
                p2.animator.Play("stand by");
            });

            m_Current = inx;
        }
        else
        {
            OpenPortraitWindow();
        }
    }

    public void OnClickReset()
    {
        CameraPreview.gameObject.SetActive(true);
        PhotoPreview.DOColor(Color.clear, 0.3f);
    }

    string[] mPaths;

    public void OnClickOk()
    {
        // Uses whatever Capture last put in portraitImage; if that is not a Texture2D, the cast
        // gives null and ChangeFace does nothing.
        Texture2D tex = portraitImage.texture as Texture2D;

        chileren[m_Current].GetComponent<BodyParts>().ChangeFace(tex);

        SaveTexture(tex, m_Current);


        ClosePortraitWindow();

        ShowNextButton();
    }

    // ################## serve food ###################

    public static Transform CurrentFood;
    /// <summary>
    /// Static, so each Serve picks the next guest in turn; the modulo wraps, e.g. serve index 4
    /// goes to chileren[0].
    /// </summary>
    static int m_ServeInx = 0;

    public IEnumerator Serve()
    {
        if (CurrentFood == null) yield break;

        Armature myGuest = chileren[m_ServeInx%chileren.Length];

        myGuest.animator.Play("run");
        yield return myGuest.transform.DOLocalMoveX(0, 3f).WaitForCompletion();
        myGuest.animator.Play("stand by");
        yield return new WaitForSeconds(1f);

        // Parenting to Hand and then tweening to local zero puts the food on the hand; it then
        // shrinks to 0.3 scale during the 1 s wait.
        CurrentFood.SetParent(myGuest.GetComponent<BodyParts>().Hand);
        yield return CurrentFood.DOLocalMove(Vector3.zero, 1).WaitForCompletion();

        CurrentFood.DOScale(Vector3.one * 0.3f, 1);

        yield return new WaitForSeconds(1f);

        myGuest.animator.Play("run");
        yield return myGuest.transform.DOLocalMoveX(-10, 3f).WaitForCompletion();

        // The index advances only after a serve has run to the end.
        Destroy(CurrentFood.gameObject);
        m_ServeInx++;
    }
    
    
    
    void ShowNextButton()
    {
        Vector2 origin = NextButton.GetComponent<RectTransform>().anchoredPosition;
        NextButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(800, origin.y);
        NextButton.gameObject.SetActive(true);
        NextButton.GetComponent<RectTransform>().DOAnchorPosX(-99, 0.5f);
    }

    IEnumerator Capture(Rect rect)
    {
        // Hiding the UI layer and waiting for two end-of-frame points keeps the UI out of the
        // pixels ReadPixels copies from the screen; rect size is cast to int.
        uiLayer.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        var tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        tex.ReadPixels(rect, 0, 0, false);
        tex.Apply();

        portraitImage.texture = tex;

        portraitImage.DOColor(Color.white, 0.2f).SetEase(Ease.OutCirc);

        uiLayer.gameObject.SetActive(true);
        CameraPreview.gameObject.SetActive(false);
    }
}
