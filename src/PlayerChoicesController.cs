/*
 * Shows the people stored in the hearts or heartBrokes list of either the waifu or the husbando
 * SavedData as a scrolling list. Start loads both assets and starts the intro coroutine and a
 * ReloadContent job. SetIsWaifu and SetIsHeart change the selection and restart that job.
 * ReloadContent clears the rows and picks one of four backgrounds. ParseTheData then fades the
 * camera toward a colour sampled from that background and builds one row per person. Pressing
 * Escape twice after a reload has finished loads MainScene asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PlayerChoicesController : MonoBehaviour
{
    [Header("Animators")]
    public Animator InterfaceAnimator;
    public Animator TapToReturnAnimator;

    [Header("Data Sources")]
    public SavedData WaifuData;
    public SavedData HusbandoData;

    [Header("Content References")]
    public Transform ContentParent;
    public RectTransform BodyScrollSection;
    public ScrollRect ScrollRect;
    public SpriteRenderer spriteRenderer;
    public GameObject OnePersonPrefab_Light;
    public GameObject OnePersonPrefab_Dark;
    [Header("Sounds")]
    public AudioClip[] buttonSFX;
    [Header("Backgrounds")]
    public Sprite[] backgrounds;

    /// <summary>
    /// isWaifu and isHeart together pick one of the four lists and backgrounds in ReloadContent.
    /// </summary>
    bool isWaifu = true;
    bool isHeart = true;
    Color themeColor = SingletonScriptableObject<Preferences>.Instance.colorTheme;
    /// <summary>
    /// coloringJob holds the current camera fade, so a new fade can kill the old one instead of
    /// both lerping the same background colour.
    /// </summary>
    Job coloringJob;
    Job reloadJob;
    bool isBackTabShown;
    bool isMainMenuLoading;
    /// <summary>
    /// Set only when a ReloadContent finishes; Escape is ignored until then, and again once the
    /// main menu starts loading.
    /// </summary>
    bool isSceneFullyLoaded;
    /// <summary>
    /// Flipped before each row is made, so the first row after Start uses the dark prefab and later
    /// rows alternate; it is not reset between reloads.
    /// </summary>
    bool isLight = true;
    float backTabTimer;

    Camera mainCamera;
    Color camColor;

    private void Start()
    {
        /* Load saved waifu data */
        WaifuData.LoadData();
        HusbandoData.LoadData();


        /* Set camera color */
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // The camera's own colour is kept before it is replaced by the theme colour, so FirstStart
        // can fade from the theme back to it.
        camColor = mainCamera.backgroundColor;
        mainCamera.backgroundColor = SingletonScriptableObject<Preferences>.Instance.colorTheme;

        /* First animation */
        TapToReturnAnimator.updateMode = AnimatorUpdateMode.Normal;
        StartCoroutine(FirstStart());

        /* Reload Content with current favorites */
        if (reloadJob != null)
        {
            reloadJob.kill();
        }
        reloadJob = Job.make(ReloadContent());
    }

    IEnumerator FirstStart()
    {
        // The intro fade is also stored in coloringJob, so a ParseTheData that runs before it ends
        // kills it and starts its own fade.
        Job firstColoringJob = coloringJob = Job.make(FadeColor(camColor, 3.275f));
        InterfaceAnimator.SetTrigger("Loading");
        yield return new WaitForSeconds(InterfaceAnimator.GetCurrentAnimatorStateInfo(0).length);
        InterfaceAnimator.SetTrigger("First Start");
        firstColoringJob.kill();
    }

    private void Update()
    {
        if (isBackTabShown)
        {
            backTabTimer += Time.deltaTime;
            if(backTabTimer >= 3)
            {
                backTabTimer = 0;
                isBackTabShown = false;
                TapToReturnAnimator.SetTrigger("Tap To Return Off");
            }
        }
        /* To back */
        if (Input.GetKeyUp(KeyCode.Escape) && isSceneFullyLoaded)
        {
            SoundManager.instance.RandomizeSfx(buttonSFX);
            // The first Escape shows the tap-to-return hint, and a second one while the hint is
            // shown starts leaving the scene; isMainMenuLoading keeps GoToMainMenu from starting
            // twice.
            if (!isBackTabShown)
            {
                isBackTabShown = true;
                TapToReturnAnimator.SetTrigger("Tap To Return On");
            }
            else
            {
                isBackTabShown = false;
                if (!isMainMenuLoading)
                {
                    isMainMenuLoading = true;
                    isSceneFullyLoaded = false;
                    StartCoroutine(GoToMainMenu());
                }
            }
        }
    }
    IEnumerator GoToMainMenu()
    {
        /* Start Async Level Load */
        AsyncOperation async = SceneManager.LoadSceneAsync("MainScene");
        /* Prevent automatic activation */
        async.allowSceneActivation = false;

        // With activation held back, the scene loads while the loading animation, a one-second
        // fade to the theme colour and the Loading Off animation play; only then is activation
        // allowed.
        TapToReturnAnimator.SetTrigger("Tap To Return Off");
        InterfaceAnimator.SetTrigger("Loading");
        yield return new WaitForSeconds(InterfaceAnimator.GetCurrentAnimatorStateInfo(0).length);

        Job fadeBack = Job.make(FadeColor(SingletonScriptableObject<Preferences>.Instance.colorTheme, 3.275f));

        yield return new WaitForSeconds(1f);
        fadeBack.kill();
        InterfaceAnimator.SetTrigger("Loading Off");
        yield return new WaitForSeconds(1f);
        /* Allow Scene Activation */
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Each fixed step lerps by fixedDeltaTime * speed of the remaining gap. The loop runs while
    /// any channel differs by at least 0.001, then snaps to toColor.
    /// </summary>
    IEnumerator FadeColor(Color toColor, float speed)
    {
        for (; (Mathf.Abs(mainCamera.backgroundColor.r - toColor.r) >= 0.001f) || (Mathf.Abs(mainCamera.backgroundColor.g - toColor.g) >= 0.001f) || (Mathf.Abs(mainCamera.backgroundColor.b - toColor.b) >= 0.001f);)
        {
            // With Unity's default fixed timestep of 0.02 s and a speed of 3.275, each step closes
            // about 6.55% of the remaining gap; alpha is not part of the loop test.
            mainCamera.backgroundColor = Color.Lerp(mainCamera.backgroundColor, toColor, Time.fixedDeltaTime * speed);
            yield return new WaitForFixedUpdate();
        }
        mainCamera.backgroundColor = toColor;
    }
    public void SetAnimatorTrigger(string trigger)
    {
        InterfaceAnimator.SetTrigger(trigger);
    }

    public void SetIsWaifu(bool isWaifu)
    {
        this.isWaifu = isWaifu;

        if (reloadJob != null)
        {
            reloadJob.kill();
        }
        reloadJob = Job.make(ReloadContent());
    }
    public void SetIsHeart(bool isHeart)
    {
        this.isHeart = isHeart;

        if (reloadJob != null)
        {
            reloadJob.kill();
        }
        reloadJob = Job.make(ReloadContent());
    }

    IEnumerator ReloadContent()
    {
        SoundManager.instance.RandomizeSfx(buttonSFX);
        yield return new WaitForSeconds(0.5f);
        ClearContent();

        if (isWaifu)
        {
            if (isHeart)
            {
                // backgrounds must hold four sprites: 0 for waifu hearts, 1 for waifu heartBrokes,
                // 2 for husbando hearts and 3 for husbando heartBrokes.
                spriteRenderer.sprite = backgrounds[0];
                ParseTheData(WaifuData.hearts);
            }
            else
            {
                spriteRenderer.sprite = backgrounds[1];
                ParseTheData(WaifuData.heartBrokes);
            }
        }
        else
        {
            if (isHeart)
            {
                spriteRenderer.sprite = backgrounds[2];
                ParseTheData(HusbandoData.hearts);
            }
            else
            {
                spriteRenderer.sprite = backgrounds[3];
                ParseTheData(HusbandoData.heartBrokes);
            }
        }

        yield return new WaitForSeconds(InterfaceAnimator.GetCurrentAnimatorStateInfo(0).length);

        isSceneFullyLoaded = true;
    }

    private void ParseTheData(List<Person> dataToParse)
    {
        // GetPixelBilinear takes normalized coordinates, so (1, 1) samples the top-right corner;
        // the texture must be readable.
        themeColor = spriteRenderer.sprite.texture.GetPixelBilinear(1, 1);
        if (coloringJob != null)
        {
            coloringJob.kill();
        }
        coloringJob = Job.make(FadeColor(themeColor, 3.275f));

        // Each row adds 30 units to the content height while the width is kept; for example, 5
        // people give a height of 150.
        float addTabSpace = 0;
        foreach (var item in dataToParse)
        {
            InstantiatePrefab(item);
            addTabSpace += 30;
        }

        ContentParent.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentParent.GetComponent<RectTransform>().sizeDelta.x, addTabSpace);
        ScrollRect.verticalNormalizedPosition = 1;
    }

    private void InstantiatePrefab(Person person)
    {
        GameObject newPrefab = Instantiate((isLight = !isLight) ? OnePersonPrefab_Light : OnePersonPrefab_Dark);
        newPrefab.transform.SetParent(ContentParent, false);
        Text[] textComps = newPrefab.GetComponentsInChildren<Text>();
        // The first Text child gets the upper-case name and the third gets the rounded vote share;
        // the second keeps whatever the prefab has.
        textComps[0].text = person.FULL_NAME.ToUpper();
        // The float cast avoids integer division: 1 of 2 votes gives 0.5 * 100 = 50, and 2 of 3
        // gives 66.67, which rounds to 67.
        textComps[2].text = Mathf.RoundToInt(((float)person.waifu_votes / person.total_votes) * 100f).ToString();
        CheckForEllipsis(textComps[0], false);
    }    

    private void CheckForEllipsis(Text textComp, bool isEllipsis)
    {
        float maxWidth = textComp.rectTransform.rect.width;
        float preferredWidth = LayoutUtility.GetPreferredWidth(textComp.rectTransform);

        if (preferredWidth > maxWidth)
        {
            // The first pass drops one character and appends "..."; later passes drop four
            // characters, the dots plus one letter, and re-append the dots. So "ABCDEF" becomes
            // "ABCDE...", then "ABCD...", and so on until the preferred width fits.
            textComp.text = textComp.text.Remove(textComp.text.Length - (isEllipsis?4:1)) + "...";
            CheckForEllipsis(textComp, true);
        }
    }

    private void ClearContent()
    {
        foreach(Transform child in ContentParent)
        {
            Destroy(child.gameObject);
        }
    }
}
