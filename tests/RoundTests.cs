/*
 * Plays rounds by pressing buttons, waiting simulated seconds and clicking at ball positions. It
 * checks the countdown, the freeze, scoring, level-up, losing, the Escape window and collision
 * sounds. Balls are told apart by sprite name: ball_track marks the balls to find, and ball_found
 * and ball_wrong show the result of a click. Each test begins with Start on its own PlayerPrefs
 * file.
 */
using System;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void PlayCountsDownHidesTheTrackMarkAtT1AndFreezesAtZero()
    {
        Start();
        // A little over a second after play, the countdown from 10 reads 9.
        Run("press playButtonClicked", "wait 1.1");
        Assert.Equal(new[] { "Game", "GameUI" }, ActiveCanvases());
        Assert.Equal("9", manager.timeText.text);

        // The track mark is still shown 3.9 s after play and is gone by 4.1 s.
        Run("wait 2.8");
        Assert.Single(Balls("ball_track"));
        Run("wait 0.2");
        Assert.Empty(Balls("ball_track"));

        // At 10.1 s after play, the timer reads 0 and the balls stop: a position read then is
        // unchanged half a second later.
        Run("wait 6");
        Assert.Equal("0", manager.timeText.text);
        Vector2 frozen = Balls()[0].transform.anchoredPosition;
        Run("wait 0.5");
        Assert.Equal(frozen, Balls()[0].transform.anchoredPosition);
    }

    [Fact]
    public void FindingEveryTrackBallScoresAndLeadsToAFasterLevel()
    {
        Start();
        // Medium gives two track balls, which PlayUntilFrozen returns first, so track[0] and
        // track[1] both have to be found.
        Run("press mediumButtonClicked");
        float speed = manager.ballSpeed;
        BallScript[] track = PlayUntilFrozen();

        Click(track[0]);
        Assert.Equal("ball_found", SpriteOf(track[0]));
        Assert.Contains("sound: points", output.ToString());
        // The shown score reaches 10 some time after the click, within 3 s here.
        Run("wait 3");
        Assert.Equal("10", manager.scoreText.text);
        Assert.False(manager.levelPopup.activeInHierarchy);

        // Finding the last track ball shows the level-2 popup within half a second. The popup is
        // gone 2 s later, when the next round has begun with the balls moving and the timer back
        // at 10.
        Click(track[1]);
        Run("wait 0.5");
        Assert.True(manager.levelPopup.activeInHierarchy);
        Assert.Equal("2", manager.levelNumber.text);
        Run("wait 2");
        Assert.False(manager.levelPopup.activeInHierarchy);
        // Level 2 still has two track balls, but ballSpeed is higher than in level 1.
        Assert.Equal(2, Balls("ball_track").Length);
        Assert.True(manager.ballSpeed > speed);
        Assert.True(track[0].GetComponent<Rigidbody2D>().velocity.magnitude > 0);
        Assert.Equal("10", manager.timeText.text);
    }

    [Fact]
    public void AWrongBallRevealsTheTrackBallsAndLosesWithoutAServer()
    {
        Start();
        Run("press musicButtonClicked");
        BallScript[] balls = PlayUntilFrozen();

        // In easy mode, balls[0] is the only track ball, so balls[1] is a wrong pick: it turns
        // ball_wrong and the track ball shows as ball_found. The second click, on balls[2], plays
        // no second loss sound.
        Click(balls[1]);
        Click(balls[2]);
        Assert.Equal("ball_wrong", SpriteOf(balls[1]));
        Assert.Equal("ball_found", SpriteOf(balls[0]));
        Run("wait 0.1");
        Assert.Equal(new[] { "Game", "GameOverLost" }, ActiveCanvases());
        // No track ball was found, so the points are 0, shown with the easy mode name.
        Assert.Equal("0", manager.lostPointsText.text);
        Assert.Equal("| easy mode", manager.lostGameModeText.text);
        Assert.Single(output.ToString().Split(Environment.NewLine), "sound: lost");
        Assert.Equal(0f, manager.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void EscapeStopsTimeInTheQuitWindowAndQuitsFromTheMenu()
    {
        Start();
        // Escape during play opens the quit window and sets timeScale to 0. The engine then gives
        // deltaTime 0 and skips physics, so the timer text holds.
        Run("press playButtonClicked", "wait 1", "escape");
        Assert.Equal(new[] { "Game", "QuitingGame" }, ActiveCanvases());
        Assert.Equal(0, Time.timeScale);
        string time = manager.timeText.text;
        Run("wait 2");
        Assert.Equal(time, manager.timeText.text);

        // Continuing restores time, and the timer moves again.
        Run("press continueAfterQuitWindow", "wait 2");
        Assert.Equal(new[] { "Game", "GameUI" }, ActiveCanvases());
        Assert.NotEqual(time, manager.timeText.text);

        // From the quit window, closeHighScoreWindow leads to the main menu, where the balls move.
        // Escape pressed on the menu only requests quitting.
        Run("escape", "press closeHighScoreWindow");
        Assert.Equal(new[] { "Game", "MainMenu" }, ActiveCanvases());
        Vector2 before = Balls()[0].transform.anchoredPosition;
        Run("wait 0.1");
        Assert.NotEqual(before, Balls()[0].transform.anchoredPosition);
        Assert.False(Application.quitRequested);
        Run("escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void CollisionsPlayBallAndWallSounds()
    {
        Start();
        BallScript[] balls = Balls();
        // Balls 0 and 1 start at x -300 and 300, heading toward each other. The rest go to y 300,
        // moving up, at x 700 × (i − 3); for the five easy balls that gives -700, 0 and 700.
        Place(balls[0], -300, 0, 1, 0);
        Place(balls[1], 300, 0, -1, 0);
        for (int i = 2; i < balls.Length; i++)
        {
            Place(balls[i], 700 * (i - 3), 300, 0, 1);
        }
        // The sound names are matched by prefix only.
        Run("wait 0.5");
        Assert.Contains("sound: ball_vs_ball_", output.ToString());
        Assert.Contains("sound: ball_vs_wall_", output.ToString());
    }

    /// <summary>
    /// Sets position and velocity directly, with no round started; the balls already move on the
    /// main menu.
    /// </summary>
    private static void Place(BallScript ball, float x, float y, float dx, float dy)
    {
        ball.transform.anchoredPosition = new Vector2(x, y);
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(dx, dy);
    }
}
