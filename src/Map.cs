/*
 * Runs the map screen. On start it may show a rate prompt, plays two voice-overs, puts up to four
 * saved face photos back on the child heads, wires the portrait buttons and hooks each shop button
 * to a bounce followed by a delayed scene load. A face photo passes through OnClickAddPhoto
 * (permission callback), OpenPortraitWindow (camera on, gestures bound to PhotoPreview),
 * OnTakePhoto (screen grab into PhotoPreview) and OnClickOk (second grab into portraitImage,
 * applied to head m_Current and saved). Photo paths sit in mPaths as four slots stored
 * comma-joined under one PlayerPrefs key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 大地图
/// </summary>
public class Map : MonoBehaviour {
    /// <summary>
    /// scrollRect is the viewport and content is the strip; Start scrolls content to its left edge
    /// half a second after load.
    /// </summary>
    public Transform scrollRect;
    public Transform content;
    public Button NextButton;
    public Button HomeButton;
    public RawImage CameraPreview;
    public RawImage PhotoPreview;
    public RawImage portraitImage;
    /// <summary>
    /// Capture hides these layers while it reads the screen, so the buttons are not baked into the
    /// photo.
    /// </summary>
    public RectTransform[] uiLayer;
    public RectTransform portraitWindow;
    public WebCamTextureHelper m_WebCameTexHelper;
    public Button closeBtn;
    public Button turnBtn;
    public Button resetBtn;
    public Button takeBtn;
    public Button okBtn;
    public GameObject itemsParent;
    /// <summary>
    /// One figure per photo slot, indexed like mPaths and m_Current, so four are needed; each needs
    /// a child named Head whose RawImage material has a _FaceTex property.
    /// </summary>
    public GameObject[] chileren;
    public static SceneMode Mode = SceneMode.AddPhoto;
    /// <summary>
    /// PlayerPrefs entry with the four file paths joined by commas; an empty slot is an empty
    /// string, so one saved photo in slot 2 looks like two commas, the path, then one comma.
    /// </summary>
    const string key = "photo_info";
    string[] mPaths;
    /// <summary>
    /// Maps each shop button's GameObject name to a 1-based order; initLock looks children up by
    /// name, so a child of itemsParent with any other name throws KeyNotFoundException.
    /// </summary>
    Dictionary<String, int> shopSort = new Dictionary<string, int>()
    {
        {"BtnClassic",1 },
        {"BtnMacaron",2 },
        {"BtnRose",3 },
        {"BtnUnicorn",4 }
    };
    public enum SceneMode {
        AddPhoto,
        ServeFood,
    }

    /// <summary>
    /// Read once when the component is created; the zoom gesture uses a sixth of it as the minimum
    /// preview size, e.g. a 1080-pixel-wide screen gives 180.
    /// </summary>
    int fixedWidth = Screen.width;

    /// <summary>
    /// Serve destroys this object and counts the serve in m_ServeInx; both are static, so they
    /// outlive this Map instance.
    /// </summary>
    public static Transform CurrentFood;
    private static int m_ServeInx;

    private void Start () {
        Debug.Log("UIManager.instance.playCount: " + UIManager.instance.playCount);
        // Shows the rate prompt on play counts 3, 6, 9 and so on, never on 0.
        if (UIManager.instance.playCount> 0 && UIManager.instance.playCount % 3 == 0)
        {
            BasePopUp.Show<RateUsPopUp>("Prefabs/RateUsPopUp");
        }
        ModuleManager.Instance.EnterModule("food0.0_unicornsundeaicecream_select");
        AudioManager.Instance.StopAll();
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Wow! We can find so many yummy ice cream booths.mp3", true), 1, 0);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Which one is your favorite.mp3", true), 1, 4.13f);
        // Four empty slots are the default when nothing is saved.
        mPaths = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        if (PlayerPrefs.HasKey(key )) {
            var str = PlayerPrefs.GetString( key );
            Debug.Log("Path: " + str);
            // A saved string that does not split into exactly four parts is thrown away, so a
            // damaged entry clears all slots instead of putting photos on the wrong heads.
            mPaths = str.Split( ',' );
            if(mPaths.Length != 4) {
                mPaths = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            }
        }
        for (int i = 0; i < mPaths.Length; i++) {
            var path = mPaths[i];
            // LoadTexture returns null when the file is gone, and that null is still assigned to
            // the head.
            if (!string.IsNullOrEmpty(path)) {
                var texture = LoadTexture( path);
                chileren[i].transform.Find("Head").GetComponent< RawImage >().material.SetTexture( "_FaceTex", texture );
                chileren[i].transform.Find("Head").GetComponent<RawImage>().texture =  texture;
            }
        }
        closeBtn.onClick.AddListener(ClosePortraitWindow);
        turnBtn.onClick.AddListener(OnChangeCameraButton);
        resetBtn.onClick.AddListener(OnClickReset);
        takeBtn.onClick.AddListener(OnTakePhoto);
        okBtn.onClick.AddListener(OnClickOk);

        // The scroll to the left runs 0.5 s after load and uses 5 as the scroll helper's last
        // argument.
        var delayTime = 0.5f;
        UnityAction action = () =>
        {
            ScrollRectHelper.instance.ScrollToLeft(scrollRect.GetComponent<RectTransform>(),
                content.GetComponent<RectTransform>(), 5f);
        };

        ScheduleManager.Schedule(action, delayTime, interval: 1);
        float screenLockTime = 5f;
        UIManager.instance.LockScreen(screenLockTime);
        InvokeRepeating("ShowTree", 0, 1);
        ShowCloud();

        // Routes every shop button click to OnBtnClick; the buttons must already be children of
        // itemsParent when Start runs.
        initLock(itemsParent.gameObject, ItemType.eShop);
    }

    /// <summary>
    /// Clears each shop button's callback and the gesture callbacks so they no longer call into this
    /// Map; every child has a ButtonClickHandle because lockItem added any that were missing.
    /// </summary>
    private void OnDestroy()
    {
        foreach (Transform itemTransform in itemsParent.transform)
        {
            //去掉点击
            var ct = itemTransform.GetComponent<ButtonClickHandle>();
            ct.onClick = null;
        }
        GlobalTouch.OnRotate = GlobalTouch.OnZoom = null;
        GlobalTouch.OnMove = null;
        GlobalTouch.OnSingleTouchUp = null;
    }

    /// <summary>
    /// Hooks each direct child of itemParent, passing its zero-based order from shopSort.
    /// </summary>
    private void initLock(GameObject itemParent, ItemType type)
    {
        foreach (Transform itemTransform in itemParent.transform)
        {
            var itemGo = itemTransform.gameObject;

            lockItem(itemGo, type,shopSort[itemGo.name]-1);
        }
    }

    /// <summary>
    /// Reuses or adds a ButtonClickHandle and points its popup canvas at Canvas/ShopCanvas, which
    /// must exist or Find returns null and the next line throws.
    /// </summary>
    private void lockItem(GameObject go, ItemType type, int idx)
    {
        var ct = go.transform.GetComponent<ButtonClickHandle>();
        if (ct == null)
        {
            ct = go.AddComponent<ButtonClickHandle>();
        }
        var view = GameObject.Find("Canvas/ShopCanvas").transform;
        ct.popCanvas = view.transform;
        ct.onClick = OnBtnClick;
    }

    private void ShowCloud()
    {
    }

    private void ShowTree()
    {
    }
    void GoToShop(string shopName)
    {
        SceneManager.LoadScene(shopName);
    }

    /// <summary>
    /// Bounces the button in place (height 1, two jumps, 0.5 s) and separately schedules the scene
    /// load after waitTime; the load does not wait for the tween.
    /// </summary>
    void BtnAction(GameObject btnObj, String toSceneName, float waitTime)
    {
        btnObj.gameObject.transform.DOJump(btnObj.gameObject.transform.position, 1.0f, 2, 0.5f).OnComplete(() =>
        {
        });
        ScheduleManager.Schedule(() =>
        {
            GoToShop(toSceneName);
        }, waitTime);
    }
    /// <summary>
    /// Locks the screen before acting so a second tap cannot start another load; the cases must
    /// match the shopSort names.
    /// </summary>
    void OnBtnClick(GameObject btnObj)
    {
        UIManager.instance.LockScreen();
        switch (btnObj.name)
        {
            case "BtnClassic":
                BtnClassicAction(btnObj);
                break;
            case "BtnMacaron":
                BtnMacaronAction(btnObj);
                break;
            case "BtnRose":
                BtnRoseAction(btnObj);
                break;
            case "BtnUnicorn":
                BtnUnicornAction(btnObj);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each shop action plays the door bell and its own voice-over together, then waits a delay for
    /// that shop (1.73, 2.4, 1.41 or 2.2 s) before loading its scene.
    /// </summary>
    public void BtnClassicAction(GameObject btnObj)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shop door bell.mp3", true), 1, 0);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Classic ice cream.mp3", true), 1, 0);
        BtnAction(btnObj, "ClassicIceCream", 1.73f);
    }

    public void BtnMacaronAction(GameObject btnObj)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shop door bell.mp3", true), 1, 0);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Macaron ice cream sandwich.mp3", true), 1, 0);
        BtnAction(btnObj, "MacaronIceCreamSandwich", 2.4f);
    }

    public void BtnRoseAction(GameObject btnObj)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shop door bell.mp3", true), 1, 0);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Rose ice cream.mp3", true), 1, 0);
        BtnAction(btnObj, "RoseIceCream", 1.41f);
    }

    public void BtnUnicornAction(GameObject btnObj)
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Shop door bell.mp3", true), 1, 0);
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath("Unicorn sundae ice cream 2.mp3", true), 1, 0);
        BtnAction(btnObj, "UnicornSundaeIceCream", 2.2f);
    }

    /// <summary>
    /// Returns null when the file is missing; otherwise LoadImage resizes the 2x2 texture to the
    /// decoded image's size.
    /// </summary>
    Texture2D LoadTexture(string path) {
        Debug.Log(path);
        if (System.IO.File.Exists(path))
        {
            var fileData = System.IO.File.ReadAllBytes(path);
            var texture = new Texture2D(2, 2);
            texture.LoadImage(fileData);
            texture.Apply();
            return texture;
        }

        return null;
    }

    /// <summary>
    /// Writes the texture as a JPG with a new GUID name under persistentDataPath, stores the path
    /// in slot inx and rewrites the whole comma-joined list; if encoding or writing fails, the
    /// error is logged and slot inx keeps its old path.
    /// </summary>
    void SaveTexture(Texture2D tex,int inx ) {
        try
        {
            var bytes = tex.EncodeToJPG();
            var fileName = Guid.NewGuid() + ".jpg";
            var path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
            System.IO.File.WriteAllBytes(path, bytes);
            if (System.IO.File.Exists(mPaths[inx])) System.IO.File.Delete(mPaths[inx]);
            mPaths[inx] = path;
            string str = string.Join( ",", mPaths );
            Debug.Log("path set:" + str);
            PlayerPrefs.SetString( key, str );
        }catch(Exception e) {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Shows the window, starts the camera, clears earlier images through Reset, then binds
    /// gestures to PhotoPreview: rotate turns it around the view axis, zoom scales its size by (1 +
    /// f) and move shifts it; Reset disables GlobalTouch, so gestures act only after OnTakePhoto
    /// enables it.
    /// </summary>
    public void OpenPortraitWindow() {
        portraitWindow.gameObject.SetActive(true);
        m_WebCameTexHelper.gameObject.SetActive(true);
        m_WebCameTexHelper.Init();
        PhotoPreview.gameObject.SetActive(true);

        Reset();
        GlobalTouch.OnRotate = (f) => {
            if(PhotoPreview) {
                PhotoPreview.transform.Rotate(Vector3.back, -f, Space.World);
            }
        };
        GlobalTouch.OnZoom = (f) => {
            if(PhotoPreview) {
                var rectSize = PhotoPreview.rectTransform.rect;
                Vector2 size = new Vector2(rectSize.width, rectSize.height);
                // A zoom step is rejected, not clamped, if the new size would exceed the screen or
                // go below a sixth of fixedWidth; e.g. 400 wide with f = 0.1 becomes 440.
                var newSize = size * (1 + f);
                if(newSize.x > Screen.width || newSize.y > Screen.height || newSize.x < fixedWidth / 6 || newSize.y < fixedWidth / 6) {
                    return;
                }
                PhotoPreview.rectTransform.sizeDelta = newSize;
            }
        };
        GlobalTouch.OnMove = (f) => {
            if(PhotoPreview) {
                PhotoPreview.rectTransform.anchoredPosition3D += new Vector3( f.x, f.y );
            }
        };
        GlobalTouch.OnSingleTouchUp = () => {
            if(PhotoPreview) { 
                
            }
        };
    }
    /// <summary>
    /// Reset runs before the camera is disposed, so the next opening starts with both images
    /// cleared.
    /// </summary>
    public void ClosePortraitWindow() {
        Reset();
        m_WebCameTexHelper.Dispose();
        CameraPreview.gameObject.SetActive(false);
        portraitWindow.gameObject.SetActive(false);
    }
    /// <summary>
    /// 切换摄像头
    /// </summary>
    public void OnChangeCameraButton() {
        // Restarts the camera with the same requested size but the opposite facing.
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
        m_WebCameTexHelper.Init( null, m_WebCameTexHelper.requestWidth, m_WebCameTexHelper.requestHeight, !m_WebCameTexHelper.requestIsFrontFacing );
    }
    /// <summary>
    /// 拍照
    /// </summary>
    public void OnTakePhoto() {
        // Grabs the screen area under portraitImage into PhotoPreview; Capture reads at end of
        // frame, so the preview is shown and gestures enabled before its pixels exist.
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Camera.mp3", true), 1, 0);
        var rect = portraitImage.rectTransform.RectTransformToScreenSpace( Camera.main );
        Debug.Log( rect );
        StartCoroutine( Capture( rect, PhotoPreview ) );
        PhotoPreview.gameObject.SetActive(true);

        GlobalTouch.Instance.SetEnable(true);
    }
    /// <summary>
    /// Connects the live camera texture to CameraPreview and sets its aspect: an even FlipCode uses
    /// height over width, e.g. 1280x720 gives 0.56, an odd one uses 1.78; gestures stay off while
    /// the live view shows.
    /// </summary>
    public void OnInit() {
        var texture = m_WebCameTexHelper.GetWebCamTexture();
        CameraPreview.material.mainTexture = texture;
        CameraPreview.material.SetFloat( "_FlipStyle", m_WebCameTexHelper.FlipCode );
        CameraPreview.texture = texture;
        CameraPreview.DOColor( Color.white, 0.5f );
        var rect = GetComponent<RectTransform>().rect;
        Debug.Log(texture.width + " * " + texture.height + "     rect: "+ rect);
        float ratio = texture.width * 1f / texture.height;
        if(m_WebCameTexHelper.FlipCode % 2 == 0) {
            CameraPreview.GetComponent<AspectRatioFitter>().aspectRatio = 1 / ratio;
        } else {
            CameraPreview.GetComponent<AspectRatioFitter>().aspectRatio = ratio;
        }
        CameraPreview.SetNativeSize();
        Debug.Log(texture.width + " * " + texture.height + "     rect: " + CameraPreview.rectTransform.rect);
        GlobalTouch.Instance.SetEnable(false);
    }
    /// <summary>
    /// Pushes FlipCode to the shader on every new camera frame, so a changed code shows up without
    /// a restart.
    /// </summary>
    void Update () {
        if(CameraPreview && m_WebCameTexHelper && m_WebCameTexHelper.GetWebCamTexture() && m_WebCameTexHelper.GetWebCamTexture().didUpdateThisFrame) {
            CameraPreview.material.SetFloat( "_FlipStyle", m_WebCameTexHelper.FlipCode );
        }
    }

    /// <summary>
    /// Slot that OnClickOk writes to; it starts at 3 and changes only when permission is granted in
    /// OnClickAddPhoto.
    /// </summary>
    int m_Current = 3;
    /// <summary>
    /// Registers a permission callback on PluginManager, then asks for permission; when permission
    /// is granted the callback records inx as the current slot and opens the window, when refused
    /// it shows an alert.
    /// </summary>
    public void OnClickAddPhoto(int inx) {

        Action<bool> act = (isOk) => {
            // 得到权限处理的回调
            if (isOk)
            {
                // 获取权限成功
                AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
                if (m_Current != inx)
                {
                    OpenPortraitWindow();
                    m_Current = inx;
                }
                else
                {
                    OpenPortraitWindow();
                }
            }
            else
            {
                //弹出获取权限失败的框框
                PluginManager.Instance.internalSDk.popAlertDialog("This app has no access to camera, please check in settings");
            }

            // The callback removes itself, so a later permission result cannot reopen the window.
            PluginManager.Instance.OnPermissionAction = null;
        };
        // 申请权限
        PluginManager.Instance.OnPermissionAction = act;
        PluginManager.Instance.permissiom.requestRuntimePermissions(101, 4L);
    }

    /// <summary>
    /// Waits for Unity's webcam authorization request, then reports whether access was granted.
    /// </summary>
    IEnumerator RequestPermission(Action<bool> onResult) {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if(Application.HasUserAuthorization(UserAuthorization.WebCam)) {
            onResult( true );
        }else {
            onResult( false );
        }
    }

    /// <summary>
    /// Makes both photo images clear and empty, puts portraitImage back to a fixed pose, shows the
    /// camera preview and turns gestures off.
    /// </summary>
    void Reset() {
        CameraPreview.gameObject.SetActive(true);
        portraitImage.color = Color.clear;
        portraitImage.texture = null;
        portraitImage.transform.localScale = Vector3.one;
        portraitImage.transform.rotation = Quaternion.Euler( Vector3.zero );
        portraitImage.transform.localPosition = new Vector3( 0,57,0 );
        PhotoPreview.color = Color.clear;
        if (isSetContent) Destroy(PhotoPreview.texture);
        PhotoPreview.texture = null;
        isSetContent = false;
        GlobalTouch.Instance.SetEnable(false);
    }


    public void OnClickReset() {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
        Reset();
    }


    /// <summary>
    /// The praise voice-over plays right away in both branches, before the capture finishes.
    /// </summary>
    public void OnClickOk() {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
        // After a capture, a second grab of the framed area goes into portraitImage; when it
        // completes, the photo goes on head m_Current, is saved, and the window closes.
        if (isSetContent)
        {
            var rect = portraitImage.rectTransform.RectTransformToScreenSpace(Camera.main);
            Debug.Log(rect);
            StartCoroutine(Capture(rect, portraitImage, () => {
                // Capture always assigns a texture before onFinish, so this holds after every
                // grab.
                if (portraitImage.texture)
                {
                    var texture = portraitImage.texture as Texture2D;
                    chileren[m_Current].transform.Find("Head").GetComponent<RawImage>().material.SetTexture("_FaceTex", texture);
                    chileren[m_Current].transform.Find("Head").GetComponent<RawImage>().texture = texture;

                    SaveTexture(texture, m_Current);
                }
                ClosePortraitWindow();
            }));
        }
        else
        {
            ClosePortraitWindow();
        }

        string[] audioStrs =
        {
           "Good job.mp3","Great.mp3","Nice.mp3","Fabulous.mp3","Good.mp3"
        };

        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetVoiceOverPath(audioStrs, true), 1, 0);
    }

    /// <summary>
    /// Ends at once when no food is set; otherwise destroys the food and counts the serve.
    /// </summary>
    public IEnumerator Serve()
    {
        if (CurrentFood == null)
        {
            yield break;
        }
        Destroy(CurrentFood.gameObject);

        m_ServeInx++;
    }

    /// <summary>
    /// Puts this object's rect at x 800 with the button's y, shows the button and slides to x -99
    /// over 0.5 s with pixel snapping.
    /// </summary>
    void ShowNextButton()
    {
        Vector2 pos = NextButton.GetComponent<RectTransform>().anchoredPosition;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(800, pos.y);
        NextButton.gameObject.SetActive(true);
        GetComponent<RectTransform>().DOAnchorPosX(-99, 0.5f, true);
    }

    void HideUI() {
        for(int i = 0; i < uiLayer.Length; i++) {
            uiLayer[i].gameObject.SetActive( false );
        }
    }
    void ShowUI() {
        for(int i = 0; i < uiLayer.Length; i++) {
            uiLayer[i].gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Hides the overlay and waits two end-of-frames so the hidden state is drawn, reads rect into
    /// a new RGB24 texture (size truncated to whole pixels), gives it to target, fades target to
    /// white so it becomes visible, restores the UI, then runs onFinish.
    /// </summary>
    IEnumerator Capture( Rect rect, RawImage target, Action onFinish = null ) {
        HideUI();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        var tex = new Texture2D((int)rect.width, (int) rect.height, TextureFormat.RGB24, false );
        tex.ReadPixels(rect, 0, 0, false);
        tex.Apply();
        SetPortraitPreview( tex,target );
        target.DOColor( Color.white, 0.2f ).SetEase( Ease.Flash );
        ShowUI();
        onFinish?.Invoke();
    }
    /// <summary>
    /// Set true by any capture; OnClickOk uses it to choose between saving a photo and just
    /// closing.
    /// </summary>
    private bool isSetContent = false;
    /// <summary>
    /// Always clears portraitImage's color, whichever image gets tex; the fade in Capture brings
    /// target back.
    /// </summary>
    void SetPortraitPreview(Texture2D tex,RawImage image ) {
        isSetContent = true;
        portraitImage.color = Color.clear;
        if (image.texture) Destroy(image.texture);
        image.texture = tex;
    }

    /// <summary>
    /// Plays the click sound and opens the Home scene.
    /// </summary>
    public void OnClickHomeBtn()
    {
        AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("Click button.mp3", true), 1, 0);
        UIManager.instance.OpenScene("Home", 1, true);
    }
}
