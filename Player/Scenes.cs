// The scenes, built in code as the scene files would hold them: the game's components with every
// serialized field set, the child objects that the code looks up, the assets from Resources.
using System.Collections.Generic;
using System.Reflection;
using ProgressBar;
using SunCubeStudio.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each public method fills one scene and is registered under its own name by Player.Start. That
/// method sets server, with any trailing slash trimmed, before it loads MainScene, so the URLs
/// built here read a value that is already set.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The game's server (the server stand-in).
    /// </summary>
    public static string server;

    /// <summary>
    /// Builds the menu: a camera, the SoundManager, the loader and a Canvas whose MenuController is
    /// handed every screen, element, clip and address it uses.
    /// </summary>
    public static void MainScene()
    {
        // One Preferences asset is loaded here and shared by the camera and the loader.
        Preferences preferences = Resources.Load<Preferences>("Preferences");
        MainCamera(preferences);

        // SoundManager.Awake keeps only its first instance across scenes, so a copy made on a
        // later load of MainScene removes itself.
        SoundManager sound = Make("SoundManager", null).AddComponent<SoundManager>();
        sound.efxSource = sound.gameObject.AddComponent<AudioSource>();
        sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
        // Clips("Music") gives a one-element array, so index 0 is its only clip.
        sound.musicSource.clip = Clips("Music")[0];
        sound.musicSource.loop = true;

        Make("NecessaryShitLoader", null).AddComponent<NecessaryShitLoader>().preferences = preferences;

        // MenuController sits on the Canvas object itself, and every screen below is a child of
        // that object.
        Transform canvas = Make("Canvas", null).transform;
        MenuController menu = canvas.gameObject.AddComponent<MenuController>();

        // Every screen starts at alpha 0, hidden and taking no input. Only WaifuText, HusbandoText
        // and SuggestCharacterContent start at alpha 1, and each of these sits under a screen that
        // starts hidden.
        menu.MainScreen = Panel("MainScreen", canvas, 0);
        menu.LeftMascot = Make("LeftMascot", menu.MainScreen.transform, -270, -250);
        menu.RightMascot = Make("RightMascot", menu.MainScreen.transform, 270, -250);
        menu.PlayBtn = Panel("PlayBtn", menu.MainScreen.transform, 0, 0, -700);

        menu.ModeScreen = Panel("ModeScreen", canvas, 0);
        // Both mascots sit at y 250, mirrored at x -270 and 270, above their text panels at y
        // -300.
        menu.WaifuMascot = Mascot("WaifuMascot", menu.ModeScreen.transform, -270, new Color(1, 0.6f, 0.75f), new Color(1, 0.8f, 0.9f));
        menu.WaifuText = Panel("WaifuText", menu.ModeScreen.transform, 1, -270, -300);
        menu.HusbandoMascot = Mascot("HusbandoMascot", menu.ModeScreen.transform, 270, new Color(0.5f, 0.7f, 1), new Color(0.7f, 0.85f, 1));
        menu.HusbandoText = Panel("HusbandoText", menu.ModeScreen.transform, 1, 270, -300);
        menu.Line = Make("Line", menu.ModeScreen.transform, 0, -300);
        menu.CenterOfLine = Panel("CenterOfLine", menu.ModeScreen.transform, 0, 0, -300);

        menu.SettingsScreen = Panel("SettingsScreen", canvas, 0);
        Transform settings = menu.SettingsScreen.transform;
        // The settings rows sit at y 500, 0 and -500, with Line1 and Line2 halfway between them at
        // 250 and -250.
        menu.TopSettings = Make("TopSettings", settings, 0, 500);
        menu.CenterCettings = Make("CenterCettings", settings, 0, 0);
        menu.BottomSettings = Make("BottomSettings", settings, 0, -500);
        menu.Line1 = Make("Line1", settings, 0, 250);
        menu.Line2 = Make("Line2", settings, 0, -250);
        menu.LockedCharacter = Make("LockedCharacter", settings, 0, -800);

        menu.ReviewScreen = Panel("ReviewScreen", canvas, 0);
        menu.ReviewScreen.AddComponent<Image>();
        menu.SuggestCharacterScreeen = Panel("SuggestCharacterScreeen", canvas, 0);
        menu.SuggestCharacterScreeen.AddComponent<Image>();
        // Inside the suggestion screen the form starts visible and the thank-you panel hidden.
        menu.SuggestCharacterContent = Panel("SuggestCharacterContent", menu.SuggestCharacterScreeen.transform, 1);
        menu.SuggestCharacterThankYou = Panel("SuggestCharacterThankYou", menu.SuggestCharacterScreeen.transform, 0);
        Transform form = menu.SuggestCharacterContent.transform;
        // The player's "type NAME TEXT" command finds these fields by GameObject name, so
        // CharacterName and CharacterSource must keep these names.
        menu.CharacterName = Make("CharacterName", form, 0, 200).AddComponent<InputField>();
        menu.CharacterSource = Make("CharacterSource", form, 0, 0).AddComponent<InputField>();
        // Switch.isOn starts true, and each OnClick flips it.
        menu.WaifuOrHusbando = Make("WaifuOrHusbando", form, 0, -200).AddComponent<Switch>();
        menu._BackTab = Panel("_BackTab", canvas, 0, 0, -820);

        // Each clip carries only a name; SoundManager.RandomizeSfx plays one picked at random.
        menu.buttonSFX = Clips("Button1", "Button2");
        menu.playMarket = "https://play.google.com/store/apps/details?id=com.example.game";
        menu.contactTheDev = "mailto:developer@example.com";
        // Because Start trims the trailing slash, a server given as "host/" still gives exactly
        // one slash before "suggest".
        menu.sendSuggestedCharacter = server + "/suggest";
    }

    /// <summary>
    /// Builds the game screen: the camera, the InputMaster that the swipe command drives through
    /// mouse button 0, and a Canvas carrying WaifuOrLaifu with all of its fields set.
    /// </summary>
    public static void PlayScene()
    {
        MainCamera(Resources.Load<Preferences>("Preferences"));
        Make("InputMaster", null).AddComponent<InputMaster>();

        Transform canvas = Make("Canvas", null).transform;
        WaifuOrLaifu game = canvas.gameObject.AddComponent<WaifuOrLaifu>();
        game.InGameAnimator = Make("InGameAnimator", canvas).AddComponent<Animator>();
        game.TutorialAnimator = Make("TutorialAnimator", canvas).AddComponent<Animator>();

        Transform main = Make("MainScreen", canvas).transform;
        // PersonImage has no parent, so it sits at the scene root outside the Canvas.
        game._imageRenderer = Make("PersonImage", null).AddComponent<SpriteRenderer>();
        game._personName_text = Label("_personName_text", main, "", 0, 700);
        game._waifu = Label("_waifu", main, "WAIFU", -300, 500);
        game._or = Label("_or", main, "OR", 0, 500);
        game._laifu = Label("_laifu", main, "LAIFU", 300, 500);
        game._line1 = Picture("_line1", main);
        game._tutorial_text = Label("_Tutorial", main, "", 0, -400);
        // UILocalization writes to the Text on its own GameObject, so it is added to the tutorial
        // label's object. Its key is a private serialized field, so it is set by reflection before
        // Start calls Refresh.
        game._Tutorial = game._tutorial_text.gameObject.AddComponent<UILocalization>();
        SetField(game._Tutorial, "key", "Tutorial.Waifu");
        game._heart = Picture("_heart", main);
        game._heartBroke = Picture("_heartBroke", main);
        game._arrow1 = Picture("_arrow1", main);
        game._arrow2 = Picture("_arrow2", main);
        // Show prints these labels with each newline replaced by " / ".
        game._NoMore = Label("_NoMore", main, "THERE ARE\nNO WAIFUS LEFT", 0, 200);
        game._ComeBackLater = Label("_ComeBackLater", main, "COME BACK LATER\nTO GET A NEW WAIFU", 0, -200);

        game._footer = Make("_footer", canvas, 0, -900).transform;
        game._footerBox = Picture("_footerBox", game._footer);
        game._infoIcon = Picture("_infoIcon", game._footer);
        game._footerText = Label("_footerText", game._footer, "IMAGE LICENCE", -200, 0);
        game._skipText = Label("_skipText", game._footer, "SKIP", 300, 0);
        game._skipIcon = Picture("_skipIcon", game._footer);
        game._BackTab = Make("_BackTab", canvas, 0, -820).transform;
        // BackText is assigned to no field; it only gives _BackTab its caption.
        Label("BackText", game._BackTab, "PRESS BACK AGAIN TO RETURN", 0, 0);
        game._ImageLicenceDetails = Picture("_ImageLicenceDetails", canvas);

        game._statisticsScreen = Picture("_statisticsScreen", canvas);
        Transform statistics = game._statisticsScreen.transform;
        game._personName_Statistics_text = Label("_personName_Statistics_text", statistics, "", 0, 700);
        game._line2 = Picture("_line2", statistics);
        // The out arguments fill the fill Image, the percent Text and the background Image of each
        // circle.
        game._theChosenOne = Radial("_theChosenOne", statistics, -270, out game._filler1, out game._percent1, out game._fillerBG1);
        game._theRejectedOne = Radial("_theRejectedOne", statistics, 270, out game._filler2, out game._percent2, out game._fillerBG2);
        game._theChosenOneText = Label("_theChosenOneText", statistics, "", -270, 250);
        game._theRejectedOneText = Label("_theRejectedOneText", statistics, "", 270, 250);
        game._choice1Label = Label("_choice1Label", statistics, "YOUR CHOICE", -270, 350);
        game._choice2Label = Label("_choice2Label", statistics, "NOT YOUR CHOICE", 270, 350);
        // IncrValue requires a Text, so the GetComponent calls below expect the Text that came
        // with it.
        game._theChosenOneVotes = Make("_votes1", statistics, -270, -250).AddComponent<IncrValue>();
        game._theRejectedOneVotes = Make("_votes2", statistics, 270, -250).AddComponent<IncrValue>();
        game._votes1 = game._theChosenOneVotes.GetComponent<Text>();
        game._votes2 = game._theRejectedOneVotes.GetComponent<Text>();
        game._votesLabel1 = Label("_votesLabel1", statistics, "VOTES", -270, -300);
        game._votesLabel2 = Label("_votesLabel2", statistics, "VOTES", 270, -300);

        game.statisticsServerUrl = server + "/statistics";
        game.sendAnswerUrl = server + "/answer";
        game.CCBY = "https://creativecommons.org/licenses/by/4.0/";
        // savedData is a private field set by reflection. This scene loads only WaifuData, whereas
        // YourChoice loads both data assets.
        SetField(game, "savedData", Resources.Load<SavedData>("WaifuData"));
        game.buttonSFX = Clips("Button1", "Button2");
        game.waifuSFX = Clips("Waifu1", "Waifu2");
        game.laifuSFX = Clips("Laifu1", "Laifu2");
    }

    /// <summary>
    /// Builds the results list: two Animators, both data assets, a 900 by 1400 scroll area whose
    /// Content starts 900 wide and 0 high, the two row prefabs and four background sprites.
    /// </summary>
    public static void YourChoice()
    {
        MainCamera(Resources.Load<Preferences>("Preferences"));

        Transform canvas = Make("Canvas", null).transform;
        PlayerChoicesController choices = canvas.gameObject.AddComponent<PlayerChoicesController>();
        choices.InterfaceAnimator = Make("InterfaceAnimator", canvas).AddComponent<Animator>();
        choices.TapToReturnAnimator = Make("TapToReturnAnimator", canvas).AddComponent<Animator>();
        choices.WaifuData = Resources.Load<SavedData>("WaifuData");
        choices.HusbandoData = Resources.Load<SavedData>("HusbandoData");
        choices.BodyScrollSection = (RectTransform)Make("BodyScrollSection", canvas).transform;
        choices.BodyScrollSection.sizeDelta = new Vector2(900, 1400);
        choices.ScrollRect = choices.BodyScrollSection.gameObject.AddComponent<ScrollRect>();
        choices.ContentParent = Make("Content", choices.BodyScrollSection).transform;
        ((RectTransform)choices.ContentParent).sizeDelta = new Vector2(900, 0);
        choices.spriteRenderer = Make("Background", null).AddComponent<SpriteRenderer>();
        choices.OnePersonPrefab_Light = Row("OnePersonPrefab_Light");
        choices.OnePersonPrefab_Dark = Row("OnePersonPrefab_Dark");
        choices.buttonSFX = Clips("Button1", "Button2");
        // The array holds the two Waifu sprites first, then the two Husbando sprites.
        choices.backgrounds = new[]
        {
            Resources.Load<Sprite>("Backgrounds/WaifuHearts"),
            Resources.Load<Sprite>("Backgrounds/WaifuHeartBrokes"),
            Resources.Load<Sprite>("Backgrounds/HusbandoHearts"),
            Resources.Load<Sprite>("Backgrounds/HusbandoHeartBrokes")
        };
    }

    /// <summary>
    /// The camera's background colour is the colorTheme of the Preferences it is given.
    /// </summary>
    private static void MainCamera(Preferences preferences)
    {
        Make("Main Camera", null).AddComponent<Camera>().backgroundColor = preferences.colorTheme;
    }

    /// <summary>
    /// SetParent with false keeps the local values, and a null parent leaves the object at the
    /// scene root. x and y are set afterwards as a local position, so Make("Line1", settings, 0,
    /// 250) sits 250 above the SettingsScreen's origin.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// A screen or element that fades: hidden ones take no input.
    /// </summary>
    private static GameObject Panel(string name, Transform parent, float alpha, float x = 0, float y = 0)
    {
        // alpha is also used as a switch: 1 makes the group interactable and blocking raycasts,
        // and 0 turns both off.
        GameObject go = Make(name, parent, x, y);
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        group.interactable = group.blocksRaycasts = alpha > 0;
        return go;
    }

    private static Text Label(string name, Transform parent, string text, float x, float y)
    {
        // Every label gets font size 36.
        Text label = Make(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        label.fontSize = 36;
        return label;
    }

    /// <summary>
    /// A picture sits at its parent's origin.
    /// </summary>
    private static Image Picture(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Image>();
    }

    /// <summary>
    /// A menu mascot that sends ripples of its two colours every second while auto click is on.
    /// </summary>
    private static GameObject Mascot(string name, Transform parent, float x, Color first, Color second)
    {
        // Rate 1 gives the ripple timing of one second named in the summary.
        GameObject mascot = Make(name, parent, x, 250);
        RippleTimer timer = mascot.AddComponent<RippleTimer>();
        timer.Rate = 1;
        timer.Colors = new List<Color> { first, second };
        // UIRipple is fetched, not added, so it must already be on the object once RippleTimer is
        // there.
        UIRipple ripple = mascot.GetComponent<UIRipple>();
        // These values override UIRipple's defaults of 1 and 4. isAutoClickEnabled is left false,
        // so CreateRipple does nothing until something sets it.
        ripple.Speed = 2;
        ripple.MaxSize = 3;
        return mascot;
    }

    /// <summary>
    /// A statistics circle: its fill Image over a background one, and the percent Text it writes.
    /// </summary>
    private static ProgressRadialBehaviour Radial(string name, Transform parent, float x, out Image fill, out Text percent, out Image background)
    {
        // The background is created first, at the parent's origin, so it is a sibling that comes
        // before the radial.
        background = Picture(name + "Background", parent);
        ProgressRadialBehaviour radial = Make(name, parent, x, 0).AddComponent<ProgressRadialBehaviour>();
        // The fill Image is fetched, not added, so it must come with ProgressRadialBehaviour.
        fill = radial.GetComponent<Image>();
        percent = Label(name + "Percent", radial.transform, "0", 0, 0);
        // The percent Text is the radial's own child and is wired into its private m_AttachedText
        // field.
        SetField(radial, "m_AttachedText", percent);
        return radial;
    }

    /// <summary>
    /// A list row prefab: its Texts are the name (300 wide), a percent sign and the percent.
    /// </summary>
    private static GameObject Row(string name)
    {
        // The row has no parent and is made a prefab before its labels are added. Its children
        // come in the order Name, PercentSign, Percent, with Percent at x 200, just left of the
        // sign at 250.
        GameObject row = new GameObject(name);
        Engine.MakePrefab(row);
        Label("Name", row.transform, "", -150, 0).rectTransform.sizeDelta = new Vector2(300, 30);
        Label("PercentSign", row.transform, "%", 250, 0);
        Label("Percent", row.transform, "", 200, 0);
        return row;
    }

    private static AudioClip[] Clips(params string[] names)
    {
        // The array has one clip per name in the same order, so Clips("Button1", "Button2") gives
        // two clips; no sound data is loaded.
        AudioClip[] clips = new AudioClip[names.Length];
        for (int i = 0; i < names.Length; i++)
            clips[i] = new AudioClip { name = names[i] };
        return clips;
    }

    /// <summary>
    /// Sets a private serialized field, as Unity's serializer does.
    /// </summary>
    private static void SetField(object target, string field, object value)
    {
        // Only non-public instance fields of the runtime type are searched. A wrong or public name
        // makes GetField return null, and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
