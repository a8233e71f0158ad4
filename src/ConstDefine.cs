/*
 * Compile-time constants: loading and lock-screen times, scene names, audio paths under
 * Resources-style folders, a particle prefab path, and in-app purchase product identifiers in two
 * sets marked by the _AM and _GP suffixes. A const string is copied into every caller when it is
 * compiled, so a changed value only takes effect in code that is rebuilt.
 */
using UnityEngine;

public class ConstDefine
{
    // 进度条加载时间
    public const float LOADING_TIME = 5.0f;

	public const float mixTime = 3.0f;

    // 场景名字
    public const string SCENE_HOME = "Home";
    /// <summary>
    /// Scene names are matched as exact strings wherever they are loaded by name, so renaming a
    /// scene asset means editing these values too.
    /// </summary>
    public const string SCENE_LOADING = "Loading";
    public const string SCENE_TAKING_PHOTO_OF_BUILDIN_EFFECTS = "BuildInEffectScene";
    public const string SCENE_TAKING_PHOTO_OF_DIY = "DIYEffectScene";
    public const string SCENE_PHOTO_DECORATION = "PhotoDecoration";
    public const string SCENE_NEW_FACE_FILTER = "NewFaceFilterScene";
    public const string SCENE_FACE_SELECT = "FaceSelectScene";

    public const string SCENE_SUPRISE_NOTICE = "SupriseNoticeScene";
    public const string SCENE_SUPRISE = "SupriseScene";
    public const string SCENE_SUPRISE_PREVIEW = "SuprisePreviewScene";
    public const string SCENE_SUPRISE_EDIT = "SupriseEditScene";

    // 语音
    public const string VOICE_OVER_PATH = "Music/Vo/";

    /// <summary>
    /// Built from VOICE_OVER_PATH plus a file name, for example "Music/Vo/Which one is your
    /// favorite". These have no extension, while the VOICE_CLICK_CUP group mostly ends in .mp3, so
    /// each new entry should match the form its caller expects.
    /// </summary>
    public const string VOICE_OPTION_LEAD_IN_LINE1 = VOICE_OVER_PATH + "Wow! We can find so many yummy ice cream booths";
    public const string VOICE_OPTION_LEAD_IN_LINE2 = VOICE_OVER_PATH + "Which one is your favorite";

    // camera
    public const string VOICE_AFTER_CAMERA1 = VOICE_OVER_PATH + "Good job";
    /// <summary>
    /// VOICE_AFTER_CAMERA2 and VOICE_CLICK_CUP1 resolve to the same string, "Music/Vo/Great".
    /// </summary>
    public const string VOICE_AFTER_CAMERA2 = VOICE_OVER_PATH + "Great";
    public const string VOICE_AFTER_CAMERA3 = VOICE_OVER_PATH + "Nice";
    public const string VOICE_AFTER_CAMERA4 = VOICE_OVER_PATH + "Fabulous";
    public const string VOICE_AFTER_CAMERA5 = VOICE_OVER_PATH + "Good";

	public const string VOICE_ENTER_MODULE_UNICORN = VOICE_OVER_PATH + "Unicorn sundae ice cream";
	public const string VOICE_ENTER_MODULE_ROSE = VOICE_OVER_PATH + "Rose ice cream";
	public const string VOICE_ENTER_MODULE_MACARON = VOICE_OVER_PATH + "Macaron ice cream sandwich";
	public const string VOICE_ENTER_MODULE_CLASSIC = VOICE_OVER_PATH + "Classic ice cream";

	/// <summary>
	/// Each NPC has a pair of lines, one played on arrival (IN) and one on leaving (LEAVE).
	/// </summary>
	public const string VOICE_SERVE_NPC_A_IN = VOICE_OVER_PATH + "Hi";
	public const string VOICE_SERVE_NPC_A_LEAVE = VOICE_OVER_PATH + "Thank you";
	public const string VOICE_SERVE_NPC_B_IN = VOICE_OVER_PATH + "Hello";
	public const string VOICE_SERVE_NPC_B_LEAVE = VOICE_OVER_PATH + "Creative";
	public const string VOICE_SERVE_NPC_C_IN = VOICE_OVER_PATH + "Hi 2";
	public const string VOICE_SERVE_NPC_C_LEAVE = VOICE_OVER_PATH + "Not bad";
    
	public const string VOICE_UNICORN_LEAD_IN_LINE1 = VOICE_OVER_PATH + "Unicorn sundae ice cream looks so lovely";
    public const string VOICE_UNICORN_LEAD_IN_LINE2 = VOICE_OVER_PATH + "Let's make some with icy slushy";

    /// <summary>
    /// The numbering is not in declaration order. VOICE_CLICK_CUP3 is declared last, and only CUP1
    /// has no extension.
    /// </summary>
    public const string VOICE_CLICK_CUP1 = VOICE_OVER_PATH + "Great";
    public const string VOICE_CLICK_CUP2 = VOICE_OVER_PATH + "Good job.mp3";
    public const string VOICE_CLICK_CUP4 = VOICE_OVER_PATH + "Nice.mp3";
    public const string VOICE_CLICK_CUP5 = VOICE_OVER_PATH + "Fabulous.mp3";
    public const string VOICE_CLICK_CUP6 = VOICE_OVER_PATH + "Great choice.mp3";
    public const string VOICE_CLICK_CUP7 = VOICE_OVER_PATH + "Kids Laughing 2.mp3";
    public const string VOICE_CLICK_CUP8 = VOICE_OVER_PATH + "Kids Laughing3.mp3";
    public const string VOICE_CLICK_CUP3 = VOICE_OVER_PATH + "Good.mp3";

    public const string VOICE_SLUSHY_IN = VOICE_OVER_PATH + "Add different flavors of slushy to your cup.mp3";

    // sound effect
    public const string SOUND_PATH = "Music/Sounds/";

    /// <summary>
    /// SOUND_CLICK_HEAD_PLUS and SOUND_CLICK_NORMAL are the same string, "Music/Sounds/Click
    /// button".
    /// </summary>
    public const string SOUND_CLICK_HEAD_PLUS = SOUND_PATH + "Click button";
	public const string SOUND_CLICK_CAMERA = SOUND_PATH + "Camera";
    public const string SOUND_CLICK_NORMAL = SOUND_PATH + "Click button";
    public const string SOUND_CLICK_SHOP = SOUND_PATH + "Shop door bell";
    public const string SOUND_PICKUP_COINS = SOUND_PATH + "Pick up coins";
    public const string SOUND_TOSS_COINS = SOUND_PATH + "Coin toss into piggy bank";

    public const string SOUND_CUP_IN = SOUND_PATH + "Slide the sight";
    public const string SOUND_CUP_CLICK = SOUND_PATH + "Open glass cover";

    /// <summary>
    /// Names the same file as SOUND_CUP_IN, but with the extension added.
    /// </summary>
    public const string SOUND_SLUSHY_IN = SOUND_PATH + "Slide the sight.mp3";
    public const string SOUND_PRESS_KEYBOARD = SOUND_PATH + "Press keyboard.mp3";
    public const string SOUND_SLUSHY_FLOW_CUP = SOUND_PATH + "Pouring juice.mp3";

    //bg music
    public const string BG_MUSIC_PATH = SOUND_PATH + "BG MUSIC/";

    /// <summary>
    /// BG_MUSIC_PATH sits inside SOUND_PATH, so this is "Music/Sounds/BG MUSIC/The happy pop".
    /// </summary>
    public const string BG_OUT_GAME = BG_MUSIC_PATH + "The happy pop";

    public const string BG_IN_GAME = BG_MUSIC_PATH + "Uplifting inspiration";

    //layer
    public const float LOCK_SCREEN_TIME_SHOW_HIDE = 0.3f;
    public const float LOCK_SCREEN_TIME_TAKE_PHOTO = 6f;

	public const float SCROLL_DELAY_TIME = 1.0f;
	public const float SCROLL_DELAY_TIME_IN_PLAY_SCENE = 0.0f;

    //item particle
    public const string PARTICLE_ITEM_CLICK = "Particles/ItemClickedParticle";

    //IAP
    public const string IAPID_NO_ADS_AM = "com.fenlemex.unicornsundea_icecream.noads";
    /// <summary>
    /// The store matches product identifiers as exact strings, so changing any character makes it a
    /// different product.
    /// </summary>
    public const string IAPID_ITEMS_AM = "com.fenlemex.unicornsundea_icecream.decorations";
    public const string IAPID_FOODS_AM = "com.fenlemex.unicornsundea_icecream.food";
    public const string IAPID_ALL_AM = "com.fenlemex.unicornsundea_icecream.unlockall";

    //IAP
    public const string IAPID_NO_ADS_GP = "com.fenlemex.unicorn_sundea_ice_cream.noads";
    /// <summary>
    /// The same four products as the _AM set above, under separate identifiers.
    /// </summary>
    public const string IAPID_ITEMS_GP = "com.fenlemex.unicorn_sundea_ice_cream.decorations";
    public const string IAPID_FOODS_GP = "com.fenlemex.unicorn_sundea_ice_cream.food";
    public const string IAPID_ALL_GP = "com.fenlemex.unicorn_sundea_ice_cream.unlockall";

}
