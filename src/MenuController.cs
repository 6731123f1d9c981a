/*
 * Drives a Unity main menu as a small state machine. Public button handlers and the Escape key
 * check activeScreen, then start paired coroutines that hide the current panel and show the next.
 * Hide coroutines set activeScreen to Loading, animate, and end by setting Waiting. Show
 * coroutines place their objects off-screen at once, poll until Waiting, and then claim the state
 * themselves, so starting both in the same call runs them one after the other. Each tween is a
 * coroutine wrapped by Job.make and stored in waifuJobs, husbandoJobs or otherJobs, so a later
 * transition can kill it before moving the same objects. Mode choice and the YourChoice button end
 * by loading another scene, and setting changes are written to the Preferences singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Every panel passed to Fade, SetGameObjectInteraction or the open/close coroutines must carry a
/// CanvasGroup. The review and suggestion panels also need an Image whose material has a float
/// named "_Size", since these methods fetch components without checks.
/// </summary>
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Loading means a transition is running: Escape is ignored, and the Go… handlers, which
    /// require MainMenu or ModeSelection, do nothing. Waiting is the handoff value a hide coroutine
    /// leaves behind so that a pending show coroutine may start.
    /// </summary>
    enum Screen
    {
        Loading,
        Waiting,
        MainMenu,
        ModeSelection,
        Settings,
        Review,
        SuggestCharacter
    };

    [Header("Main Screen")]
    public GameObject MainScreen;
    public GameObject LeftMascot;
    public GameObject RightMascot;
    public GameObject PlayBtn;

    [Header("Mode Screen")]
    public GameObject ModeScreen;
    public GameObject WaifuMascot;
    public GameObject WaifuText;
    public GameObject HusbandoMascot;
    public GameObject HusbandoText;
    public GameObject Line;
    public GameObject CenterOfLine;


    [Header("Settings Screen")]
    public GameObject SettingsScreen;
    public GameObject TopSettings;
    public GameObject CenterCettings;
    public GameObject BottomSettings;
    public GameObject Line1;
    public GameObject Line2;
    public GameObject LockedCharacter;
    public Switch WaifuOrHusbando;
    public InputField CharacterName;
    public InputField CharacterSource;

    [Header("Review & Rate Screens")]
    public GameObject ReviewScreen;
    public GameObject SuggestCharacterScreeen;
    public GameObject SuggestCharacterContent;
    public GameObject SuggestCharacterThankYou;
    public GameObject _BackTab;

    [Header("Sounds")]
    public AudioClip[] buttonSFX;


    /// <summary>
    /// Rest positions captured once in Start. Hide coroutines move pieces back to these, and show
    /// coroutines use them as absolute targets, so the scene layout must already be in place when
    /// Start runs.
    /// </summary>
    private Vector3 _defaultMascotPostLeft;
    private Vector3 _defaultMascotPostRight;
    private Vector3 _defaultPosWaifuMascot;
    private Vector3 _defaultPosWaifuText;
    private Vector3 _defaultPosHusbandoMascot;
    private Vector3 _defaultPosHusbandoText;
    private Vector3 _defaultPosLine;
    private Vector3 _defaultPosTopSetting;
    private Vector3 _defaultPosCenterSetting;
    private Vector3 _defaultPosBottomSetting;
    private Vector3 _defaultLine1Pos;
    private Vector3 _defaultLine2Pos;
    private Vector3 _defaultLockedCharacter;

    /// <summary>
    /// Back-tab state: set by the first Escape on the main menu and cleared by Update after three
    /// seconds. While it is set, a second Escape quits.
    /// </summary>
    private bool isBackTabShown;
    private Job backTabJob;
    private float backTabTimer;

    /// <summary>
    /// OpenPlayMarket and ContactTheDev open these as given; sendSuggestedCharacter is the address
    /// SendSuggestCoroutine posts its form to.
    /// </summary>
    [Header("URL's")]
    public string playMarket = @"https:\";
    public string contactTheDev = @"https:\";

    public string sendSuggestedCharacter = @"https:\";

    [Header("Animation Settings")]
    public float transitionSmoothFactor = 2;
    public float fadeSpeed = 1;
    public Vector3 waifuMascotStartPos = new Vector3(500, -135, 0);
    public float lineScaleSpeed = 1;
    public float lineRotationSpeed = 1;

    /// <summary>
    /// Extra multiplier on Fade's per-step rate, and on FadeShader's speed at each call site. With
    /// fadeSpeed 1 and a 0.02 s fixed step, the rate is 0.02 × 1 × 6.55 = 0.131, so alpha going
    /// from 0 to 1 gets within 0.001 after about 50 fixed steps, close to the one-second waits that
    /// follow.
    /// </summary>
    private float timeModificator = 6.55f;


    /// <summary>
    /// Starts as Waiting so the ShowMainScreenCoroutine launched from Start proceeds without
    /// polling.
    /// </summary>
    private Screen activeScreen = Screen.Waiting;
    /// <summary>
    /// Handles for running tweens, grouped by the objects they move, so a transition can stop one
    /// side without touching the other.
    /// </summary>
    private List<Job> waifuJobs = new List<Job>();
    private List<Job> husbandoJobs = new List<Job>();
    private List<Job> otherJobs = new List<Job>();

    /// <summary>
    /// Offsets on x only: the main-screen mascots slide 60 units, and the mode and settings pieces
    /// slide 500 units in from off-screen.
    /// </summary>
    private Vector3 _distanceForMascotToTravel = new Vector3(60, 0, 0);
    private Vector3 _distanceForMode = new Vector3(500, 0, 0);
    private Vector3 _distanceForSetting = new Vector3(500, 0, 0);


    void Start()
    { 
        // Built as a Vector2 and stored in a Vector3, so the z of each rest position is recorded
        // as 0.
        _defaultMascotPostLeft = new Vector2(LeftMascot.transform.localPosition.x,
                                                LeftMascot.transform.localPosition.y);
        _defaultMascotPostRight = new Vector2(RightMascot.transform.localPosition.x,
                                                RightMascot.transform.localPosition.y);
        _defaultPosWaifuMascot = new Vector2(WaifuMascot.transform.localPosition.x,
                                                WaifuMascot.transform.localPosition.y);
        _defaultPosWaifuText = new Vector2(WaifuText.transform.localPosition.x,
                                                WaifuText.transform.localPosition.y);
        _defaultPosHusbandoMascot = new Vector2(HusbandoMascot.transform.localPosition.x,
                                                HusbandoMascot.transform.localPosition.y);
        _defaultPosHusbandoText = new Vector2(HusbandoText.transform.localPosition.x,
                                                HusbandoText.transform.localPosition.y);
        _defaultPosLine = new Vector2(Line.transform.localPosition.x,
                                                Line.transform.localPosition.y);
        _defaultPosTopSetting = new Vector2(TopSettings.transform.localPosition.x,
                                                TopSettings.transform.localPosition.y);
        _defaultPosCenterSetting = new Vector2(CenterCettings.transform.localPosition.x,
                                                CenterCettings.transform.localPosition.y);
        _defaultPosBottomSetting = new Vector2(BottomSettings.transform.localPosition.x,
                                                BottomSettings.transform.localPosition.y);
        _defaultLine1Pos = new Vector2(Line1.transform.localPosition.x,
                                                Line1.transform.localPosition.y);
        _defaultLine2Pos = new Vector2(Line2.transform.localPosition.x,
                                                Line2.transform.localPosition.y);
        _defaultLockedCharacter = new Vector2(LockedCharacter.transform.localPosition.x,
                                                LockedCharacter.transform.localPosition.y);

        // While activeScreen is still Waiting this coroutine never yields, so it runs to
        // completion inside StartCoroutine, and activeScreen is MainMenu before the review check
        // below.
        StartCoroutine(ShowMainScreenCoroutine());

        // At seven or more counted returns to the menu, the review panel opens over the main
        // screen and the counter is reset. OpenReview sets activeScreen to Loading and later to
        // Review.
        if (SingletonScriptableObject<Preferences>.Instance.backToMenu >= 7)
        {
            OpenReview(ReviewScreen);
            SingletonScriptableObject<Preferences>.Instance.backToMenu = 0;
        }
    }


    private void Update()
    {
        // Once the back tab has been visible for three seconds it fades out, and the next Escape
        // shows it again instead of quitting.
        if (isBackTabShown)
        {
            backTabTimer += Time.deltaTime;

            if (backTabTimer >= 3)
            {
                backTabTimer = 0;
                isBackTabShown = false;
                // backTabJob is always set when isBackTabShown is true, since the Escape branch
                // assigns both in the same step.
                backTabJob.kill();
                backTabJob = Job.make(Fade(_BackTab, 0, fadeSpeed));
            }
        }

        // Unless a transition is running, Escape plays a click and closes whichever panel is up.
        // On the main menu it takes two presses within three seconds to quit.
        if (activeScreen != Screen.Loading && Input.GetKeyUp(KeyCode.Escape))
        {
            SoundManager.instance.RandomizeSfx(buttonSFX);

            if (activeScreen == Screen.ModeSelection)
            {
                // Both coroutines start now. ShowMainScreenCoroutine makes the main panel
                // transparent at once and waits for the hide to set Waiting before animating.
                StartCoroutine(HideModeScreenCoroutine());
                StartCoroutine(ShowMainScreenCoroutine());
            }
            else if (activeScreen == Screen.Settings)
            {
                StartCoroutine(HideSettingsCoroutine());
                StartCoroutine(ShowMainScreenCoroutine());
            }
            else if (activeScreen == Screen.Review)
            {
                StartCoroutine(CloseReviewCoroutine(ReviewScreen));
            }
            else if (activeScreen == Screen.SuggestCharacter)
            {
                StartCoroutine(CloseSuggestCharacterCoroutine(SuggestCharacterScreeen));
            }
            else if (activeScreen == Screen.MainMenu)
            {
                if (!isBackTabShown)
                {
                    isBackTabShown = true;
                    if (backTabJob != null)
                    {
                        backTabJob.kill();
                    }
                    backTabJob = Job.make(Fade(_BackTab, 1, fadeSpeed));
                }
                else
                {
                    Application.Quit();
                }
               
            }
        }
    }


    public void toggleSound()
    {
        // Toggles the stored flag and applies it to both audio sources: effects at 1 and music at
        // 0.7 when on, both muted when off. The result is then saved.
        SingletonScriptableObject<Preferences>.Instance.SOUND = 
            !SingletonScriptableObject<Preferences>.Instance.SOUND;

        if (SingletonScriptableObject<Preferences>.Instance.SOUND)
        {
            SoundManager.instance.efxSource.volume = 1;
            SoundManager.instance.musicSource.volume = 0.7f;
        }
        else
        {
            SoundManager.instance.efxSource.volume = 0;
            SoundManager.instance.musicSource.volume = 0;
        }

        SingletonScriptableObject<Preferences>.Instance.Save();
    }

    public void OpenPlayMarket()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        Application.OpenURL(playMarket);
    }

    public void ContactTheDev()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        Application.OpenURL(contactTheDev);
    }

    public void GoToModeScreen()
    {
        // Ignored unless the main menu is fully shown, so repeated clicks during a transition
        // cannot start overlapping coroutines.
        if (activeScreen == Screen.MainMenu)
        {
            SoundManager.instance.RandomizeSfx(buttonSFX);
            StartCoroutine(HideMainScreenCoroutine());
            StartCoroutine(ShowModeScreenCoroutine());
        }
    }

    public void GoToSettingsScreen()
    {
        if (activeScreen == Screen.MainMenu)
        {
            SoundManager.instance.RandomizeSfx(buttonSFX);
            StartCoroutine(HideMainScreenCoroutine());
            StartCoroutine(ShowSettingsCoroutine());
        }
    }

    /// <summary>
    /// The mascots slide outward by 60 units, and the panel starts fading after half of fadeSpeed.
    /// Once the fade time has passed, the mascots are put back at rest and the panel stops taking
    /// input, ready for the next show.
    /// </summary>
    IEnumerator HideMainScreenCoroutine()
    {
        activeScreen = Screen.Loading;

        killOtherJobs();

        // killOtherJobs above stops any main-screen tweens still easing in. This matters because
        // these moves are relative to the current position.
        otherJobs.Add(Job.make(MoveObjectSmoothly(LeftMascot, -_distanceForMascotToTravel, false)));
        otherJobs.Add(Job.make(MoveObjectSmoothly(RightMascot, _distanceForMascotToTravel, false)));

        yield return new WaitForSeconds(fadeSpeed / 2);

        otherJobs.Add(Job.make(Fade(MainScreen, 0, fadeSpeed)));

        yield return new WaitForSeconds(fadeSpeed);

        // The reset happens while the panel is transparent, so ShowMainScreenCoroutine can later
        // offset from the rest position.
        LeftMascot.transform.localPosition = _defaultMascotPostLeft;
        RightMascot.transform.localPosition = _defaultMascotPostRight;
        SetGameObjectInteraction(MainScreen, false);

        activeScreen = Screen.Waiting;
    }

    IEnumerator ShowMainScreenCoroutine()
    {
        // Done before waiting, so the panel and mascots are already hidden and pushed 60 units
        // outward while the previous screen finishes hiding.
        MainScreen.GetComponent<CanvasGroup>().alpha = 0;
        PlayBtn.GetComponent<CanvasGroup>().alpha = 0;

        LeftMascot.transform.localPosition = _defaultMascotPostLeft - _distanceForMascotToTravel;
        RightMascot.transform.localPosition = _defaultMascotPostRight + _distanceForMascotToTravel;

        while (activeScreen != Screen.Waiting)
        {
            yield return new WaitForEndOfFrame();
        }

        // Each tween below moves relative to where its mascot stands now, so the ±60 offsets set
        // above bring both mascots back to rest.
        SetGameObjectInteraction(MainScreen, true);

        killOtherJobs();

        // Goes from Loading straight to MainMenu without a yield. The tweens keep running in the
        // background while the menu already accepts input.
        activeScreen = Screen.Loading;

        otherJobs.Add(Job.make(Fade(MainScreen, 1, fadeSpeed)));
        otherJobs.Add(Job.make(MoveObjectSmoothly(LeftMascot, _distanceForMascotToTravel, false)));
        otherJobs.Add(Job.make(MoveObjectSmoothly(RightMascot, -_distanceForMascotToTravel, false)));
        otherJobs.Add(Job.make(Fade(PlayBtn, 1, fadeSpeed / 3)));

        activeScreen = Screen.MainMenu;
    }

    IEnumerator ShowSettingsCoroutine()
    {
        // Pieces are pushed 500 units out, alternating sides. This lets the panel become opaque at
        // once while the pieces slide in from both edges.
        TopSettings.transform.localPosition = _defaultPosTopSetting + _distanceForSetting;
        CenterCettings.transform.localPosition = _defaultPosCenterSetting - _distanceForSetting;
        BottomSettings.transform.localPosition = _defaultPosBottomSetting + _distanceForSetting;
        Line1.transform.localPosition = _defaultLine1Pos - _distanceForSetting;
        Line2.transform.localPosition = _defaultLine2Pos + _distanceForSetting;
        LockedCharacter.transform.localPosition = _defaultLockedCharacter - _distanceForSetting;
        SettingsScreen.GetComponent<CanvasGroup>().alpha = 1;

        while (activeScreen != Screen.Waiting)
        {
            yield return new WaitForEndOfFrame();
        }

        activeScreen = Screen.Loading;

        // The lines come in first, then each row 0.2 s apart. Input is enabled only once the last
        // piece has started moving, and activeScreen becomes Settings 0.5 s after that.
        otherJobs.Add(Job.make(MoveObjectSmoothly(Line1, _defaultLine1Pos, true)));
        otherJobs.Add(Job.make(MoveObjectSmoothly(Line2, _defaultLine2Pos, true)));

        yield return new WaitForSeconds(0.2f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(TopSettings, _defaultPosTopSetting, true)));

        yield return new WaitForSeconds(0.2f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(CenterCettings, _defaultPosCenterSetting, true)));

        yield return new WaitForSeconds(0.2f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(BottomSettings, _defaultPosBottomSetting, true)));

        yield return new WaitForSeconds(0.2f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(LockedCharacter, _defaultLockedCharacter, true)));
        SetGameObjectInteraction(SettingsScreen, true);

        yield return new WaitForSeconds(0.5f);

        activeScreen = Screen.Settings;


    }

    /// <summary>
    /// Reverse of the show sequence at 0.1 s intervals, using the same off-screen offsets as
    /// absolute targets. Waiting is set a second after the lines start to leave.
    /// </summary>
    IEnumerator HideSettingsCoroutine()
    {
        activeScreen = Screen.Loading;

        killOtherJobs();

        SetGameObjectInteraction(SettingsScreen, false);

        otherJobs.Add(Job.make(MoveObjectSmoothly(LockedCharacter, _defaultLockedCharacter - _distanceForSetting, true)));

        yield return new WaitForSeconds(0.1f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(BottomSettings, _defaultPosBottomSetting + _distanceForSetting, true)));

        yield return new WaitForSeconds(0.1f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(CenterCettings, _defaultPosCenterSetting - _distanceForSetting, true)));

        yield return new WaitForSeconds(0.1f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(TopSettings, _defaultPosTopSetting + _distanceForSetting, true)));

        yield return new WaitForSeconds(0.1f);

        otherJobs.Add(Job.make(MoveObjectSmoothly(Line1, _defaultLine1Pos - _distanceForSetting, true)));
        otherJobs.Add(Job.make(MoveObjectSmoothly(Line2, _defaultLine2Pos + _distanceForSetting, true)));

        yield return new WaitForSeconds(1f);

        activeScreen = Screen.Waiting;
    }

    /// <summary>
    /// interactable and blocksRaycasts change together, so a hidden panel neither reacts to clicks
    /// nor blocks them from the panel beneath it.
    /// </summary>
    public void SetGameObjectInteraction(GameObject screenObject, bool isInteractable)
    {
        screenObject.GetComponent<CanvasGroup>().interactable = isInteractable;
        screenObject.GetComponent<CanvasGroup>().blocksRaycasts = isInteractable;
    }

    public void GoToDesiredMode(bool isWaifu)
    {
        // Acts only once the mode screen has finished appearing. The choice is written to
        // Preferences before the exit animation and scene load start.
        if (activeScreen == Screen.ModeSelection)
        {
            SoundManager.instance.RandomizeSfx(buttonSFX);
            if (isWaifu)
            {
                SingletonScriptableObject<Preferences>.Instance.isWaifu = true;
                StartCoroutine(GoToWaifuCoroutine());
            }
            else
            {
                SingletonScriptableObject<Preferences>.Instance.isWaifu = false;
                StartCoroutine(GoToHusbandoCoroutine());
            }
        }
    }

    IEnumerator HideModeScreenCoroutine()
    {
        activeScreen = Screen.Loading;
        SetGameObjectInteraction(ModeScreen, false);

        // killAllJobs is needed because mode-screen tweens may still be easing toward absolute
        // rest positions, which would fight the exit moves.
        killAllJobs();

        // isAutoClickEnabled is turned off here and only turned back on near the end of
        // ShowModeScreenCoroutine.
        WaifuMascot.GetComponent<UIRipple>().isAutoClickEnabled = false;
        HusbandoMascot.GetComponent<UIRipple>().isAutoClickEnabled = false;

        // The waifu mascot moves by -waifuMascotStartPos, back to the spot it entered from; the
        // husbando mascot moves 500 units right.
        waifuJobs.Add(Job.make(MoveObjectSmoothly(WaifuMascot, -waifuMascotStartPos, false)));
        husbandoJobs.Add(Job.make(MoveObjectSmoothly(HusbandoMascot, _distanceForMode, false)));

        yield return new WaitForSeconds(fadeSpeed);

        otherJobs.Add(Job.make(ScaleObjectSmoothly(Line, new Vector3(0, 1, 1), lineScaleSpeed)));
        waifuJobs.Add(Job.make(MoveObjectSmoothly(WaifuText, _distanceForMode, false)));
        husbandoJobs.Add(Job.make(MoveObjectSmoothly(HusbandoText, -_distanceForMode, false)));
        // Fade speed 2 gives a per-step rate of 0.262 at a 0.02 s fixed step, about twice as fast
        // as fadeSpeed 1.
        otherJobs.Add(Job.make(Fade(ModeScreen, 0, 2)));

        yield return new WaitForSeconds(fadeSpeed);

        // ShowModeScreenCoroutine offsets from the current positions, so these resets to rest must
        // happen before the next show; otherwise pieces would start further out each time.
        WaifuMascot.transform.localPosition = _defaultPosWaifuMascot;
        WaifuText.transform.localPosition = _defaultPosWaifuText;
        HusbandoMascot.transform.localPosition = _defaultPosHusbandoMascot;
        HusbandoText.transform.localPosition = _defaultPosHusbandoText;

        killAllJobs();

        activeScreen = Screen.Waiting;
    }

    public void GoToYourChoices()
    {
        if (activeScreen == Screen.MainMenu)
        {
            SoundManager.instance.RandomizeSfx(buttonSFX);
            StartCoroutine(HideMainScreenCoroutine());
            StartCoroutine(GoToYourChoiceCoroutine());
        }
    }

    /// <summary>
    /// Waits for HideMainScreenCoroutine to hand off, then loads the YourChoice scene with
    /// activation allowed and yields until it is done.
    /// </summary>
    IEnumerator GoToYourChoiceCoroutine()
    {
        while (activeScreen != Screen.Waiting)
        {
            yield return new WaitForEndOfFrame();
        }

        AsyncOperation async = SceneManager.LoadSceneAsync("YourChoice");
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
        }
    }

    IEnumerator GoToWaifuCoroutine()
    {
        activeScreen = Screen.Loading;

        // The scene loads in the background with activation held back, so loading overlaps the
        // roughly 2.2 s of exit animation (0.1 + 1 + 0.3 + 0.8 s). Unity keeps isDone false until
        // activation is allowed.
        AsyncOperation async = SceneManager.LoadSceneAsync("PlayScene");
        async.allowSceneActivation = false;

        // The other side leaves first, and the chosen label then blinks twice before its own side
        // exits.
        StartCoroutine(HideHusbandosCoroutine());

        yield return new WaitForSeconds(0.1f);

        waifuJobs.Add(Job.make( BlinkObjectNTimes (WaifuText, 2, 3 )));

        yield return new WaitForSeconds(1);

        StartCoroutine(HideWaifusCoroutine());

        yield return new WaitForSeconds(0.3f);

        // Started directly rather than through Job.make, so no kill call reaches this fade.
        StartCoroutine(Fade(ModeScreen, 0, 1.0f));

        yield return new WaitForSeconds(0.8f);

        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
        }
    }

    IEnumerator GoToHusbandoCoroutine()
    {
        activeScreen = Screen.Loading;

        AsyncOperation async = SceneManager.LoadSceneAsync("PlayScene");
        async.allowSceneActivation = false;

        StartCoroutine(HideWaifusCoroutine());

        yield return new WaitForSeconds(0.1f);

        waifuJobs.Add(Job.make(BlinkObjectNTimes (HusbandoText, 2, 3)));

        yield return new WaitForSeconds(1);

        StartCoroutine(HideHusbandosCoroutine());

        yield return new WaitForSeconds(0.3f);

        StartCoroutine(Fade(ModeScreen, 0, 1.0f));

        yield return new WaitForSeconds(0.8f);

        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The text leaves 600 units right (1.2 × 500) and the mascot retraces its entry offset. After
    /// 2 s these tweens are killed, whether or not they reached their targets.
    /// </summary>
    IEnumerator HideWaifusCoroutine()
    {
        killWaifuJobs();

        waifuJobs.Add(Job.make(MoveObjectSmoothly(WaifuText, _distanceForMode * 1.2f, false)));
        waifuJobs.Add(Job.make(MoveObjectSmoothly(WaifuMascot, -waifuMascotStartPos, false)));
      
        yield return new WaitForSeconds(2);

        killWaifuJobs();
    }

    IEnumerator HideHusbandosCoroutine()
    {
        // Mirror of HideWaifusCoroutine: the text leaves 600 units left and the mascot moves 500
        // units right, and the tweens are killed after 2 s.
        killHusbandoJobs();

        husbandoJobs.Add(Job.make(MoveObjectSmoothly(HusbandoText, -_distanceForMode * 1.2f, false)));
        husbandoJobs.Add(Job.make(MoveObjectSmoothly(HusbandoMascot, _distanceForMode, false)));

        yield return new WaitForSeconds(2);

        killHusbandoJobs();
    }

    IEnumerator ShowModeScreenCoroutine()
    {
        // Offsets are applied to the current positions, which Start or HideModeScreenCoroutine
        // leave at rest. The line is collapsed to zero width and grows back once the texts are on
        // their way.
        ModeScreen.GetComponent<CanvasGroup>().alpha = 0;
        CenterOfLine.GetComponent<CanvasGroup>().alpha = 0;
        WaifuMascot.transform.localPosition = WaifuMascot.transform.localPosition - waifuMascotStartPos;
        WaifuText.transform.localPosition = WaifuText.transform.localPosition + _distanceForMode;
        HusbandoMascot.transform.localPosition = HusbandoMascot.transform.localPosition + _distanceForMode;
        HusbandoText.transform.localPosition = HusbandoText.transform.localPosition - _distanceForMode;
        CenterOfLine.transform.localScale = new Vector3(1, 1, 1);
        Line.transform.localScale = new Vector3(0, 1, 1);

        while (activeScreen != Screen.Waiting)
        {
            yield return new WaitForEndOfFrame();
        }

        // Order after the handoff: the texts move in, the line follows after fadeSpeed, and the
        // mascots after a further 0.6 × fadeSpeed. Input opens one fadeSpeed later, and auto-click
        // is turned on for each mascot one fadeSpeed apart.
        activeScreen = Screen.Loading;

        ModeScreen.GetComponent<CanvasGroup>().alpha = 1;

        waifuJobs.Add(Job.make(MoveObjectSmoothly(WaifuText, _defaultPosWaifuText, true)));
        husbandoJobs.Add(Job.make(MoveObjectSmoothly(HusbandoText, _defaultPosHusbandoText, true)));

        yield return new WaitForSeconds(fadeSpeed);

        otherJobs.Add(Job.make(ScaleObjectSmoothly(Line, new Vector3(1, 1, 1), lineScaleSpeed)));

        yield return new WaitForSeconds(fadeSpeed * 0.6f);

        waifuJobs.Add(Job.make(MoveObjectSmoothly(WaifuMascot, _defaultPosWaifuMascot, true)));
        husbandoJobs.Add(Job.make(MoveObjectSmoothly(HusbandoMascot, _defaultPosHusbandoMascot, true)));

        yield return new WaitForSeconds(fadeSpeed);

        activeScreen = Screen.ModeSelection;

        SetGameObjectInteraction(ModeScreen, true);

        yield return new WaitForSeconds(fadeSpeed);

        WaifuMascot.GetComponent<UIRipple>().isAutoClickEnabled = true;
        

        yield return new WaitForSeconds(fadeSpeed);

        HusbandoMascot.GetComponent<UIRipple>().isAutoClickEnabled = true;

        yield return new WaitForSeconds(fadeSpeed);

    }

    public void OpenReview(GameObject reviewObject)
    {
        // Start also calls this for the automatic prompt, so the click sound plays then too.
        SoundManager.instance.RandomizeSfx(buttonSFX);
        StartCoroutine(OpenReviewCoroutine(reviewObject));
    }

    public void CloseReview(GameObject reviewObject)
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        StartCoroutine(CloseReviewCoroutine(reviewObject));
    }

    public void OpenSuggestCharacter(GameObject reviewObject)
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        StartCoroutine(OpenSuggestCharacterCoroutine(reviewObject));
    }

    public void CloseSuggestCharacter(GameObject reviewObject)
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        StartCoroutine(CloseSuggestCharacterCoroutine(reviewObject));
    }


    /// <summary>
    /// Only sets the isResetActivated flag on Preferences; unlike toggleSound, it does not call
    /// Save.
    /// </summary>
    public void ResetAnswers()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        SingletonScriptableObject<Preferences>.Instance.isResetActivated = true;
    }



    /// <summary>
    /// The shader's _Size grows toward 1.2 for fadeSpeed seconds and is then stopped wherever it
    /// stands. Only then does the panel take input and fade in, and that fade is also killed after
    /// fadeSpeed seconds.
    /// </summary>
    IEnumerator OpenReviewCoroutine(GameObject reviewObject)
    {
        activeScreen = Screen.Loading;

        Job job = Job.make(FadeShader(reviewObject, 1.2f, fadeSpeed * timeModificator));

        yield return new WaitForSeconds(fadeSpeed);

        job.kill();

        reviewObject.GetComponent<CanvasGroup>().interactable = true;
        reviewObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

        job = Job.make(Fade(reviewObject, 1, fadeSpeed));

        yield return new WaitForSeconds(fadeSpeed);

        job.kill();

        activeScreen = Screen.Review;
    }

    /// <summary>
    /// The shader and alpha fade out together, and closing sets activeScreen to MainMenu.
    /// </summary>
    IEnumerator CloseReviewCoroutine(GameObject reviewObject)
    {
        activeScreen = Screen.Loading;

        Job job1 = Job.make(FadeShader(reviewObject, 0, fadeSpeed * timeModificator));
        Job job2 = Job.make(Fade(reviewObject, 0, fadeSpeed));

        yield return new WaitForSeconds(fadeSpeed);

        job1.kill();
        job2.kill();

        reviewObject.GetComponent<CanvasGroup>().interactable = false;
        reviewObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

        activeScreen = Screen.MainMenu;
    }

    IEnumerator OpenSuggestCharacterCoroutine(GameObject reviewObject)
    {
        activeScreen = Screen.Loading;

        // Shows the form and hides the thank-you message, since SendSuggestCoroutine leaves them
        // swapped.
        SuggestCharacterContent.GetComponent<CanvasGroup>().alpha = 1;
        SuggestCharacterThankYou.GetComponent<CanvasGroup>().alpha = 0;

        Job job = Job.make(FadeShader(reviewObject, 1.2f, fadeSpeed * timeModificator));

        yield return new WaitForSeconds(fadeSpeed);

        job.kill();

        reviewObject.GetComponent<CanvasGroup>().interactable = true;
        reviewObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

        job = Job.make(Fade(reviewObject, 1, fadeSpeed));

        yield return new WaitForSeconds(fadeSpeed);

        job.kill();

        activeScreen = Screen.SuggestCharacter;
    }

    /// <summary>
    /// Same steps as CloseReviewCoroutine, except that activeScreen ends as Settings.
    /// </summary>
    IEnumerator CloseSuggestCharacterCoroutine(GameObject reviewObject)
    {
        activeScreen = Screen.Loading;

        Job job1 = Job.make(FadeShader(reviewObject, 0, fadeSpeed * timeModificator));
        Job job2 = Job.make(Fade(reviewObject, 0, fadeSpeed));

        yield return new WaitForSeconds(fadeSpeed);

        job1.kill();
        job2.kill();

        reviewObject.GetComponent<CanvasGroup>().interactable = false;
        reviewObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

        activeScreen = Screen.Settings;
    }




    /// <summary>
    /// With moveToDestination false, distanceToMove is an offset added to the position at the
    /// moment the coroutine starts; with true, it is the absolute target. The target is a Vector2,
    /// so z ends at 0.
    /// </summary>
    IEnumerator MoveObjectSmoothly(GameObject objectToMove, Vector3 distanceToMove, bool moveToDestination)
    {
        Vector2 target;
        if (!moveToDestination)
        {
            target = objectToMove.transform.localPosition + distanceToMove;
        }
        else
        {
            target = distanceToMove;
        }

        // Only x is compared, so a move whose x already matches stops at once and jumps to the
        // target. Each frame closes deltaTime × transitionSmoothFactor of the remaining gap. At 60
        // fps and factor 2 that is 1/30, so a 60-unit gap takes about 325 frames, some 5.4 s, to
        // fall under 0.001, well past most of the waits that follow.
        while (Mathf.Abs(objectToMove.transform.localPosition.x - target.x) >= 0.001f)
        {
            objectToMove.transform.localPosition = Vector3.Lerp(objectToMove.transform.localPosition, target, Time.deltaTime * transitionSmoothFactor);
            yield return new WaitForEndOfFrame();
        }
        // The final snap closes the remaining x gap under 0.001 and any y gap still left.
        objectToMove.transform.localPosition = target;
    }

    /// <summary>
    /// Same easing as MoveObjectSmoothly, with the rate multiplied by speed and only the x scale
    /// tested. Vector3.Lerp clamps its factor to 1, so a very large speed snaps in one frame.
    /// </summary>
    IEnumerator ScaleObjectSmoothly(GameObject objectToScale, Vector3 vectorToScale, float speed)
    {
        while (Mathf.Abs(objectToScale.transform.localScale.x - vectorToScale.x) >= 0.001f)
        {
            objectToScale.transform.localScale = Vector3.Lerp
                (objectToScale.transform.localScale, vectorToScale, Time.deltaTime * transitionSmoothFactor * speed);
            yield return new WaitForEndOfFrame();
        }
        objectToScale.transform.localScale = vectorToScale;
    }

    /// <summary>
    /// Slerps the world rotation toward the Euler target each frame, then sets it exactly.
    /// </summary>
    IEnumerator RotateObjectSmoothly(GameObject objectToRotate, Vector3 vectorToRotate, float speed)
    {
        Quaternion target = Quaternion.Euler(vectorToRotate.x, vectorToRotate.y, vectorToRotate.z);

        while (Mathf.Abs(objectToRotate.transform.localEulerAngles.z - target.z) >= 0.001f)
        {
            objectToRotate.transform.rotation = Quaternion.Slerp
                    (objectToRotate.transform.rotation, target, Time.deltaTime * transitionSmoothFactor * speed);
            yield return new WaitForEndOfFrame();
        }
        objectToRotate.transform.rotation = target;
    }

    /// <summary>
    /// Runs on the physics step (fixedDeltaTime and WaitForFixedUpdate) instead of per frame,
    /// scaled by timeModificator; see that field for the timing this gives. Mathf.Lerp clamps, so a
    /// rate of 1 or more jumps in one step.
    /// </summary>
    IEnumerator Fade(GameObject objectToFade, float FadeTo, float speed)
    {
        CanvasGroup canvasGroup = objectToFade.GetComponent<CanvasGroup>();

        while (Mathf.Abs(canvasGroup.alpha - FadeTo) >= 0.001f)
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, FadeTo, Time.fixedDeltaTime * speed * timeModificator);
            yield return new WaitForFixedUpdate();
        }

        canvasGroup.alpha = FadeTo;
    }

    /// <summary>
    /// Mathf.PingPong makes alpha rise and fall between 0 and 1 at speed units per second; with
    /// speed 3, one rise takes 1/3 s. The counter goes up on each frame whose alpha is at least
    /// 0.98, and alpha is left at 1 once the counter reaches numOfBlinks. With numOfBlinks 0 the
    /// loop is skipped.
    /// </summary>
    IEnumerator BlinkObjectNTimes(GameObject objectToBlink, int numOfBlinks, float speed)
    {
        CanvasGroup canvasGroup = objectToBlink.GetComponent<CanvasGroup>();
        int counter = 0;

        while (counter != numOfBlinks)
        {
            canvasGroup.alpha = Mathf.PingPong(Time.time * speed, 1);

            if (canvasGroup.alpha >= 0.98)
            {
                counter++;
            }
            yield return new WaitForEndOfFrame();
        }
        canvasGroup.alpha = 1;
    }

    /// <summary>
    /// Eases the material float "_Size" toward FadeTo with the same exponential step as Fade, using
    /// speed as passed. Callers multiply fadeSpeed by timeModificator so that both fades share a
    /// rate.
    /// </summary>
    IEnumerator FadeShader(GameObject objectToFade, float FadeTo, float speed)
    {
        Material mat = objectToFade.GetComponent<Image>().material;

        while (Mathf.Abs(mat.GetFloat("_Size") - FadeTo) >= 0.001f)
        {
            mat.SetFloat("_Size", Mathf.Lerp(mat.GetFloat("_Size"), FadeTo, Time.fixedDeltaTime * speed));
            yield return new WaitForFixedUpdate();
        }

        mat.SetFloat("_Size", FadeTo);
    }

    /// <summary>
    /// Kills every tween in the list and empties it, so stopped handles don't pile up between
    /// transitions.
    /// </summary>
    void killWaifuJobs()
    {
        foreach (Job job in waifuJobs)
        {
            job.kill();
        }
        waifuJobs.Clear();
    }

    void killHusbandoJobs()
    {
        foreach (Job job in husbandoJobs)
        {
            job.kill();
        }
        husbandoJobs.Clear();
    }

    void killOtherJobs()
    {
        foreach (Job job in otherJobs)
        {
            job.kill();
        }
        otherJobs.Clear();
    }

    void killAllJobs()
    {
        killWaifuJobs();
        killHusbandoJobs();
        killOtherJobs();
    }

    public void SendSuggest()
    {
        StartCoroutine(SendSuggestCoroutine());
    }

    IEnumerator SendSuggestCoroutine()
    {
        // Input is turned off first so the form can't be submitted again while the request runs.
        activeScreen = Screen.Loading;

        SuggestCharacterScreeen.GetComponent<CanvasGroup>().interactable = false;
        SuggestCharacterScreeen.GetComponent<CanvasGroup>().blocksRaycasts = false;

        WWWForm form = new WWWForm();
        // Null text is replaced with an empty string before AddField.
        form.AddField("characterName", CharacterName.text == null ? string.Empty : CharacterName.text);
        form.AddField("characterSource", CharacterSource.text == null ? string.Empty : CharacterSource.text);
        // Posted as 1 when the switch is on, otherwise 0.
        form.AddField("isWaifu", WaifuOrHusbando.isOn ? 1 : 0);
        WWW www = new WWW(sendSuggestedCharacter, form);

        // Waits until the request finishes. An error is only logged, and the thank-you sequence
        // runs either way.
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }

        // The form fades out and the thank-you fades in, stays for one more fadeSpeed, and then
        // the whole panel and its shader fade out. Interaction stays off until
        // OpenSuggestCharacterCoroutine turns it back on.
        Job job1 = Job.make(Fade(SuggestCharacterContent, 0, fadeSpeed));
        Job job2 = Job.make(Fade(SuggestCharacterThankYou, 1, fadeSpeed));

        yield return new WaitForSeconds(fadeSpeed);

        job1.kill();
        job2.kill();

        yield return new WaitForSeconds(fadeSpeed);

        job1 = Job.make(FadeShader(SuggestCharacterScreeen, 0, fadeSpeed * timeModificator));
        job2 = Job.make(Fade(SuggestCharacterScreeen, 0, fadeSpeed));

        yield return new WaitForSeconds(fadeSpeed);

        job1.kill();
        job2.kill();

        activeScreen = Screen.Settings;
    }

    public void toggleLanguage()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        // Any language other than en switches to English. The name given to LocalizationService
        // and the stored enum change together and are saved.
        if (SingletonScriptableObject<Preferences>.Instance.LANG == Language.en)
        {
            MonoSingleton<LocalizationService>.Instance.Localization = "Russian";
            SingletonScriptableObject<Preferences>.Instance.LANG = Language.ru;
        }
        else
        {
            MonoSingleton<LocalizationService>.Instance.Localization = "English";
            SingletonScriptableObject<Preferences>.Instance.LANG = Language.en;
        }
        SingletonScriptableObject<Preferences>.Instance.Save();
    }
}
