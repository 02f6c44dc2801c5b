/*
 * Exercises the pause menu in a local match. Results are checked on the screen, in the Output log
 * (sound and vibrate lines) and in PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pause menu, its settings, and leaving a match.</summary>
public class PauseMenuTests
{
    [Fact]
    public void PauseOpensPanelAndResumeClosesItWithClicks()
    {
        Play play = Play.Local().Do("click Pause");
        Assert.Contains("text PauseTitle: Paused", play.Screen);
        Assert.Contains("slider Music 100", play.Screen);

        play.Do("click Resume");

        Assert.DoesNotContain("PauseTitle", play.Screen);
        // Output is not cleared in this test, so the count of 3 includes every click made since
        // the Play began.
        Assert.Equal(3, play.Output.ToString().Split('\n').Count(line => line == "sound ButtonClick"));
    }

    [Fact]
    public void MusicVolumeIsKeptForTheMenuAndTheNextMatch()
    {
        // A music level of 40 plays the menu music at volume 0.4 and is stored under "gamesound".
        Play play = Play.Local().Do("click Pause", "set Music 40", "click Leave", "click ConfirmLeave", "wait 0.5");
        Assert.Contains("sound MenuMusic at 0.4\n", play.Output.ToString());
        Assert.Equal(40, PlayerPrefs.GetInt("gamesound"));

        play.Do("click PlayLocal", "wait 1", "click Pause");

        // The next match's pause menu reads the stored level back.
        Assert.Contains("slider Music 40", play.Screen);
    }

    [Fact]
    public void SfxAtZeroSilencesMatchSounds()
    {
        Play play = Play.Local().Do("click Pause", "set SFX 0", "click Resume");
        // Clearing Output after the settings clicks means any sound line found below came from the
        // shot.
        play.Output.GetStringBuilder().Clear();

        play.Do("press 0 -1.385", "move 0 -2.1", "release", "wait 5");

        Assert.DoesNotContain("sound", play.Output.ToString());
    }

    [Fact]
    public void VibrationButtonSwitchesVibrationOffAndOn()
    {
        Play play = Play.Local().Do("click Pause", "click Vibration");
        Assert.Contains("text VibrationStatus: Off", play.Screen);
        play.Output.GetStringBuilder().Clear();
        // VibrateDevice is called directly, so only the setting decides whether a "vibrate" line
        // is written.
        Play.Manager.VibrateDevice();
        Assert.DoesNotContain("vibrate", play.Output.ToString());

        play.Do("click Vibration");
        Play.Manager.VibrateDevice();

        Assert.Contains("text VibrationStatus: On", play.Screen);
        Assert.Contains("vibrate\n", play.Output.ToString());
    }

    [Fact]
    public void LeaveAsksFirstAndConfirmBringsBackMenuAndMusic()
    {
        Play play = Play.Local().Do("click Pause", "click Leave");
        // Output is cleared here so the last check sees only what followed the confirmation.
        play.Output.GetStringBuilder().Clear();
        Assert.Contains("text LeaveWarningText: Leave the match?", play.Screen);

        play.Do("click DenyLeave");
        Assert.DoesNotContain("LeaveWarningText", play.Screen);
        Assert.Contains("piece Queen", play.Screen);

        play.Do("click Leave", "click ConfirmLeave", "wait 0.5");

        // The trailing space makes this match any piece line, so no piece may remain after
        // leaving.
        Assert.DoesNotContain("piece ", play.Screen);
        Assert.Contains("button PlayLocal", play.Screen);
        // The newline right after MenuMusic means the line has no "at" volume part, unlike the 0.4
        // line written after the music level was changed.
        Assert.Contains("sound MenuMusic\n", play.Output.ToString());
    }
}
