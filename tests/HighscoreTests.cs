/*
 * Runs the game against a local high-score server, or against none, and checks how game-over,
 * score submission and the high-score lists depend on it. Post writes records straight to the
 * server before the game starts, and the game's own requests reach the same server through the
 * proxy that GameTest sets. When no server is created, each request fails, and the tests expect a
 * lost game or the error popups.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HighscoreTests : GameTest
{
    // the lowest weekly score is the 8th record, 0 with fewer, int.MaxValue when the server fails;
    // scores of another difficulty never count
    [Theory]
    [InlineData(false, "", "GameOverLost")]
    [InlineData(true, "", "GameOverWon")]
    [InlineData(true, "30,30,30,30,30,30,30,5", "GameOverWon")]
    [InlineData(true, "30,30,30,30,30,30,30,30,5", "GameOverLost")]
    public void GameOverAfterPointsComparesWithTheLowestWeeklyScore(bool serverUp, string scores, string canvas)
    {
        if (serverUp)
        {
            server = new HighscoreServer(serverPort);
            // Eight records of 30 at difficulty 1. If they counted, every server-up case would
            // compare 10 points with 30 and lose.
            Enumerable.Range(0, 8).ToList().ForEach(i => Post("other", 30, 1));
            // With "30,30,30,30,30,30,30,5", the eighth record by descending score is 5, so 10
            // points win. With eight 30s before the 5, the eighth is 30, so 10 loses.
            scores.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(score => Post("someone", int.Parse(score), 0));
        }
        Start();
        BallScript[] balls = PlayUntilFrozen();
        // In the default easy mode, balls[0] is the single track ball and is worth 10 points.
        // balls[1] is a normal ball, so clicking it ends the round.
        Click(balls[0]);
        Run("wait 12.5");
        Click(balls[1]);
        Run("wait 0.1");

        Assert.Equal(new[] { "Game", canvas }, ActiveCanvases());
        // Each outcome canvas has its own points text.
        Text points = canvas == "GameOverWon" ? manager.wonPointsText : manager.lostPointsText;
        Assert.Equal("10", points.text);
        Assert.Contains(canvas == "GameOverWon" ? "sound: won" : "sound: lost", output.ToString());
    }

    [Fact]
    public void SubmittedScoresShowInBothListsByScoreAndDifficulty()
    {
        // Carol's 99 is at difficulty 1, so it never shows in the easy lists, and bob's 50 comes
        // first there.
        server = new HighscoreServer(serverPort);
        Post("bob", 50, 0);
        Post("carol", 99, 1);
        Start();
        Run("press showSubmitWindow");
        Assert.Equal(new[] { "Game", "MainMenu", "SubmitScore" }, ActiveCanvases());
        // Nothing has been played yet, so the score offered for submission is 0.
        Assert.Equal("0", manager.submitScoreText.text);
        Assert.Equal("| easy mode", manager.submitGameModeText.text);
        Assert.True(manager.userName.transform.parent.gameObject.GetComponent<InputField>().isFocused);

        // With no name typed, the submit window stays open.
        Run("press submitScore", "wait 0.5");
        Assert.Equal(new[] { "Game", "MainMenu", "SubmitScore" }, ActiveCanvases());

        // Once a name is typed, the submission goes through and the high-score lists replace the
        // menu.
        Run("type alice", "press submitScore", "wait 0.5");
        Assert.Equal(new[] { "Game", "HighscoreList" }, ActiveCanvases());
        Assert.Equal("| easy mode", manager.highscoresModeText.text);
        // Bob's 50 is above alice's 0 because the server orders by descending score.
        Assert.Equal(new[] { "bob", "alice", "anonymous" }, manager.allTimeNames.Take(3).Select(t => t.text));
        Assert.Equal(new[] { "50", "0", "0" }, manager.allTimeScores.Take(3).Select(t => t.text));
        Assert.Equal(new[] { "bob", "alice", "anonymous" }, manager.weeklyNames.Take(3).Select(t => t.text));

        Run("press closeHighScoreWindow");
        Assert.Equal(new[] { "Game", "MainMenu" }, ActiveCanvases());
    }

    [Fact]
    public void AStoppedServerShowsTheErrorPopups()
    {
        // No server is created here, so nothing listens on the proxy port and every request the
        // game makes fails.
        Start();
        Run("press showSubmitWindow", "type alice", "press submitScore", "wait 0.1");
        Assert.True(manager.errorPopup.activeInHierarchy);
        Run("press hideErrorPopup");
        Assert.False(manager.errorPopup.activeInHierarchy);

        // Opening the lists makes a second request, and its failure shows the second popup.
        Run("press closeHighScoreWindow", "press showHighScoresButtonClicked", "wait 0.1");
        Assert.True(manager.errorPopup2.activeInHierarchy);
        Run("press hideErrorPopup2");
        Assert.False(manager.errorPopup2.activeInHierarchy);
    }

    private static void Post(string name, int score, int diff)
    {
        // Lowercase hex MD5 of name, score and the shared key, which the server recomputes and
        // compares without regard to case.
        string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(name + score + "YOUR_SECRET_KEY"))).ToLower();
        // A rejected hash gives a 403 and so a non-null error, which fails the test at this point.
        Assert.Null(new WWW($"http://highscores.example/addscore.php?name={name}&score={score}&diff={diff}&hash={hash}").error);
    }
}
