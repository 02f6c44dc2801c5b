/*
 * Tests a two-person local match: the start-up text, a slider moving the striker, a shot and its
 * result, scoring, a foul, and a turn that times out. Each test drives Play with text commands,
 * then checks the printed screen and Play.Manager's turn state.
 */
using Carrom;
using UnityEngine;
using Xunit;

public class LocalMatchTests
{
    [Fact]
    public void PlayLocalLoadsMatchAndSliderMovesStriker()
    {
        // One second in, the start text shows and the menu's buttons are gone.
        Play play = new Play().Do("click PlayLocal", "wait 1");
        Assert.Contains("text StartingText: Get ready...", play.Screen);
        Assert.DoesNotContain("PlayLocal", play.Screen);

        // Another 4.5 seconds (5.5 in all, the same wait the bot tests use) gets past the start
        // text. Slider value 235 then puts Striker1 at x = 1.25.
        play.Do("wait 4.5", "drag Player1Slider 235");

        Assert.DoesNotContain("StartingText", play.Screen);
        Assert.Equal(1.25f, Play.Manager.Striker1.transform.position.x, 3);
        // The screen line names the slider the current player can drag, with its value.
        Assert.Contains("drag Player1Slider 235", play.Screen);
    }

    [Fact]
    public void ShotPushesPiecesWhichComeToRestAndTurnPassesToPlayer2()
    {
        Play play = Play.Local();
        Vector3 queen = Play.Piece("Queen").transform.position;

        // The press at (0, -1.385) lands on Striker1's resting spot. Pulling back to y = -2.1
        // shows power 0.76 before release.
        play.Do("press 0 -1.385", "move 0 -2.1");
        Assert.Contains("power Striker1 0.76", play.Screen);
        play.Do("release", "wait 6");

        Assert.NotEqual(queen, Play.Piece("Queen").transform.position);
        // Every piece still on the board must be at rest after the 6-second wait.
        foreach (Pucks piece in Play.Manager.PucksOnBoard)
            Assert.Equal(Vector3.zero, piece.GetComponent<Rigidbody>().velocity);
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
        Assert.Contains("drag Player2Slider", play.Screen);
        Assert.DoesNotContain("drag Player1Slider", play.Screen);
        // Player 2's striker rests at y = 1.39, mirroring Striker1's -1.39.
        Assert.Contains("piece Striker2 0 1.39", play.Screen);
    }

    [Fact]
    public void PocketingOwnPieceScoresAndKeepsTurn()
    {
        Play play = Play.Local().Pocket("White1").QuietShot();

        Assert.Equal(Play.Manager.LocalPlayerID, Play.Manager.CurrentPlayerTurn);
        Assert.Contains("text LocalPlayerScore: 1", play.Screen);
        // The trailing space restricts the check to White1 itself, not to names that begin with
        // it.
        Assert.DoesNotContain("piece White1 ", play.Screen);
    }

    [Fact]
    public void PocketingOnlyOpponentsPieceScoresForThemAndPassesTurn()
    {
        Play play = Play.Local().Pocket("Black1").QuietShot();

        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
        Assert.Contains("text RemotePlayerScore: 1", play.Screen);
    }

    [Fact]
    public void PocketedStrikerIsFoulThatReturnsAPieceAndPassesTurn()
    {
        Play play = Play.Local().Pocket("White1").QuietShot();
        Assert.Contains("text LocalPlayerScore: 1", play.Screen);

        // The slider at 235 puts the striker at x = 1.25, so the press at (1.25, -1.385) lands on
        // it. The foul takes the point back from 1 to 0 and returns White1 to the board.
        play.Do("drag Player1Slider 235", "press 1.25 -1.385", "move 0.65 -0.86", "release", "wait 6");

        Assert.Contains("text LocalPlayerScore: 0", play.Screen);
        Assert.Contains(Play.Piece("White1").GetComponent<Pucks>(), Play.Manager.PucksOnBoard);
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
    }

    [Fact]
    public void TurnLeftAloneIsSkipped()
    {
        // After 29 seconds it is still player 1's turn; 2.2 more seconds (31.2 in all) is enough
        // for the skip.
        Play play = Play.Local().Do("wait 29");
        Assert.Equal(Play.Manager.LocalPlayerID, Play.Manager.CurrentPlayerTurn);

        play.Do("wait 2.2");

        Assert.Contains("text FaderMessageText: Skipped Turn", play.Screen);
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
        Assert.Contains("drag Player2Slider", play.Screen);
    }
}
