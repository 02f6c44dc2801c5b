/*
 * Drives matches against the computer through Play's text commands. It then steps Play.Session
 * frame by frame, watching rigidbody velocities, to catch the moment the bot's striker or a struck
 * piece starts to move.
 */
using Carrom;
using UnityEngine;
using Xunit;

public class BotMatchTests
{
    [Fact]
    public void BotPlaysItsTurnAndHandsItBack()
    {
        Play play = new Play().Do("click PlayComputer", "wait 5.5", "press 0 -1.385", "move 0 -2.1", "release", "wait 4");
        Assert.Equal(Play.Manager.RemotePlayerID, Play.Manager.CurrentPlayerTurn);
        Striker bot = Play.Manager.Striker2.GetComponent<Striker>();
        Assert.False(bot.StrikerShot);

        // The person can't shoot the bot's striker.
        play.Do("press 0 1.385", "move 0 2", "release");
        // A zero velocity after the press on the bot's striker spot shows the person's drag had no
        // effect on it.
        Assert.Equal(Vector3.zero, bot._Rigidbody.velocity);

        float waited = 0f;
        // This caps the wait at 5 seconds of frames (5 / Session.FrameTime steps) and stops on the
        // first frame the bot's striker moves.
        for (; waited < 5f && bot._Rigidbody.velocity == Vector3.zero; waited += Session.FrameTime)
            play.Session.Step();
        Assert.True(waited < 5f);
        Assert.NotEqual(0f, bot.transform.eulerAngles.z);

        // Each own piece it pockets gives the bot another shot, as the rule says.
        for (waited = 0f; waited < 60f && Play.Manager.CurrentPlayerTurn != Play.Manager.LocalPlayerID; waited += Session.FrameTime)
            play.Session.Step();
        Assert.Equal(Play.Manager.LocalPlayerID, Play.Manager.CurrentPlayerTurn);
        Assert.Contains("piece Striker1 0 -1.39", play.Screen);
    }

    [Fact]
    public void BotStrikesAPieceWithAClearLineToAPocket()
    {
        Play play = new Play().Do("click PlayComputer", "wait 5.5");
        GameObject piece = Play.Piece("Black1");
        // Black1 is put at (-2, -1), away from the group the other pieces start in.
        piece.transform.position = new Vector3(-2f, -1f, 0f);
        play.Do("press 0 -1.385", "move 0 -1.085", "release");

        for (float waited = 0f; waited < 15f && piece.GetComponent<Rigidbody>().velocity == Vector3.zero; waited += Session.FrameTime)
            play.Session.Step();
        // The check runs on the first frame Black1 moves, so a gap under 0.4 means the bot's
        // striker is touching it.
        Assert.InRange(Vector3.Distance(Play.Manager.Striker2.transform.position, piece.transform.position), 0f, 0.4f);
    }
}
