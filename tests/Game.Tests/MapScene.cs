using System;
using UnityEngine;
using UnityEngine.UI;

// The "Map" scene: main camera, a camera-space canvas (1 unit = 1 screen pixel) holding Canvas/ShopCanvas and the
// Map object with its scroll strip, the four shop buttons, four children with a Head, and the portrait window
// (camera helper bound to Map.OnInit, previews, gesture panel, buttons).
public static class MapScene
{
    public static readonly string[] Shops = { "ClassicIceCream", "MacaronIceCreamSandwich", "RoseIceCream", "UnicornSundaeIceCream" };

    public static void Register()
    {
        EngineHost.RegisterScene("Map", () => Build());
        foreach (var s in Shops) EngineHost.RegisterScene(s, () => { });
    }

    static T Ui<T>(string name, Transform parent, float w = 100, float h = 100) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    public static Map Build()
    {
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);
        var canvas = (RectTransform)Scenes.Canvas().transform;
        canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.localScale = Vector3.one * (10f / Screen.height);

        var map = Ui<Map>("Map", canvas, Screen.width, Screen.height);
        map.scrollRect = Ui<RectTransform>("ScrollView", map.transform, Screen.width, Screen.height);
        map.content = Ui<RectTransform>("Content", map.scrollRect, 3000, Screen.height);
        ((RectTransform)map.content).anchoredPosition = new Vector2(600, 0);
        map.itemsParent = Ui<RectTransform>("Shops", map.content).gameObject;
        var names = new[] { "BtnClassic", "BtnMacaron", "BtnRose", "BtnUnicorn" };
        for (int i = 0; i < 4; i++) Ui<Button>(names[i], map.itemsParent.transform).transform.localPosition = new Vector3(300 * i - 450, 0);
        map.chileren = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            map.chileren[i] = Ui<RectTransform>("Child" + i, map.content).gameObject;
            Ui<RawImage>("Head", map.chileren[i].transform);
        }
        map.NextButton = Ui<Button>("NextButton", map.transform);
        map.HomeButton = Ui<Button>("HomeButton", map.transform);

        var window = map.portraitWindow = Ui<RectTransform>("PortraitWindow", map.transform, Screen.width, Screen.height);
        map.m_WebCameTexHelper = Ui<WebCamTextureHelper>("WebCam", window);
        map.m_WebCameTexHelper.onInitialized.AddListener(map.OnInit);
        map.CameraPreview = Ui<RawImage>("CameraPreview", window, 400, 400);
        map.CameraPreview.gameObject.AddComponent<AspectRatioFitter>();
        map.PhotoPreview = Ui<RawImage>("PhotoPreview", window, 400, 400);
        map.portraitImage = Ui<RawImage>("PortraitImage", window, 300, 300);
        Ui<GlobalTouch>("TouchPanel", window, Screen.width, Screen.height);
        var buttons = Ui<RectTransform>("Buttons", window);
        map.uiLayer = new[] { buttons };
        map.closeBtn = Ui<Button>("BtnClose", buttons);
        map.turnBtn = Ui<Button>("BtnTurn", buttons);
        map.resetBtn = Ui<Button>("BtnReset", buttons);
        map.takeBtn = Ui<Button>("BtnTake", buttons);
        map.okBtn = Ui<Button>("BtnOk", buttons);
        window.gameObject.SetActive(false);
        return map;
    }

    public static Map Load()
    {
        EngineHost.LoadScene("Map");
        EngineHost.Frame();
        return UnityEngine.Object.FindObjectOfType<Map>();
    }

    public static RawImage Head(Map map, int i) => map.chileren[i].transform.Find("Head").GetComponent<RawImage>();
}
