/*
 * Checks the YourChoice list screen through the Game harness: each test plays rounds or waits,
 * opens the screen from the menu, then reads the built rows, the background sprite, the camera
 * colour, animator states and the active scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// YourChoice: rounds played first, then the menu's GoToYourChoices, as a player would.
/// </summary>
public class ChoiceTests
{
    /// <summary>
    /// Returns to the menu first so the button can be clicked, then lets three seconds of game time
    /// pass before anything is read.
    /// </summary>
    private static void OpenYourChoices(Game game)
    {
        game.BackToMenu();
        game.Run("click MenuController.GoToYourChoices", "wait 3");
    }

    /// <summary>
    /// One string per row under ContentParent: the text of the Text at the given index among the
    /// row's child Texts; index 0 is read as the uppercased name and index 2 as the vote share.
    /// </summary>
    private static string[] Rows(Game game, int text)
    {
        return game.Find<PlayerChoicesController>().ContentParent.Cast<Transform>().Select(row => row.GetComponentsInChildren<Text>()[text].text).ToArray();
    }

    [Fact]
    public void TheHeartsListInAlternatingRowsWithCutNamesAndShares()
    {
        using Game game = new Game();
        game.Play();
        for (int i = 0; i < 6; i++)
            game.Vote("swipe left");
        OpenYourChoices(game);

        PlayerChoicesController list = game.Find<PlayerChoicesController>();
        Person[] hearts = Resources.Load<SavedData>("WaifuData").hearts.ToArray();
        // Only the person with ID 4 is expected cut short to "ROSALIND VELL..."; every other name
        // appears whole in upper case.
        Assert.Equal(hearts.Select(p => p.ID == 4 ? "ROSALIND VELL..." : p.FULL_NAME.ToUpper()), Rows(game, 0));
        // Share is the rounded percentage of waifu_votes in total_votes, e.g. 37 of 80 gives 46.25
        // and shows "46".
        Assert.Equal(hearts.Select(p => Mathf.RoundToInt(100f * p.waifu_votes / p.total_votes).ToString()), Rows(game, 2));
        // The shade is taken from between the first '_' and '(' of the row's name, so a name like
        // "Row_Dark(Clone)" gives "Dark"; shades must alternate, starting with Dark.
        Assert.Equal(new[] { "Dark", "Light", "Dark", "Light", "Dark", "Light" }, list.ContentParent.Cast<Transform>().Select(row => row.gameObject.name.Split('_', '(')[1]));
        Assert.Equal(180, ((RectTransform)list.ContentParent).sizeDelta.y);
        Assert.Equal(1, list.ScrollRect.verticalNormalizedPosition);
        Assert.Same(list.backgrounds[0], list.spriteRenderer.sprite);

        // GetPixelBilinear takes UV coordinates, so (1, 1) samples the texture's top-right corner.
        Color background = list.backgrounds[0].texture.GetPixelBilinear(1, 1);
        Color theme = SingletonScriptableObject<Preferences>.Instance.colorTheme;
        Color camera = GameObject.Find("Main Camera").GetComponent<Camera>().backgroundColor;
        // InRange needs low no higher than high, so these lines also assume the theme is no redder
        // and no less green than that pixel; the camera colour must lie between the two.
        Assert.InRange(camera.r, theme.r, background.r);
        Assert.InRange(camera.g, background.g, theme.g);
    }

    [Fact]
    public void SwitchesShowTheOtherListsAndTheTriggerReachesTheAnimator()
    {
        using Game game = new Game();
        game.Play();
        // Waifu round: left, right, left gives two hearts and one heart-broke; Play(false) then
        // starts a husbando round with a single left swipe, leaving that round no heart-brokes.
        game.Vote("swipe left");
        game.Vote("swipe right");
        game.Vote("swipe left");
        game.BackToMenu();
        game.Play(false);
        game.Vote("swipe left");
        OpenYourChoices(game);
        PlayerChoicesController list = game.Find<PlayerChoicesController>();
        SavedData waifus = Resources.Load<SavedData>("WaifuData"), husbandos = Resources.Load<SavedData>("HusbandoData");
        Assert.Equal(2, Rows(game, 0).Length);

        // Each switch flips one axis, waifu/husbando or heart/heart-broke, and the sprite follows:
        // index 2 for husbando hearts, 3 for husbando heart-brokes, 1 for waifu heart-brokes.
        game.Run("click PlayerChoicesController.SetIsWaifu false", "wait 1");
        Assert.Equal(new[] { husbandos.hearts[0].FULL_NAME.ToUpper() }, Rows(game, 0));
        Assert.Same(list.backgrounds[2], list.spriteRenderer.sprite);
        game.Run("click PlayerChoicesController.SetIsHeart false", "wait 1");
        Assert.Empty(Rows(game, 0));
        Assert.Same(list.backgrounds[3], list.spriteRenderer.sprite);
        game.Run("click PlayerChoicesController.SetIsWaifu true", "wait 1");
        Assert.Equal(new[] { waifus.heartBrokes[0].FULL_NAME.ToUpper() }, Rows(game, 0));
        Assert.Same(list.backgrounds[1], list.spriteRenderer.sprite);

        game.Run("click PlayerChoicesController.SetAnimatorTrigger Husbando");
        Assert.Equal("Husbando", game.Screen("animator InterfaceAnimator"));
    }

    [Fact]
    public void BackShowsAHintThatHidesAndASecondBackReturnsToTheMenu()
    {
        using Game game = new Game();
        // The first Escape on this screen only shows the return hint, which is off again three
        // seconds later.
        game.Run("wait 3", "click MenuController.GoToYourChoices", "wait 4", "key Escape");
        Assert.Equal("Tap To Return On", game.Screen("animator TapToReturnAnimator"));
        game.Run("wait 3");
        Assert.Equal("Tap To Return Off", game.Screen("animator TapToReturnAnimator"));
        // After two more Escapes the scene is still YourChoice three seconds on, and MainScene
        // half a second after that.
        game.Run("key Escape", "key Escape", "wait 3");
        Assert.Equal("YourChoice", SceneManager.GetActiveScene().name);
        game.Run("wait 0.5");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
    }
}
