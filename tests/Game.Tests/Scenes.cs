using UnityEngine;

// The host's part in the tests: the objects that the game's scenes would hold, with the names, components and
// inspector fields that the code looks up.
public static class Scenes
{
    public static GameObject Canvas()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        new GameObject("ShopCanvas", typeof(RectTransform)).transform.SetParent(canvas.transform);
        return canvas;
    }

    // Home: the Home script with its play button (holding the button's particles), under Canvas/ShopCanvas's canvas.
    public static Home Home()
    {
        var canvas = Canvas();
        var btnPlay = new GameObject("btnPlay", typeof(RectTransform));
        btnPlay.transform.SetParent(canvas.transform);
        new GameObject("Particle", typeof(RectTransform), typeof(Particle2DUGUI)).transform.SetParent(btnPlay.transform);
        var home = new GameObject("Home").AddComponent<Home>();
        home.btnPlay = btnPlay;
        return home;
    }
}
