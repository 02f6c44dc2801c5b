/*
 * Plays local matches through Play, where pieces are dropped straight into a pocket and each turn
 * ends with a soft QuietShot. The tests then read the fader message, the screen dump and the
 * manager's turn and queen owner. Each test starts from its own Play.Local, so its state comes
 * only from its chain of steps. The tests treat the White pieces as the local player's own and the
 * Black pieces as the opponent's.
 */
using Xunit;

/// <summary>The rule branches of CarromManager.OnTurnCompleted: queen and cover, fouls, winning.</summary>
public class TurnRuleTests
{
    [Fact]
    public void QueenBeforeAnyOwnPieceGoesBackAndTurnPasses()
    {
        // The queen goes in on the very first shot, before any white piece.
        Play play = Play.Local().Pocket("Queen").QuietShot();

        Assert.Equal("Cannot pocket queen without pocketing any pucks.", Play.Message);
        Assert.Contains("piece Queen ", play.Screen);
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
    }

    [Fact]
    public void QueenCoveredNextShotBelongsToPlayer()
    {
        // White1 goes in on the first shot and the queen on the second, so a cover is still owed
        // and the local player keeps the turn.
        Play play = Play.Local().Pocket("White1").QuietShot().Pocket("Queen").QuietShot();
        Assert.Equal("Pocket a cover to secure the queen.", Play.Message);
        Assert.Equal(Play.Manager.LocalPlayerID, Play.Manager.CurrentPlayerTurn);
        Assert.DoesNotContain("LocalPlayerQueen", play.Screen);

        // The cover is a white piece pocketed on the very next shot.
        play.Pocket("White2").QuietShot();

        Assert.Equal("Queen was pocketed.", Play.Message);
        Assert.Equal(Play.Manager.LocalPlayerID, Play.Manager.QueenOwner);
        Assert.Contains("text LocalPlayerQueen: Queen", play.Screen);
        Assert.DoesNotContain("RemotePlayerQueen", play.Screen);
        Assert.Equal(Play.Manager.LocalPlayerID, Play.Manager.CurrentPlayerTurn);
    }

    [Fact]
    public void QueenNotCoveredGoesBackToBoard()
    {
        // The third shot pockets nothing, so the owed cover is missed.
        Play play = Play.Local().Pocket("White1").QuietShot().Pocket("Queen").QuietShot().QuietShot();

        Assert.Equal("Queen was not pocketed.", Play.Message);
        Assert.Contains("piece Queen ", play.Screen);
        Assert.Equal("", Play.Manager.QueenOwner);
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
    }

    [Fact]
    public void LastPiecesWhileQueenOnBoardIsInvalidCover()
    {
        // All nine whites go in on one shot while the queen is still on the board.
        Play play = Play.Local().Pocket("White1", "White2", "White3", "White4", "White5", "White6", "White7", "White8", "White9").QuietShot();

        Assert.Equal("Invalid Cover Turn", Play.Message);
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
    }

    [Fact]
    public void LastPiecesAfterCoveredQueenWinsAndHomeStartsAgain()
    {
        // The queen is covered with White2, so the last seven whites end the match.
        Play play = Play.Local().Pocket("White1").QuietShot().Pocket("Queen").QuietShot().Pocket("White2").QuietShot()
            .Pocket("White3", "White4", "White5", "White6", "White7", "White8", "White9").QuietShot();

        Assert.Contains("text WinnerName: Player 1", play.Screen);
        Assert.Contains("text WinnerResult: 1st", play.Screen);
        Assert.Contains("text LoserName: Player 2", play.Screen);

        // Home clears the board, and a new match must start again at zero score.
        play.Do("click Home", "wait 0.5");
        Assert.Contains("button PlayLocal", play.Screen);
        Assert.DoesNotContain("piece ", play.Screen);

        play.Do("click PlayLocal", "wait 5.5");
        Assert.Contains("piece White1 ", play.Screen);
        Assert.Contains("text LocalPlayerScore: 0", play.Screen);
    }

    [Fact]
    public void PocketingOpponentsLastPieceAfterQueenIsGoneLosesTheMatch()
    {
        // The local player covers the queen, then pockets all nine black pieces.
        Play play = Play.Local().Pocket("White1").QuietShot().Pocket("Queen").QuietShot().Pocket("White2").QuietShot()
            .Pocket("Black1", "Black2", "Black3", "Black4", "Black5", "Black6", "Black7", "Black8", "Black9").QuietShot();

        Assert.Contains("text WinnerName: Player 2", play.Screen);
    }
}
