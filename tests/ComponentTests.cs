/*
 * Drives single components and assets without a scene: each test builds objects or loads assets,
 * advances the engine frame by frame and checks the results. Some tests restart the program on the
 * same data folder to see what persists; the temporary folder is shared by every run of a test and
 * deleted in Dispose.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using ProgressBar;
using ProgressBar.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The components and assets that the scenes rest on, run by the engine stand-in.
/// </summary>
public class ComponentTests : System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder for PlayerPrefs
    /// and save files.
    /// </summary>
    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    public ComponentTests()
    {
        Fresh(SystemLanguage.English);
    }

    /// <summary>
    /// A new run of the program on the same folder.
    /// </summary>
    private void Fresh(SystemLanguage language, string version = "1.4")
    {
        // The data folder is left in place between runs, so whatever the previous run saved is
        // there for the next one to read.
        Engine.Reset();
        Engine.Out = TextWriter.Null;
        Application.persistentDataPath = data;
        Application.version = version;
        Application.systemLanguage = language;
    }

    public void Dispose()
    {
        Directory.Delete(data, true);
    }

    /// <summary>
    /// At the stub's fixed deltaTime of 1/60 s, 30 frames are half a second and 60 frames one
    /// second.
    /// </summary>
    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    /// <summary>
    /// GetField gives null for a wrong name, so the call then throws NullReferenceException.
    /// </summary>
    private static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    [Fact]
    public void RadialFillAnimatesTowardClampedPercentAndCompletesOnce()
    {
        ProgressRadialBehaviour radial = new GameObject("Radial").AddComponent<ProgressRadialBehaviour>();
        Text percent = new GameObject("Percent").AddComponent<Text>();
        typeof(ProgressRadialBehaviour).GetField("m_AttachedText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(radial, percent);
        radial.ProgressSpeed = 1;
        radial.TriggerOnComplete = true;
        int completed = 0;
        Field<OnCompleteEvent>(radial, "OnCompleteMethods").AddListener(() => completed++);
        Frames(1);

        // 150 is out of range and clamps to the maximum of 100.
        radial.Value = 150;
        Assert.Equal(100, radial.Value);
        // At ProgressSpeed 1, 30 frames (0.5 s) bring the fill halfway, so a full sweep takes one
        // second; the text shows the whole percent "50".
        Frames(30);
        Assert.Equal(0.5f, radial.GetComponent<Image>().fillAmount, 3);
        Assert.Equal("50", percent.text);
        Assert.Equal(0, completed);
        Frames(60);
        Assert.Equal(1, radial.GetComponent<Image>().fillAmount);
        Assert.Equal(1, completed);

        // Steps clamp too: 100 - 30 is 70, 70 + 50 stops at 100, 100 - 150 stops at 0.
        radial.DecrementValue(30);
        Assert.Equal(70, radial.Value);
        radial.IncrementValue(50);
        Assert.Equal(100, radial.Value);
        radial.DecrementValue(150);
        Assert.Equal(0, radial.Value);
        // A negative value clamps to 0; falling to 0 does not count as another completion.
        radial.Value = -5;
        Frames(120);
        Assert.Equal("0", percent.text);
        Assert.Equal(1, completed);

        // 30 of 120 gives Normalized 0.25 and 25 percent; after Set(40.7), 40.7 / 120 is 33.9
        // percent, read as 33, and the value reads as 40, so both int forms drop the fraction.
        ProgressValue value = new ProgressValue(30, 120);
        Assert.Equal(0.25f, value.Normalized);
        Assert.Equal(25f, value.PercentAsFloat);
        value.Set(40.7f);
        Assert.Equal(33f, value.PercentAsInt);
        Assert.Equal(40, value.AsInt);
    }

    [Fact]
    public void RipplesSpawnEveryRateInCycledColoursGrowFadeAndGo()
    {
        GameObject mascot = new GameObject("Mascot");
        // UIRipple is only fetched here, never added, so adding RippleTimer is expected to bring
        // it along.
        RippleTimer timer = mascot.AddComponent<RippleTimer>();
        timer.Rate = 1;
        timer.Colors.Add(new Color(1, 0, 0));
        timer.Colors.Add(new Color(0, 0, 1));
        UIRipple ripples = mascot.GetComponent<UIRipple>();
        ripples.Speed = 2;
        ripples.MaxSize = 3;
        Ripple[] Spawned() => mascot.GetComponentsInChildren<Ripple>();

        Frames(90);
        Assert.Empty(Spawned());

        // With auto click on and Rate 1, a ripple comes about once a second, cycling through
        // Colors: red first, then blue.
        ripples.isAutoClickEnabled = true;
        Frames(31);
        Ripple first = Assert.Single(Spawned());
        Assert.Equal(1, first.GetComponent<Image>().color.r);
        Assert.Equal(0, first.GetComponent<Image>().color.b);
        Frames(60);
        Assert.Equal(2, Spawned().Length);
        Assert.Equal(0, Spawned()[1].GetComponent<Image>().color.r);
        // After one second at Speed 2 the first ripple has grown but not past MaxSize 3, and has
        // faded below half alpha.
        Assert.InRange(first.transform.localScale.x, 1, 3);
        Assert.True(first.GetComponent<Image>().color.a < 0.5f);

        // With auto click off, every ripple has been destroyed within five seconds, so Unity-style
        // equality makes the old reference compare equal to null.
        ripples.isAutoClickEnabled = false;
        Frames(300);
        Assert.Empty(Spawned());
        Assert.True(first == null);
    }

    [Fact]
    public void AnswersMoveToFrontAndSurviveARestartThenReset()
    {
        Resources.Load<Preferences>("Preferences");
        SavedData waifus = Resources.Load<SavedData>("WaifuData");
        Person alice = waifus.persons[0], mira = waifus.persons[1], yuki = waifus.persons[2];

        // true puts a person in hearts, false in heartBrokes, and no flag only moves them; each
        // call moves its person to index 0, so the last call ends first.
        waifus.PlacePersonToFront(mira, true);
        waifus.PlacePersonToFront(alice, false);
        waifus.PlacePersonToFront(yuki);
        Assert.Equal(new[] { yuki, alice, mira }, waifus.persons.Take(3));
        Assert.Equal(new[] { mira }, waifus.hearts);
        Assert.Equal(new[] { alice }, waifus.heartBrokes);
        Assert.Equal(6, waifus.persons.Count);

        // After a restart the count reads 0 until LoadData restores it, along with the order (IDs
        // 3, 1, 2, then the rest) and the lists, whose entries are the same objects as in persons.
        Fresh(SystemLanguage.English);
        Resources.Load<Preferences>("Preferences");
        SavedData again = Resources.Load<SavedData>("WaifuData");
        Assert.Equal(0, again.totalAnswered);
        again.LoadData();
        Assert.Equal(3, again.totalAnswered);
        Assert.Equal(new[] { 3, 1, 2, 4, 5, 6 }, again.persons.Select(p => p.ID));
        Assert.Same(again.persons[2], Assert.Single(again.hearts));
        Assert.Same(again.persons[1], Assert.Single(again.heartBrokes));
        Assert.Equal("Mira", again.hearts[0].FULL_NAME);

        PlayerPrefs.SetInt("WaifuDataAnswered", 5);
        again.LoadData();
        Assert.Equal(5, again.totalAnswered);

        // ResetAnswers runs with isResetActivated set: it empties both lists and the count, keeps
        // the order and clears the flag.
        SingletonScriptableObject<Preferences>.Instance.isResetActivated = true;
        again.ResetAnswers();
        Assert.Empty(again.hearts);
        Assert.Empty(again.heartBrokes);
        Assert.Equal(0, again.totalAnswered);
        Assert.Equal(3, again.persons[0].ID);
        Assert.False(SingletonScriptableObject<Preferences>.Instance.isResetActivated);
        again.LoadData();
        Assert.Equal(0, again.totalAnswered);
    }

    [Fact]
    public void FirstLaunchTakesSystemLanguageThenStoredSettingsWin()
    {
        // No version is stored yet, so the first load deletes the save file, takes its language
        // from the system (Belarusian gives ru) and stores 1.4.
        File.WriteAllText(Path.Combine(data, "WaifuData.json"), "{}");
        Fresh(SystemLanguage.Belarusian);
        Preferences preferences = Resources.Load<Preferences>("Preferences");
        Assert.Equal(Language.ru, preferences.LANG);
        Assert.False(File.Exists(Path.Combine(data, "WaifuData.json")));
        Assert.Equal("1.4", PlayerPrefs.GetString("CurrentVersion"));

        // Saved settings win on the next run even though the system language is now Russian.
        preferences.LANG = Language.en;
        preferences.SOUND = false;
        preferences.Save();
        Fresh(SystemLanguage.Russian);
        preferences = Resources.Load<Preferences>("Preferences");
        Assert.Equal(Language.en, preferences.LANG);
        Assert.False(preferences.SOUND);
        Assert.False(preferences.NO_ADS);
    }

    /// <summary>
    /// Stored version 1.3b keeps HusbandoData.json and takes ru from the Ukrainian system, 1.2
    /// deletes it and keeps en, and 1.4 keeps both; every case ends with 1.4 stored.
    /// </summary>
    [Theory]
    [InlineData("1.3b", true, Language.ru)]
    [InlineData("1.2", false, Language.en)]
    [InlineData("1.4", true, Language.en)]
    public void VersionChangeKeepsListedSavesWithSystemLanguageAndDeletesOthers(string stored, bool kept, Language language)
    {
        Resources.Load<Preferences>("Preferences").Save();
        PlayerPrefs.SetString("CurrentVersion", stored);
        PlayerPrefs.Save();
        File.WriteAllText(Path.Combine(data, "HusbandoData.json"), "{}");

        Fresh(SystemLanguage.Ukrainian);
        Assert.Equal(language, Resources.Load<Preferences>("Preferences").LANG);
        Assert.Equal(kept, File.Exists(Path.Combine(data, "HusbandoData.json")));
        Assert.Equal("1.4", PlayerPrefs.GetString("CurrentVersion"));
    }

    [Fact]
    public void NamesFollowTheLanguageAndSpriteNamesStayEnglish()
    {
        Preferences preferences = Resources.Load<Preferences>("Preferences");
        SavedData waifus = Resources.Load<SavedData>("WaifuData");
        Person alice = waifus.persons[0], mira = waifus.persons[1];

        // FULL_NAME follows LANG whenever it is read, the reverse form puts the last name first
        // and a one-word name is the same both ways; sprite names stay English.
        Assert.Equal("Alice Morrow", alice.FULL_NAME);
        Assert.Equal("Morrow Alice", alice.REVERSE_FULL_NAME);
        Assert.Equal("Mira", mira.FULL_NAME);
        Assert.Equal("Mira", mira.REVERSE_FULL_NAME);

        preferences.LANG = Language.ru;
        Assert.Equal("Алиса Морроу", alice.FULL_NAME);
        Assert.Equal("Морроу Алиса", alice.REVERSE_FULL_NAME);
        Assert.Equal("Мира", mira.FULL_NAME);
        Assert.Equal("Alice Morrow", alice.SPRITE_NAME);
        Assert.Equal("Morrow Alice", alice.REVERSE_SPRITE_NAME);
        Assert.Equal("Mira", mira.SPRITE_NAME);
    }
}
