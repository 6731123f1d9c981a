/*
 * Runs a swipe-to-vote screen. Each round picks a random unanswered person from the loaded
 * SavedData, shows their sprite, tints the camera background from it and waits for a horizontal
 * swipe. The activeScreen field works as a state machine: Update reads it together with the shared
 * InputMaster swipe state to decide which input counts, and coroutines move it between Loading,
 * Main, Statistics, StatisticsReady, Licence and NoMoreWaifus as animations finish. A swipe posts
 * the vote and shows percentages from vote counts fetched once at startup. A further tap or swipe
 * goes through ShowLoading and InitPerson to the next person. Awake must resolve preferences and
 * data before Start uses them.
 */
using System.Collections;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;
using SunCubeStudio.Localization;


public class WaifuOrLaifu : MonoBehaviour
{
    /// <summary>
    /// Shown on the screen reached when every person has been answered; Start and
    /// ActivateHusbandoMode overwrite their text per language and mode.
    /// </summary>
    public Text _NoMore, _ComeBackLater;

    [Header("Animators")]
    public Animator InGameAnimator;
    public Animator TutorialAnimator;

    [Header("Main Screen")]
    public Text _personName_text;
    public SpriteRenderer _imageRenderer;
    public Transform _BackTab;
    public UILocalization _Tutorial;

    [Header("Main Screen Colors")]
    public Text _waifu;
    public Text _or, _laifu;
    public Image _line1;
    public Text _tutorial_text;
    public Image _heart, _heartBroke;
    public Image _arrow1, _arrow2;
    public Image _footerBox, _infoIcon;
    public Text _footerText, _skipText;
    public Image _skipIcon;

    [Header("Statistics Screen")]
    public Image _statisticsScreen;
    public Text _personName_Statistics_text;
    public ProgressRadialBehaviour _theChosenOne;
    public ProgressRadialBehaviour _theRejectedOne;
    public IncrValue _theChosenOneVotes;
    public IncrValue _theRejectedOneVotes;
    public Text _theChosenOneText, _theRejectedOneText;
    /// <summary>
    /// Start fetches per-person vote totals from statisticsServerUrl once; SendAnswer posts each
    /// vote to sendAnswerUrl.
    /// </summary>
    public string statisticsServerUrl;
    public string sendAnswerUrl;

    [Header("Statistics Screen Colors")]
    public Text _percent1, _percent2;
    public Image _line2;
    public Text _votes1, _votes2;
    public Text _votesLabel1;
    public Text _votesLabel2;
    public Text _choice1Label;
    public Text _choice2Label;
    public Image _filler1, _filler2;
    public Image _fillerBG1, _fillerBG2;

    [Header("Image Licence Details")]
    public Transform _footer;
    public Image _ImageLicenceDetails;
    public string CCBY;

    [Header("Saved Data")]
    [SerializeField]
    private SavedData savedData;

    [Header("Sounds")]
    public AudioClip[] buttonSFX;
    public AudioClip[] waifuSFX;
    public AudioClip[] laifuSFX;

    [Header("Mode")]
    public bool isWaifuMode = true;
    /// <summary>
    /// Copied into both radial bars' ProgressSpeed in Start, so changing it later at runtime has no
    /// effect.
    /// </summary>
    public float statisticsFillSpeed = 0.5f;

    [Header("Other Stuff")]
    public float smoothFactor = 10f;
    /// <summary>
    /// Minimum absolute horizontal swipe length, in InputMaster swipe units, before a swipe counts
    /// as a vote.
    /// </summary>
    public float swipeLengthNeeded = 0.5f;

    //--------Admob---------
    private const string bannerID = "YOUR_BANNER_AD_UNIT_ID";
    private const string vidID = "YOUR_INTERSTITIAL_AD_UNIT_ID";

    /// <summary>
    /// Set once when the banner first loads, so the footer shift in BannerAd_OnAdLoaded is applied
    /// only once.
    /// </summary>
    private bool bannerIsShowing;
    //------------------------

    private int timeToShowSomeAds = 0;

    private InterstitialAd interAD;
    private BannerView bannerAd;

    //--------private stuff---------
    private InputMaster inputMaster;
    private Preferences preferences;
    private Person currentPerson;
    private Camera mainCamera;

    private enum Choice { Waifu, Laifu, None }

    /// <summary>
    /// Loading is the busy state: Update ignores taps and swipes while it is set, and each
    /// coroutine restores a real screen when its animation ends.
    /// </summary>
    private enum Screen { Main, Statistics, StatisticsReady, Licence, Advertisment, Loading, NoMoreWaifus }

    private Screen activeScreen = Screen.Loading;
    private Choice choiceMade = Choice.None;

    /// <summary>
    /// Percentages (0 to 100) and raw vote counts for the current person, filled by
    /// PrepareStatistics.
    /// </summary>
    private float waifu, laifu;
    private float waifuVotes, laifuVotes;
    /// <summary>
    /// Multiplier on every background fade speed; 0.5 times it gives the 3.275 passed to FadeColor.
    /// </summary>
    private float timeModificator = 6.55f;

    private Color themeColor;

    private Vector3 defaultRendererPos = new Vector3(0f, 0f, 0f);
    private Vector3 leftRendererPos = new Vector3(-10f, 0f, 0f);
    private Vector3 rightRendererPos = new Vector3(10f, 0f, 0f);

    private JobManager jobManager;

    /// <summary>
    /// Starts true so the first InitPerson loads an interstitial; it is set true again after one is
    /// shown, which makes the next round load a fresh one.
    /// </summary>
    private bool vidWasShown = true;

    /// <summary>
    /// The first Escape press shows the back tab. A second press while it is shown leaves for the
    /// main menu, and after 3 seconds Update hides it again.
    /// </summary>
    private bool isBackTabShown = false;
    private float backTabTimer = 0.0f;
    //------------------------------


    void Awake()
    {
        // Runs in Awake so that preferences, savedData, inputMaster and mainCamera exist before
        // Start and Update use them.
        GetReferenceToSavedData();
    }

    void Start()
    {
        // These Russian texts are later replaced by ActivateHusbandoMode when husbando mode is on.
        if (preferences.LANG == Language.ru)
        {
            _NoMore.text = "ОЙ-ЁЙ, ВСЕ\nWAIFU КОНЧИЛИСЬ";
            _ComeBackLater.text = "ВОЗВРАЩАЙТЕСЬ\nПОЗЖЕ\nИ ПОЯВЯТСЯ НОВЫЕ";
        }

        savedData.LoadData();

        _theChosenOne.ProgressSpeed = statisticsFillSpeed;
        _theRejectedOne.ProgressSpeed = statisticsFillSpeed;

        if (!isWaifuMode)
            ActivateHusbandoMode();

        // The statistics request runs alongside FirstStart and InitPerson, so the first person may
        // be drawn before the server vote counts arrive.
        WWW www = new WWW(statisticsServerUrl);
        StartCoroutine(WaitForRequest(www));

        StartCoroutine(FirstStart());
        StartCoroutine(InitPerson());
    }

    private IEnumerator FirstStart()
    {
        InGameAnimator.SetTrigger("Loading");

        if (!preferences.NO_ADS)
            ShowBannerAd();

        // Waits three times the length of the Loading animation state before starting the
        // tutorial.
        yield return new WaitForSeconds(InGameAnimator.GetCurrentAnimatorStateInfo(0).length * 3);

        TutorialAnimator.SetTrigger("Tutorial Start");
    }

    private void ShowBannerAd()
    {
        AdRequest bRequest = new AdRequest.Builder().Build();
        bannerAd = new BannerView(bannerID, AdSize.SmartBanner, AdPosition.Bottom);
        bannerAd.LoadAd(bRequest);

        // The handler is attached after LoadAd is called.
        bannerAd.OnAdLoaded += BannerAd_OnAdLoaded;
    }

    private void InitVidAd()
    {
        interAD = new InterstitialAd(vidID);

        AdRequest vRequest = new AdRequest.Builder().Build();

        interAD.LoadAd(vRequest);
    }

    private void BannerAd_OnAdLoaded(object sender, System.EventArgs e)
    {
        if (!bannerIsShowing)
        {
            // Lifts the footer and back tab 60 units so the bottom banner does not cover them.
            _footer.localPosition += new Vector3(0f, 60f, 0f);
            _BackTab.localPosition += new Vector3(0f, 60f, 0f);
            bannerIsShowing = true;
        }
    }

    private IEnumerator GoToMainMenu()
    {
        if (bannerAd != null)
            bannerAd.Destroy();

        activeScreen = Screen.Loading;

        // Holding activation keeps the new scene from replacing this one while the fade-out plays.
        AsyncOperation async = SceneManager.LoadSceneAsync("MainScene");
        // Holding activation keeps the new scene from replacing this one while the fade-out plays.
        // isDone stays false until allowSceneActivation is set to true below.
        async.allowSceneActivation = false;

        InGameAnimator.SetTrigger("Loading");
        yield return new WaitForSeconds(InGameAnimator.GetCurrentAnimatorStateInfo(0).length);

        // Fades the background back to the theme colour for one second, then stops the job
        // wherever the fade has reached.
        Job fadeBack = Job.make(FadeColor(SingletonScriptableObject<Preferences>.Instance.colorTheme, 0.5f * timeModificator));
        yield return new WaitForSeconds(1f);

        fadeBack.kill();

        InGameAnimator.SetTrigger("Loading Off");
        yield return new WaitForSeconds(1f);

        async.allowSceneActivation = true;

        // After activation is allowed, this loop waits until the scene switch finishes.
        while (!async.isDone)
        {
            yield return null;
        }
    }

    void Update()
    {
        // On the licence panel any key closes it; LicenceDetails sets Loading first, so this fires
        // only once per close.
        if (activeScreen == Screen.Licence && Input.anyKeyDown)
        {
            LicenceDetails(false);
        }

        if (isBackTabShown)
        {
            backTabTimer += Time.deltaTime;

            // Hides the back tab 3 seconds after it appeared if Escape was not pressed again.
            if (backTabTimer >= 3f)
            {
                backTabTimer = 0f;
                isBackTabShown = false;
                InGameAnimator.SetTrigger("Tap To Return Off");
            }
        }

        // Escape is excluded so that pressing it on the results screen opens the back tab below
        // instead of loading the next person.
        if (activeScreen == Screen.StatisticsReady && Input.anyKeyDown && !Input.GetKeyUp(KeyCode.Escape))
        {
            // An interstitial shows only after at least 5 statistics screens and only if it has
            // finished loading; otherwise the counter keeps growing.
            if (!preferences.NO_ADS && timeToShowSomeAds >= 5)
            {
                if (interAD.IsLoaded())
                {
                    interAD.Show();
                    vidWasShown = true;
                    timeToShowSomeAds = 0;
                }
            }

            SoundManager.instance.RandomizeSfx(buttonSFX);
            activeScreen = Screen.Loading;
            StartCoroutine(ShowLoading());
        }

        if (activeScreen == Screen.StatisticsReady || activeScreen == Screen.Main || activeScreen == Screen.NoMoreWaifus)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                SoundManager.instance.RandomizeSfx(buttonSFX);
                if (!isBackTabShown)
                {
                    isBackTabShown = true;
                    InGameAnimator.SetTrigger("Tap To Return On");
                }
                else
                {
                    isBackTabShown = false;
                    StartCoroutine(GoToMainMenu());
                }
            }
        }

        // While the finger is down, the sprite follows three times the horizontal swipe vector.
        // The return skips the swipe handling below until the swipe ends.
        if (inputMaster.swipeStatus == InputMaster.SwipeStatus.Swiping)
        {
            if (activeScreen == Screen.Main)
                _imageRenderer.transform.localPosition = Vector3.Lerp(_imageRenderer.transform.localPosition, InputMaster.Instance.swipeVectorX * 3, Time.deltaTime * smoothFactor);
            return;
        }

        // When no swipe is in progress, the sprite eases back to the centre and the last finished
        // swipe is checked.
        if (inputMaster.swipeStatus == InputMaster.SwipeStatus.None)
        {
            if (activeScreen == Screen.Main)
                _imageRenderer.transform.localPosition = Vector3.Lerp(_imageRenderer.transform.localPosition, defaultRendererPos, Time.deltaTime * smoothFactor);

            // A left swipe counts as Waifu and a right swipe as Laifu (see choiceMade below); either
            // must be at least swipeLengthNeeded long.
            if ((inputMaster.lastSwipeDetected == InputMaster.SwipeStatus.Left || inputMaster.lastSwipeDetected == InputMaster.SwipeStatus.Right) && Mathf.Abs(inputMaster.swipeVectorX.x) >= swipeLengthNeeded)
            {
                if (activeScreen == Screen.Main)
                {
                    activeScreen = Screen.Statistics;
                    // A left swipe counts as Waifu and a right swipe as Laifu.
                    choiceMade = inputMaster.lastSwipeDetected == InputMaster.SwipeStatus.Left ? Choice.Waifu : Choice.Laifu;
                    StartCoroutine(MoveRendererOut(inputMaster.lastSwipeDetected));
                    StartCoroutine(ShowTheStatistics());
                }
                else if (activeScreen == Screen.StatisticsReady)
                {
                    SoundManager.instance.RandomizeSfx(buttonSFX);
                    activeScreen = Screen.Loading;
                    StartCoroutine(ShowLoading());
                }

                // Clearing the last swipe stops the same swipe from being handled again on the
                // next frame.
                inputMaster.ResetLastSwipe();
            }
        }
    }

    /// <summary>
    /// Slides the sprite off screen toward the swipe side, then snaps it back to the centre, ready
    /// for the next person's sprite.
    /// </summary>
    private IEnumerator MoveRendererOut(InputMaster.SwipeStatus direction)
    {
        Vector2 target;

        if (direction == InputMaster.SwipeStatus.Left)
        {
            // Random.Range(0, 100) returns 0 to 99, so the waifu sound plays on 50 of 100 values
            // (50%) and the laifu sound below on 25 of 100 (25%).
            if (Random.Range(0, 100) >= 50)
                SoundManager.instance.RandomizeSfx(waifuSFX);

            target = leftRendererPos;
        }
        else
        {
            if (Random.Range(0, 100) >= 75)
                SoundManager.instance.RandomizeSfx(laifuSFX);

            target = rightRendererPos;
        }

        // The Lerp closes a share of the gap each frame and never quite reaches it, so the loop
        // stops within 0.001 on x.
        while (Mathf.Abs(_imageRenderer.transform.localPosition.x - target.x) >= 0.001f)
        {
            _imageRenderer.transform.localPosition = Vector3.Lerp(_imageRenderer.transform.localPosition, target, Time.deltaTime * smoothFactor);

            yield return new WaitForEndOfFrame();
        }

        _imageRenderer.transform.localPosition = defaultRendererPos;
    }

    private IEnumerator ShowTheStatistics()
    {
        // Counts toward the interstitial threshold and increments preferences.backToMenu once per
        // vote.
        timeToShowSomeAds++;
        preferences.backToMenu++;

        PrepareStatistics();

        InGameAnimator.SetTrigger("Statistics Screen");

        yield return new WaitForSeconds(InGameAnimator.GetCurrentAnimatorStateInfo(0).length);

        // The chosen bar shows the share of the side the player picked. For example, with waifu 25
        // and laifu 75, a Laifu choice fills the chosen bar to 75 and the rejected bar to 25.
        _theChosenOne.Value = choiceMade == Choice.Waifu ? waifu : laifu;
        _theRejectedOne.Value = choiceMade == Choice.Laifu ? waifu : laifu;
        _theChosenOneVotes.value = choiceMade == Choice.Waifu ? waifuVotes : laifuVotes;
        _theRejectedOneVotes.value = choiceMade == Choice.Laifu ? waifuVotes : laifuVotes;

        // The bool argument tells SavedData whether this vote was Waifu.
        savedData.PlacePersonToFront(currentPerson, choiceMade == Choice.Waifu);

        // Results accept input only after the bars were given their values, which happens after
        // the statistics animation's length.
        activeScreen = Screen.StatisticsReady;
    }

    private IEnumerator FadeColor(Color toColor, float speed)
    {
        // The loop runs until every channel is within 0.001. The assignment after it then sets the
        // exact target colour.
        while (Mathf.Abs(mainCamera.backgroundColor.r - toColor.r) >= 0.001f || Mathf.Abs(mainCamera.backgroundColor.g - toColor.g) >= 0.001f || Mathf.Abs(mainCamera.backgroundColor.b - toColor.b) >= 0.001f)
        {
            // Each fixed step moves a share of the gap: with speed 3.275 and a 0.02 fixed step,
            // the factor is about 0.0655, so roughly 6.5% of the gap per step.
            mainCamera.backgroundColor = Color.Lerp(mainCamera.backgroundColor, toColor, Time.fixedDeltaTime * speed);

            yield return new WaitForFixedUpdate();
        }

        // The loop ends within 0.001 on each of r, g and b; this assignment then sets the exact
        // target colour.
        mainCamera.backgroundColor = toColor;
    }

    private IEnumerator ShowLoading()
    {
        InGameAnimator.SetTrigger("Loading");

        yield return new WaitForSeconds(InGameAnimator.GetCurrentAnimatorStateInfo(0).length);

        // Zeroes the bars and counters so the next results screen animates up from empty.
        ResetStatistics();

        StartCoroutine(InitPerson());
    }

    public void SkipPerson()
    {
        // A skip during Loading is ignored, so repeated taps cannot start overlapping loads.
        if (activeScreen != Screen.Loading)
        {
            activeScreen = Screen.Loading;
            // Called without the vote argument, unlike the call in ShowTheStatistics.
            savedData.PlacePersonToFront(currentPerson);
            StartCoroutine(ShowLoading());
        }
    }

    public IEnumerator OpenLicenceDetailsC()
    {
        // Loading blocks Update's input while the 0.6 second open animation plays; the panel
        // accepts a key only once Licence is set.
        activeScreen = Screen.Loading;
        _ImageLicenceDetails.material.SetFloat("_Size", 1.2f);

        InGameAnimator.SetTrigger("Licence Details Open");
        yield return new WaitForSeconds(0.6f);
        activeScreen = Screen.Licence;
    }

    public IEnumerator CloseLicenceDetailsC()
    {
        activeScreen = Screen.Loading;
        _ImageLicenceDetails.material.SetFloat("_Size", 0.0f);

        InGameAnimator.SetTrigger("Licence Details Close");
        yield return new WaitForSeconds(0.6f);
        // Closing always returns to Main, so this panel is expected to be opened from the main
        // screen.
        activeScreen = Screen.Main;
    }

    public void LicenceDetails(bool open)
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        if (open)
            StartCoroutine(OpenLicenceDetailsC());
        else
            StartCoroutine(CloseLicenceDetailsC());
    }

    public void CCBY_Do()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        Application.OpenURL(CCBY);
    }

    public void OpenSourceLink()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        Application.OpenURL(currentPerson.sourceLink);
    }

    public void PrepareStatistics()
    {
        if (isWaifuMode)
        {
            // The chosen label always names the side picked, and the rejected label names the
            // other side.
            _theChosenOneText.text = choiceMade == Choice.Waifu ? "Waifu" : "Laifu";
            _theRejectedOneText.text = choiceMade == Choice.Laifu ? "Waifu" : "Laifu";
        }
        else
        {
            _theChosenOneText.text = choiceMade == Choice.Waifu ? "Husbando" : "No-no-no";
            _theRejectedOneText.text = choiceMade == Choice.Laifu ? "Husbando" : "No-no-no";
        }

        waifuVotes = currentPerson.waifu_votes;
        // Laifu votes are whatever is not a waifu vote. For example, 30 waifu out of 120 total
        // gives laifuVotes 90, waifu 25% and laifu 75%.
        laifuVotes = currentPerson.total_votes - currentPerson.waifu_votes;
        waifu = ((float)currentPerson.waifu_votes / currentPerson.total_votes) * 100;
        laifu = 100f - waifu;

        // The vote is posted in the background while the statistics animation plays.
        StartCoroutine(SendAnswer());
    }

    private void ActivateHusbandoMode()
    {
        _waifu.text = "HUSBANDO";
        _laifu.text = "NO-NO-NO";

        // Switches the tutorial localisation key to the husbando text.
        _Tutorial.Key = "Tutorial.Husbando";

        if (preferences.LANG == Language.en)
        {
            _NoMore.text = "THERE ARE\nNO HUSBANDOS LEFT";
            _ComeBackLater.text = "COME BACK LATER\nTO GET A NEW HUSBANDO";
        }
        else
        {
            _NoMore.text = "ОЙ-ЁЙ\nВСЕ HUSBANDO КОНЧИЛИСЬ";
            _ComeBackLater.text = "ВОЗВРАЩАЙТЕСЬ ПОЗЖЕ\nИ ПОЯВЯТСЯ НОВЫЕ";
        }

        // Smaller font sizes apply to the main labels and result labels in husbando mode only.
        _waifu.fontSize = 34;
        _or.fontSize = 34;
        _laifu.fontSize = 34;

        _theChosenOneText.fontSize = 36;
        _theRejectedOneText.fontSize = 33;
    }

    public void ResetStatistics()
    {
        _theChosenOne.Value = 0;
        _theRejectedOne.Value = 0;
        _theChosenOneVotes.value = 0;
        _theRejectedOneVotes.value = 0;
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            string data = www.text;

            // Removes the single character at index Length - 3 of the response text before JSON
            // parsing. For a 10-character reply, that is index 7.
            data = data.Remove(data.Length - 3, 1);

            StatisticsObj[] statistics = JsonHelper.getJsonArray<StatisticsObj>(data);

            // Each local person takes the counts of the first statistics entry with the same ID;
            // persons with no match keep their saved counts.
            foreach (Person p in savedData.persons)
            {
                foreach (StatisticsObj stobj in statistics)
                {
                    if (p.ID == stobj.id)
                    {
                        p.total_votes = stobj.total_votes;
                        p.waifu_votes = stobj.waifu_votes;
                        break;
                    }
                }
            }

            // Saved only after a successful request, so a failed request leaves the stored counts
            // untouched.
            savedData.SaveData();
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }
    }

    private IEnumerator SendAnswer()
    {
        WWWForm form = new WWWForm();
        form.AddField("id", currentPerson.ID);
        // Sends 1 for a Waifu choice and 0 for a Laifu choice.
        form.AddField("isWaifued", choiceMade == Choice.Waifu ? 1 : 0);

        WWW www = new WWW(sendAnswerUrl, form);

        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }
    }

    private IEnumerator InitPerson()
    {
        // Draws a person only while answered persons are fewer than the total; otherwise it shows
        // the final screen.
        if (savedData.totalAnswered < savedData.persons.Count)
        {
            if (!SingletonScriptableObject<Preferences>.Instance.NO_ADS)
                if (vidWasShown)
                {
                    InitVidAd();
                    vidWasShown = false;
                }

            // The integer Random.Range excludes its upper bound, so only indices from
            // totalAnswered to Count - 1 are drawn; with 3 answered of 10, the index is 3 to 9.
            int randomIndex = Random.Range(savedData.totalAnswered, savedData.persons.Count);
            this.currentPerson = savedData.persons[randomIndex];
            _personName_text.text = currentPerson.FULL_NAME.ToUpper();
            _personName_Statistics_text.text = _personName_text.text;
            _imageRenderer.sprite = GetPersonSprite();

            // Runs after the new sprite is assigned, so the previous sprite is no longer
            // referenced and its assets can be unloaded.
            AsyncOperation unloadOldSprite = Resources.UnloadUnusedAssets();
            unloadOldSprite.allowSceneActivation = true;

            if (_imageRenderer.sprite != null)
                themeColor = _imageRenderer.sprite.texture.GetPixelBilinear(1.0f, 1.0f);
            else
                themeColor = new Color(0.38039f, 0.415686f, 0.713725f);

            // The statistics panel uses the theme colour at alpha 0.8627.
            _statisticsScreen.color = new Color(themeColor.r, themeColor.g, themeColor.b, 0.8627f);

            Job.make(FadeColor(themeColor, 0.5f * timeModificator));

            // Gives the background fade a second to run before the new colours and the Main Screen
            // animation appear.
            yield return new WaitForSeconds(1.0f);

            SetTextColors();

            InGameAnimator.SetTrigger("Main Screen");

            activeScreen = Screen.Main;
        }
        else
        {
            InGameAnimator.SetTrigger("No More Waifus");

            yield return new WaitForSeconds(InGameAnimator.GetCurrentAnimatorStateInfo(0).length);

            activeScreen = Screen.NoMoreWaifus;
        }
    }

    /// <summary>
    /// Looks in the Female folder when the data asset is WaifuData and in Male otherwise. It tries
    /// SPRITE_NAME first, then REVERSE_SPRITE_NAME, and returns null if neither loads.
    /// </summary>
    private Sprite GetPersonSprite()
    {
        string path = "Persons/";
        path += savedData.dataName == "WaifuData" ? "Female/" : "Male/";
        path += currentPerson.SPRITE_NAME;

        Sprite sprite = Resources.Load<Sprite>(path);

        if (sprite == null)
        {
            path = "Persons/";
            path += savedData.dataName == "WaifuData" ? "Female/" : "Male/";
            path += currentPerson.REVERSE_SPRITE_NAME;

            sprite = Resources.Load<Sprite>(path);

            if (sprite == null)
                return null;
            else
                return sprite;
        }
        else
            return sprite;
    }

    /// <summary>
    /// Applies the person's text colour to every label, icon and bar filler on both screens, so the
    /// UI stays readable on the sampled background.
    /// </summary>
    public void SetTextColors()
    {
        Color textColor = currentPerson.textColor;

        _personName_text.color = textColor;
        _waifu.color = textColor;
        _or.color = textColor;
        _laifu.color = textColor;
        _line1.color = textColor;
        _footerBox.color = textColor;
        _infoIcon.color = textColor;
        _footerText.color = textColor;
        _skipText.color = textColor;
        _skipIcon.color = textColor;
        _tutorial_text.color = textColor;
        _heart.color = textColor;
        _heartBroke.color = textColor;
        _arrow1.color = textColor;
        _arrow2.color = textColor;
        _personName_Statistics_text.color = textColor;
        _line2.color = textColor;
        _theChosenOneText.color = textColor;
        _theRejectedOneText.color = textColor;
        _votesLabel1.color = textColor;
        _votesLabel2.color = textColor;
        _percent1.color = textColor;
        _percent2.color = textColor;
        _votes1.color = textColor;
        _votes2.color = textColor;
        _choice1Label.color = textColor;
        _choice2Label.color = textColor;
        _filler1.color = textColor;
        _filler2.color = textColor;
    }

    private void GetReferenceToSavedData()
    {
        jobManager = JobManager.instance;
        inputMaster = InputMaster.Instance;

        preferences = SingletonScriptableObject<Preferences>.Instance;
        // The mode always comes from preferences, which overrides any value set in the inspector.
        isWaifuMode = preferences.isWaifu; 

        if (!isWaifuMode)
        {
            // Husbando mode swaps in the HusbandoData asset and loads it here; Start then calls
            // LoadData again on whichever asset is active.
            this.savedData = Resources.Load<SavedData>("HusbandoData");
            savedData.LoadData();
        }

        // ResetAnswers runs on each Awake while the preference flag is set.
        if (SingletonScriptableObject<Preferences>.Instance.isResetActivated)
        {
            savedData.ResetAnswers();
        }

        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }
}
