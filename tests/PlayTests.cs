/*
 * Plays rounds through Game from the menu into PlayScene and checks three things: the shown texts
 * and animator states, the loaded SavedData assets, and the counts the vote server reports over
 * HTTP. Current reads the round's private current person, so tests compare against whoever was
 * drawn rather than a fixed person. Several checks use Assert.Same across separate Resources.Load
 * calls, so they rely on each load returning the same asset object that the round changes.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// PlayScene: menu, mode, then the round, driven through the Player as a player would.
/// </summary>
public class PlayTests
{
    private static SavedData waifus
    {
        get { return Resources.Load<SavedData>("WaifuData"); }
    }

    private static Person Current(Game game)
    {
        // Reads the private currentPerson field of the scene's WaifuOrLaifu by reflection. The
        // lookup fails if that field is renamed or no round object exists.
        return (Person)typeof(WaifuOrLaifu).GetField("currentPerson", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.Find<WaifuOrLaifu>());
    }

    /// <summary>
    /// The counts that the server stand-in holds for a person.
    /// </summary>
    private static string ServerCounts(Game game, int id)
    {
        // Fetches /statistics synchronously and cuts out the JSON object for this id. The comma
        // after the id keeps id 1 from matching an object whose id is 12. An empty string comes
        // back when nothing matches.
        return Regex.Match(new WWW("http://127.0.0.1:" + game.port + "/statistics").text, "\\{\"id\":" + id + ",[^}]*\\}").Value;
    }

    private static string Counts(int id, int total, int waifu)
    {
        // Builds the exact text the server returns, so the comparison depends on this field order
        // and on there being no spaces.
        return "{\"id\":" + id + ",\"total_votes\":" + total + ",\"waifu_votes\":" + waifu + "}";
    }

    [Fact]
    public void SavedAnswersLoadAndServerCountsMergeByIdAndAreSaved()
    {
        using Game game = new Game();
        game.Play();
        // Person 1 reads 130 and 95 here but 120 and 90 when the server is down, so these are the
        // server's counts merged over the stored ones.
        Person alice = waifus.persons.Single(p => p.ID == 1);
        Assert.Equal(130, alice.total_votes);
        Assert.Equal(95, alice.waifu_votes);
        Assert.True(File.Exists(Path.Combine(game.data, "WaifuData.json")));

        int picked = Current(game).ID;
        game.Vote("swipe left");
        using Game again = game.Restart();
        // The restarted game on the same folder loads the saved answers: the swiped person is the
        // only heart, and one answer is counted.
        Assert.Contains("Loading Data Complete", again.Play());
        Assert.Equal(picked, Assert.Single(waifus.hearts).ID);
        Assert.Equal(1, waifus.totalAnswered);
    }

    [Fact]
    public void AnUnansweredPersonShowsInTheLanguageWithHerColoursAndTheTutorial()
    {
        using Game game = new Game(language: SystemLanguage.Russian);
        game.Play();
        game.Run("wait 2");
        Person person = Current(game);
        WaifuOrLaifu round = game.Find<WaifuOrLaifu>();
        Assert.Equal(person.FULL_NAME.ToUpper(), game.Screen("text _personName_text"));
        Assert.Matches("^[А-ЯЁ ]+$", game.Screen("text _personName_text"));
        Assert.Equal("Main Screen", game.Screen("animator InGameAnimator"));
        Assert.Equal("Tutorial Start", game.Screen("animator TutorialAnimator"));
        Assert.StartsWith("ВЛЕВО - WAIFU", game.Screen("text _Tutorial"));

        // The background takes the art's pixel sampled at UV (1, 1). The statistics panel keeps
        // that colour's red, green and blue with a fixed alpha. The name and filler use the
        // person's own text colour.
        Color art = round._imageRenderer.sprite.texture.GetPixelBilinear(1, 1);
        Assert.Equal(art, GameObject.Find("Main Camera").GetComponent<Camera>().backgroundColor);
        Assert.Equal(new Color(art.r, art.g, art.b, 0.8627f), round._statisticsScreen.color);
        Assert.Equal(person.textColor, round._personName_text.color);
        Assert.Equal(person.textColor, round._filler2.color);
    }

    [Fact]
    public void WithoutArtThePersonGetsTheFallbackColour()
    {
        // Copies the resources, skipping any path containing Female, so the round finds no sprite,
        // and points Resources.root at the copy. The finally block restores the root and deletes
        // the copy even when an assert fails.
        string copy = Directory.CreateTempSubdirectory().FullName;
        foreach (string file in Directory.GetFiles(Resources.root, "*", SearchOption.AllDirectories).Where(f => !f.Contains("Female")))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file.Replace(Resources.root, copy)));
            File.Copy(file, file.Replace(Resources.root, copy));
        }
        string original = Resources.root;
        Resources.root = copy;
        try
        {
            using Game game = new Game();
            game.Play();
            game.Run("wait 2");
            Assert.Null(game.Find<WaifuOrLaifu>()._imageRenderer.sprite);
            Assert.Equal(new Color(0.38039f, 0.415686f, 0.713725f), GameObject.Find("Main Camera").GetComponent<Camera>().backgroundColor);
        }
        finally
        {
            Resources.root = original;
            Directory.Delete(copy, true);
        }
    }

    [Fact]
    public void ALongEnoughSwipeLeftVotesWaifuAndRightVotesLaifu()
    {
        using Game game = new Game();
        game.Play();
        Person first = Current(game);
        // Counts are read before the vote because the statistics show them unchanged while the
        // server gets one more. For example, with 95 of 130, 100 * 95 / 130 = 73.08 shows as 73,
        // and the rejected side shows 27.
        int total = first.total_votes, waifu = first.waifu_votes;
        game.Run("swipe left", "wait 3.5");
        Assert.Equal("Statistics Screen", game.Screen("animator InGameAnimator"));
        Assert.Equal("Waifu", game.Screen("text _theChosenOneText"));
        Assert.Equal(Mathf.RoundToInt(100f * waifu / total).ToString(), game.Screen("text _theChosenOnePercent"));
        Assert.Equal(Mathf.RoundToInt(100f - 100f * waifu / total).ToString(), game.Screen("text _theRejectedOnePercent"));
        Assert.Equal(waifu.ToString(), game.Screen("text _votes1"));
        Assert.Equal((total - waifu).ToString(), game.Screen("text _votes2"));
        Assert.Equal(Counts(first.ID, total + 1, waifu + 1), ServerCounts(game, first.ID));
        // The answered person moves to the front of persons and into hearts. The saved JSON refers
        // to it by instance ID, and PlayerPrefs counts one answer.
        Assert.Same(first, waifus.persons[0]);
        Assert.Same(first, Assert.Single(waifus.hearts));
        Assert.Contains("\"hearts\":[{\"instanceID\":" + first.GetInstanceID() + "}]", File.ReadAllText(Path.Combine(game.data, "WaifuData.json")));
        Assert.Equal(1, PlayerPrefs.GetInt("WaifuDataAnswered"));

        game.Run("tap", "wait 2.5");
        Person second = Current(game);
        total = second.total_votes;
        waifu = second.waifu_votes;
        // Swipes of length 0.3 in either direction do not vote, so the round stays on the main
        // screen.
        game.Run("swipe right 0.3", "wait 2", "swipe left 0.3", "wait 2");
        Assert.Equal("Main Screen", game.Screen("animator InGameAnimator"));
        game.Run("swipe right", "wait 3.5");
        Assert.Equal("Laifu", game.Screen("text _theChosenOneText"));
        Assert.Equal((total - waifu).ToString(), game.Screen("text _votes1"));
        // A right swipe adds one to the total only and puts the second person ahead of the first
        // in persons.
        Assert.Equal(Counts(second.ID, total + 1, waifu), ServerCounts(game, second.ID));
        Assert.Same(second, Assert.Single(waifus.heartBrokes));
        Assert.Equal(new[] { second, first }, waifus.persons.Take(2));
    }

    [Fact]
    public void ATapAKeyOrASwipeOnTheStatisticsBringsTheNextPerson()
    {
        using Game game = new Game();
        game.Play();
        foreach (string next in new[] { "tap", "key Space", "swipe right" })
        {
            Person shown = Current(game);
            // Each way of leaving the statistics first plays the loading state, then shows a
            // different person within two more seconds.
            game.Run("swipe left", "wait 1.5", next, "wait 0.5");
            Assert.Equal("Loading", game.Screen("animator InGameAnimator"));
            game.Run("wait 2");
            Assert.Equal("Main Screen", game.Screen("animator InGameAnimator"));
            Assert.NotSame(shown, Current(game));
        }
        Assert.Equal(3, waifus.hearts.Count);
    }

    [Fact]
    public void SkipMovesOnWithoutAVote()
    {
        using Game game = new Game();
        game.Play();
        Person skipped = Current(game);
        game.Run("click WaifuOrLaifu.SkipPerson", "wait 2.5");
        Assert.NotSame(skipped, Current(game));
        // A skip leaves both answer lists empty and the server's counts as they were, with the
        // skipped person at the front of persons.
        Assert.Same(skipped, waifus.persons[0]);
        Assert.Empty(waifus.hearts);
        Assert.Empty(waifus.heartBrokes);
        Assert.Equal(Counts(skipped.ID, skipped.total_votes, skipped.waifu_votes), ServerCounts(game, skipped.ID));
    }

    [Fact]
    public void WhenEveryoneIsAnsweredTheNoMoreScreenShows()
    {
        using Game game = new Game();
        game.Play();
        // Five votes still leave someone to show and the sixth ends the list, so this round holds
        // six persons, each answered once.
        for (int i = 0; i < 5; i++)
            game.Vote("swipe left");
        Assert.Equal("Main Screen", game.Screen("animator InGameAnimator"));
        game.Vote("swipe left");
        Assert.Equal("No More Waifus", game.Screen("animator InGameAnimator"));
        Assert.Equal("THERE ARE / NO WAIFUS LEFT", game.Screen("text _NoMore"));
        Assert.Equal(6, waifus.hearts.Distinct().Count());
    }

    [Fact]
    public void HusbandoModePlaysTheHusbandos()
    {
        using Game game = new Game();
        // false selects husbando mode: the person comes from HusbandoData, the labels switch, and
        // a vote lands only in the husbando hearts.
        game.Play(false);
        SavedData husbandos = Resources.Load<SavedData>("HusbandoData");
        Assert.Contains(Current(game), husbandos.persons);
        Assert.Equal("HUSBANDO", game.Screen("text _waifu"));
        Assert.Equal("NO-NO-NO", game.Screen("text _laifu"));
        Assert.Equal("SWIPE LEFT FOR HUSBANDO / SWIPE RIGHT FOR NO-NO-NO", game.Screen("text _Tutorial"));
        Assert.Equal("THERE ARE / NO HUSBANDOS LEFT", game.Screen("text _NoMore"));
        Assert.NotNull(game.Find<WaifuOrLaifu>()._imageRenderer.sprite);

        game.Run("swipe left", "wait 2");
        Assert.Equal("Husbando", game.Screen("text _theChosenOneText"));
        Assert.Equal("No-no-no", game.Screen("text _theRejectedOneText"));
        Assert.Single(husbandos.hearts);
        Assert.Empty(waifus.hearts);
    }

    [Fact]
    public void ResetInSettingsClearsTheAnswersOnTheNextRound()
    {
        using Game game = new Game();
        game.Play();
        game.Vote("swipe left");
        game.BackToMenu();
        // Reset only sets a flag. The hearts remain until the next round starts, which clears
        // them, zeroes the answer count and lowers the flag.
        game.Run("click MenuController.GoToSettingsScreen", "wait 4", "click MenuController.ResetAnswers", "key Escape", "wait 4");
        Assert.Single(waifus.hearts);
        game.Play();
        Assert.Empty(waifus.hearts);
        Assert.Equal(0, waifus.totalAnswered);
        Assert.False(SingletonScriptableObject<Preferences>.Instance.isResetActivated);
    }

    [Fact]
    public void LicenceDetailsOpenAnyKeyClosesThemAndTheLinksOpen()
    {
        using Game game = new Game();
        game.Play();
        Material material = game.Find<WaifuOrLaifu>()._ImageLicenceDetails.material;
        // Opening the details raises the material's _Size to 1.2. A key press, here Space, closes
        // them and sets it back to 0, after which swiping still votes.
        game.Run("click WaifuOrLaifu.LicenceDetails true", "wait 1");
        Assert.Equal("Licence Details Open", game.Screen("animator InGameAnimator"));
        Assert.Equal(1.2f, material.GetFloat("_Size"));
        game.Run("key Space", "wait 1");
        Assert.Equal("Licence Details Close", game.Screen("animator InGameAnimator"));
        Assert.Equal(0, material.GetFloat("_Size"));

        string links = game.Run("click WaifuOrLaifu.CCBY_Do", "click WaifuOrLaifu.OpenSourceLink");
        Assert.Contains("OpenURL https://creativecommons.org/licenses/by/4.0/", links);
        Assert.Contains("OpenURL " + Current(game).sourceLink, links);
        game.Run("swipe left", "wait 2");
        Assert.Equal("Statistics Screen", game.Screen("animator InGameAnimator"));
    }

    [Fact]
    public void BackShowsTheReturnTabAndASecondBackReturnsToTheMenu()
    {
        using Game game = new Game();
        game.Play();
        game.Run("key Escape");
        Assert.Equal("Tap To Return On", game.Screen("animator InGameAnimator"));
        game.Run("wait 3.5");
        Assert.Equal("Tap To Return Off", game.Screen("animator InGameAnimator"));
        // After the tab hides, one Escape shows it again and the second leaves the round,
        // destroying the banner. PlayScene stays active for 2.5 seconds, and MainScene follows
        // within one more.
        Assert.Contains("[ads] banner destroyed", game.Run("key Escape", "key Escape", "wait 2.5"));
        Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
        game.Run("wait 1");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BannerLiftsTheFooterOnceAndAnInterstitialFollowsFiveStatistics()
    {
        using Game game = new Game();
        Assert.Contains("[ads] banner shown", game.Play());
        // With a banner the footer sits at -840 and the back tab at -760. Without ads the footer
        // stays at -900.
        Assert.Equal(-840, GameObject.Find("_footer").transform.localPosition.y);
        Assert.Equal(-760, GameObject.Find("_BackTab").transform.localPosition.y);
        // Four votes bring no interstitial, and the fifth statistics screen shows one.
        string log = string.Concat(Enumerable.Range(0, 4).Select(i => game.Vote("swipe left")));
        Assert.DoesNotContain("interstitial", log);
        Assert.Contains("[ads] interstitial shown", game.Vote("swipe left"));

        using Game paid = new Game();
        // NO_ADS is set on the shared preferences after the second Game starts but before its
        // round, and no ad message appears through the round and five votes.
        SingletonScriptableObject<Preferences>.Instance.NO_ADS = true;
        log = paid.Play() + string.Concat(Enumerable.Range(0, 5).Select(i => paid.Vote("swipe left")));
        Assert.DoesNotContain("[ads]", log);
        Assert.Equal(-900, GameObject.Find("_footer").transform.localPosition.y);
    }

    [Fact]
    public void WithTheServerDownTheErrorsAreLoggedAndStoredCountsStay()
    {
        using Game game = new Game(serverUp: false);
        // With no server, the load logs the error and person 1 keeps the stored 120 and 90. The
        // vote logs another error, but the percentage uses the local counts and the heart is still
        // stored.
        Assert.Contains("WWW Error: Connection refused", game.Play());
        Person alice = waifus.persons.Single(p => p.ID == 1);
        Assert.Equal(120, alice.total_votes);
        Assert.Equal(90, alice.waifu_votes);
        Person shown = Current(game);
        Assert.Contains("Connection refused", game.Run("swipe left", "wait 3.5"));
        Assert.Equal(Mathf.RoundToInt(100f * shown.waifu_votes / shown.total_votes).ToString(), game.Screen("text _theChosenOnePercent"));
        Assert.Same(shown, Assert.Single(waifus.hearts));
    }
}
