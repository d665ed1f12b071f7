/*
 * Checks the main menu after start: the balls, the canvas and wall fitting for a screen size, and
 * the music, difficulty and rate settings. PlayerPrefs keeps those settings across a second Start
 * in the same test. A repeated Start reloads the scene on the same PlayerPrefs file, which is how
 * a restart is tested here.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartShowsTheMainMenuWithMovingBalls()
    {
        Start();

        Assert.Equal(new[] { "Game", "MainMenu" }, ActiveCanvases());
        // Easy is the default: four normal balls and one track ball, with the easy button on its
        // on sprite.
        Assert.Equal(4, Balls("ball_normal").Length);
        BallScript track = Assert.Single(Balls("ball_track"));
        Assert.Equal("easy_on", SpriteOf(manager.emhButtons[0].transform));
        Vector2 before = track.transform.anchoredPosition;
        // The menu balls move within a tenth of a second.
        Run("wait 0.1");
        Assert.NotEqual(before, track.transform.anchoredPosition);
    }

    /// <summary>
    /// 2560×1080 is wider than 16:9 and gets match 1 (height). 1080×1440 is taller and gets 0
    /// (width).
    /// </summary>
    [Theory]
    [InlineData(2560, 1080, 1)]
    [InlineData(1080, 1440, 0)]
    public void ScreenFittingFollowsTheScreenSize(int width, int height, float match)
    {
        Screen.width = width;
        Screen.height = height;
        Start();

        Assert.Equal(match, manager.canvases[0].GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
        // The background scale is 4/3 for both sizes, checked to 4 decimal places.
        Assert.Equal(4f / 3, manager.background.transform.localScale.x, 4);
        BoxCollider2D[] walls = UnityEngine.Object.FindObjectsOfType<ResponsiveScript>()[0].walls;
        // The walls sit 40 past each edge: for 2560×1080, walls[0] is at y 580 and walls[3] at x
        // -1320.
        Assert.Equal(height / 2 + 40, walls[0].offset.y);
        Assert.Equal(-width / 2 - 40, walls[3].offset.x);
    }

    [Fact]
    public void MusicButtonTurnsBothVolumesAndHoldsAfterARestart()
    {
        // The music setting survives the restart: both sources stay at volume 0, also once a round
        // is playing. Pressing again sets both to 1 and shows music_on.
        Start();
        Run("press musicButtonClicked");
        Start();

        AudioSource[] sources = manager.GetComponents<AudioSource>();
        Assert.Equal("music_off", SpriteOf(manager.musicButton));
        Assert.Equal(new[] { 0f, 0f }, new[] { sources[0].volume, sources[1].volume });
        Run("press playButtonClicked", "wait 0.5");
        Assert.Equal(0f, sources[0].volume);
        Run("press musicButtonClicked");
        Assert.Equal("music_on", SpriteOf(manager.musicButton));
        Assert.Equal(new[] { 1f, 1f }, new[] { sources[0].volume, sources[1].volume });
    }

    [Fact]
    public void DifficultySetsTrackBallsSpeedAndHoldsAfterARestart()
    {
        Start();
        float easySpeed = manager.ballSpeed;
        // Hard gives three track balls and a lower ballSpeed than easy, and switches the easy
        // button to its off sprite.
        Run("press hardButtonClicked");

        Assert.Equal(3, Balls("ball_track").Length);
        Assert.Equal("hard_on", SpriteOf(manager.emhButtons[2].transform));
        Assert.Equal("easy_off", SpriteOf(manager.emhButtons[0].transform));
        Assert.True(manager.ballSpeed < easySpeed);
        Run("press easyButtonClicked");
        Assert.Single(Balls("ball_track"));

        // The difficulty chosen last, hard, comes back after the restart.
        Run("press hardButtonClicked");
        Start();
        Assert.Equal(3, Balls("ball_track").Length);
    }

    [Fact]
    public void TutorialLeadsBackToTheMenuWithTheTrackBallMarked()
    {
        Start();
        Run("press tutorialButtonClicked");
        Assert.Equal(new[] { "Game", "Tutorial" }, ActiveCanvases());

        // initMainMenu returns from the tutorial with one track ball marked, as in easy mode.
        Run("press initMainMenu");
        Assert.Equal(new[] { "Game", "MainMenu" }, ActiveCanvases());
        Assert.Single(Balls("ball_track"));
    }

    [Fact]
    public void RatePopupShowsOnEveryTenthStartUntilRated()
    {
        // With StartedN set to 8, the first start shows no popup and the second one does.
        PlayerPrefs.SetInt("StartedN", 8);
        Start();
        Assert.False(manager.ratePopup.activeInHierarchy);
        Start();
        Assert.True(manager.ratePopup.activeInHierarchy);
        Run("press dismissButtonClicked");
        Assert.False(manager.ratePopup.activeInHierarchy);
        Start();
        Assert.False(manager.ratePopup.activeInHierarchy);

        // From 19, a start can show the popup again. After rateButtonClicked opens the store page
        // and hides it, a start from 29 shows nothing, so rating ends the popup.
        PlayerPrefs.SetInt("StartedN", 19);
        Start();
        Run("press rateButtonClicked");
        Assert.Contains("open URL: market://details?id=com.example.findball", output.ToString());
        Assert.False(manager.ratePopup.activeInHierarchy);
        PlayerPrefs.SetInt("StartedN", 29);
        Start();
        Assert.False(manager.ratePopup.activeInHierarchy);
    }
}
