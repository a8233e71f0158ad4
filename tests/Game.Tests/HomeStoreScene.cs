using System;
using UnityEngine;
using UnityEngine.UI;

// The host's part for Home's buttons, the stores, the locks and the popups: the prefabs that the code loads,
// with the children, components and inspector fields it looks up.
public static class HomeStoreScene
{
    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        foreach (var c in components) go.AddComponent(c);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static Button Btn(string name, Transform parent) => Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();

    // The store popups: the buttons StoreUI.Init finds, plus the ones of the store's own class.
    static GameObject Store(string path, params string[] own)
    {
        var root = Ui(path.Substring(8), null, typeof(Animator));
        foreach (var name in new[] { "BtnClose", "BtnRestore", "BtnBuyFull", "BtnBuyTools", "BtnBuyDeco" }) Btn(name, root.transform);
        foreach (var name in own) Btn(name, root.transform);
        EngineHost.RegisterPrefab(path, root);
        return root;
    }

    // Registers every prefab of the area.
    public static void Prefabs() => EngineHost.Build(() =>
    {
        Store("Prefabs/MainStore", "BtnNoADs");
        // The mini store offers the foods bundle; its decorations button shows only for a decoration.
        Store("Prefabs/MiniStore", "BtnMainShop", "BtnGetitFree").transform.Find("BtnBuyDeco").gameObject.SetActive(false);
        EngineHost.RegisterPrefab("Prefabs/Lock", Ui("Lock", null, typeof(Image)));
        EngineHost.RegisterPrefab("Prefabs/LockGame", new GameObject("LockGame", typeof(SpriteRenderer)));
        EngineHost.RegisterPrefab("Prefabs/ShopLock", Ui("ShopLock", null, typeof(Image), typeof(Button)));
        EngineHost.RegisterPrefab("BlockLayer", Ui("BlockLayer", null, typeof(Image), typeof(BlockLayer)));
        EngineHost.RegisterPrefab("Prefabs/RateUsPopUp", Ui("RateUsPopUp", null, typeof(RateUsPopUp)));

        var confirm = Ui("ReteUsSecondPopUp", null, typeof(ConfirmPopUpController)).GetComponent<ConfirmPopUpController>();
        confirm.mask = Ui("Mask", confirm.transform, typeof(Image)).GetComponent<Image>();
        confirm.container = (RectTransform)Ui("Container", confirm.transform).transform;
        confirm.txtInfo = Ui("Info", confirm.container, typeof(Text)).GetComponent<Text>();
        Btn("BtnYes", confirm.container); Btn("BtnNo", confirm.container);
        EngineHost.RegisterPrefab("Prefabs/ReteUsSecondPopUp", confirm.gameObject);

        var iap = Ui("IapPopUp", null, typeof(IapPopUp)).GetComponent<IapPopUp>();
        iap.btnFullVersion = Btn("BtnFullVersion", iap.transform);
        iap.btnAllLevel = Btn("BtnAllLevel", iap.transform);
        iap.btnAllContent = Btn("BtnAllContent", iap.transform);
        iap.btnNoAds = Btn("BtnNoAds", iap.transform);
        iap.btnRestore = Btn("BtnRestore", iap.transform);
        iap.btnVideo = Btn("BtnVideo", iap.transform);
        EngineHost.RegisterPrefab("IapPopUp", iap.gameObject);
    });
}
