/// <summary>
/// Remembers the mode the next match is played in; the menu and matchmaking set it, and
/// CarromManager reads it when the match scene starts.
/// </summary>
public class GameManager
{
    public static EGameType GameType { get; private set; }

    public static void SetGameType(EGameType gameType)
    {
        GameType = gameType;
    }
}
