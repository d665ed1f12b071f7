/// <summary>
/// Nine identifiers with implicit values zero through eight, Game first, Tutorial last.
/// </summary>
public enum CanvasID
{
    Game,
    MainMenu,
    GameUI,
    GameOverWon,
    GameOverLost,
    QuitingGame,
    SubmitScore,
    HighscoreList,
    Tutorial,
}
