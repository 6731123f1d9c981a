/*
 * Drives the main menu through Game with the commands a player would type, then checks the result
 * through show, scene objects, the shared Preferences asset and the audio sources. Some tests
 * restart on the same data folder to prove that settings persist. Others start a second Game with
 * no server to check the fallback path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// MainScene, driven through the Player as a player would.
/// </summary>
public class MenuTests
{
    private static Preferences preferences
    {
        get { return SingletonScriptableObject<Preferences>.Instance; }
    }

    /// <summary>
    /// Volumes are compared with exact float equality, so the expected values must be the literals
    /// the sound code assigns: 1 and 0.7 by default, and 0 and 0 with sound off.
    /// </summary>
    private static void AssertSound(float effects, float music)
    {
        Assert.Equal(effects, SoundManager.instance.efxSource.volume);
        Assert.Equal(music, SoundManager.instance.musicSource.volume);
    }

    [Fact]
    public void StartAppliesTheSystemLanguageFirstThenTheStoredLanguageAndSound()
    {
        using Game game = new Game(language: SystemLanguage.Ukrainian);
        // A Ukrainian system language maps to the Russian localization on first start.
        game.Run("wait 0.1");
        Assert.Equal("Russian", MonoSingleton<LocalizationService>.Instance.Localization);
        AssertSound(1, 0.7f);

        // Storing English and sound off, then restarting under a Russian system language, shows
        // that stored settings override the system language. Restart passes the port along, so no
        // second server starts.
        preferences.LANG = Language.en;
        preferences.SOUND = false;
        preferences.Save();
        using Game again = game.Restart(SystemLanguage.Russian);
        again.Run("wait 0.1");
        Assert.Equal("English", MonoSingleton<LocalizationService>.Instance.Localization);
        AssertSound(0, 0);
    }

    [Fact]
    public void MenuShowsAndTheReviewPromptOpensOnceAfterSevenStatisticsScreens()
    {
        using Game game = new Game();
        // With the counter already at 7, the review prompt opens on this menu visit and the
        // counter returns to 0.
        preferences.backToMenu = 7;
        game.Run("wait 7");
        Assert.Equal("1", game.Screen("alpha MainScreen"));
        Assert.Equal(new Vector3(-270, -250, 0), GameObject.Find("LeftMascot").transform.localPosition);
        Assert.Equal("1", game.Screen("alpha ReviewScreen"));
        Assert.Equal(0, preferences.backToMenu);
    }

    [Fact]
    public void BackShowsAHintForThreeSecondsAndABackWithinThemQuits()
    {
        using Game game = new Game();
        game.Run("wait 3", "key Escape", "wait 1");
        Assert.Equal("1", game.Screen("alpha _BackTab"));
        game.Run("wait 3");
        Assert.Equal("0", game.Screen("alpha _BackTab"));

        // The first Escape only shows the hint again. The second goes straight to Player.Command,
        // since Run discards its result, and it returns false as it requests the quit.
        game.Run("key Escape", "wait 1");
        Assert.False(Engine.quitRequested);
        Assert.False(Player.Command("key Escape"));
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void ModeScreenRipplesGoesBackAndLoadsPlaySceneWithTheChosenMode()
    {
        using Game game = new Game();
        game.Run("wait 3", "click MenuController.GoToModeScreen", "wait 7");
        Assert.Equal("1", game.Screen("alpha ModeScreen"));
        Assert.NotEmpty(GameObject.Find("WaifuMascot").GetComponentsInChildren<Ripple>());
        Assert.NotEmpty(GameObject.Find("HusbandoMascot").GetComponentsInChildren<Ripple>());

        game.Run("key Escape", "wait 4");
        Assert.Equal("0", game.Screen("alpha ModeScreen"));
        Assert.Equal("1", game.Screen("alpha MainScreen"));

        // isWaifu is cleared at once, but the scene switch is delayed: MainScene is still active
        // after two seconds and PlayScene is active after three.
        game.Run("click MenuController.GoToModeScreen", "wait 5", "click MenuController.GoToDesiredMode false", "wait 2");
        Assert.False(preferences.isWaifu);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        game.Run("wait 1");
        Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SettingsToggleSoundAndLanguageAndStoreThemAndResetSetsTheFlag()
    {
        using Game game = new Game();
        game.Run("wait 3", "click MenuController.GoToSettingsScreen", "wait 4");
        Assert.Equal("1", game.Screen("alpha SettingsScreen"));
        // The system language is English, so one toggle switches to Russian, which the Cyrillic
        // tutorial text confirms.
        game.Run("click MenuController.toggleSound", "click MenuController.toggleLanguage", "click MenuController.ResetAnswers");
        AssertSound(0, 0);
        Assert.StartsWith("ВЛЕВО", MonoSingleton<LocalizationService>.Instance.GetText("Tutorial.Waifu"));
        Assert.True(preferences.isResetActivated);

        game.Run("key Escape", "wait 4");
        Assert.Equal("1", game.Screen("alpha MainScreen"));

        using Game again = game.Restart();
        // The restart reads sound off and Russian back with no explicit Save, so toggling alone
        // stores them.
        again.Run("wait 0.1");
        AssertSound(0, 0);
        Assert.Equal("Russian", MonoSingleton<LocalizationService>.Instance.Localization);
    }

    /// <summary>
    /// Walks from the menu to the suggestion form and sends a typed name. It returns everything
    /// printed from the start, so callers can look for the network error.
    /// </summary>
    private static string Suggest(Game game)
    {
        return game.Run("wait 3", "click MenuController.GoToSettingsScreen", "wait 4",
            "click MenuController.OpenSuggestCharacter SuggestCharacterScreeen", "wait 2.5",
            "type CharacterName Nova Quill", "click Switch.OnClick", "click MenuController.SendSuggest", "wait 1.5");
    }

    [Fact]
    public void ASuggestionReachesTheServerAndIsThankedEvenWhenTheServerIsDown()
    {
        using Game game = new Game();
        Suggest(game);
        // The server records exactly one suggestion: the typed name, an empty string and "0".
        Assert.Equal(new[] { "Nova Quill", "", "0" }, Assert.Single(game.server.suggestions));
        Assert.Equal("1", game.Screen("alpha SuggestCharacterThankYou"));
        Assert.Equal("0", game.Screen("alpha SuggestCharacterContent"));
        game.Run("wait 2.5");
        Assert.Equal("0", game.Screen("alpha SuggestCharacterScreeen"));
        game.Run("key Escape", "wait 4");
        Assert.Equal("1", game.Screen("alpha MainScreen"));

        using Game down = new Game(serverUp: false);
        // With no server and no port, the Game picks a free port that nothing listens on. The send
        // is refused, yet the thank-you panel still appears.
        Assert.Contains("Connection refused", Suggest(down));
        Assert.Equal("1", down.Screen("alpha SuggestCharacterThankYou"));
    }

    [Fact]
    public void ReviewOpensAndClosesAndItsLinksOpenTheBrowser()
    {
        using Game game = new Game();
        game.Run("wait 3", "click MenuController.OpenReview ReviewScreen", "wait 2.5");
        Material material = GameObject.Find("ReviewScreen").GetComponent<Image>().material;
        Assert.Equal("1", game.Screen("alpha ReviewScreen"));
        // _Size is compared to two decimals: 1.2 while the review is open and 0 after it closes.
        Assert.Equal(1.2f, material.GetFloat("_Size"), 2);

        // Links are not opened. They are printed to the output as OpenURL lines, which Run
        // returns.
        string links = game.Run("click MenuController.OpenPlayMarket", "click MenuController.ContactTheDev");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.game", links);
        Assert.Contains("OpenURL mailto:developer@example.com", links);

        game.Run("click MenuController.CloseReview ReviewScreen", "wait 1.5");
        Assert.Equal("0", game.Screen("alpha ReviewScreen"));
        Assert.Equal(0, material.GetFloat("_Size"), 2);
    }

    [Fact]
    public void YourChoicesLoadsOnceTheMenuHasHidden()
    {
        using Game game = new Game();
        game.Run("wait 3", "click MenuController.GoToYourChoices", "wait 1");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        game.Run("wait 1");
        Assert.Equal("YourChoice", SceneManager.GetActiveScene().name);
    }
}
