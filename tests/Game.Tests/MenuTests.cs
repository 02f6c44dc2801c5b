/*
 * Checks the main menu with no connection. Both online buttons raise the connection-error popup,
 * and each click also writes "sound ButtonClick" to Output.
 */
using Xunit;

public class MenuTests
{
    [Fact]
    public void PopupShowsItsTextUntilClosedAndButtonsClick()
    {
        Play play = new Play().Do("click CreateLobby");
        Assert.Contains("text PopupText: There was an error connecting to the internet.  Please try again later.", play.Screen);
        Assert.Contains("sound ButtonClick\n", play.Output.ToString());
        // Output is cleared here, so the exact match below proves closing the popup made just one
        // click sound.
        play.Output.GetStringBuilder().Clear();

        play.Do("click ClosePopup");

        Assert.DoesNotContain("PopupText", play.Screen);
        Assert.Equal("sound ButtonClick\n", play.Output.ToString());
    }

    [Fact]
    public void SearchingWithNoConnectionKeepsTheMainMenu()
    {
        const string popup = "text PopupText: There was an error connecting to the internet.";
        Play play = new Play().Do("click PlayOnline");
        Assert.Contains(popup, play.Screen);

        // A typed lobby code is not enough: joining still fails with the same popup.
        play.Do("click ClosePopup", "type LobbyCode 4321", "click JoinLobby");
        Assert.Contains(popup, play.Screen);
        Assert.DoesNotContain("Searching...", play.Screen);

        play.Do("click ClosePopup");
        // The full menu, in order, must come back with the typed code 4321 still in the field.
        Assert.Contains("button PlayOnline\nbutton CreateLobby\nbutton JoinLobby\nfield LobbyCode: 4321\nbutton PlayComputer\nbutton PlayLocal\n", play.Screen);
        Assert.DoesNotContain("Searching...", play.Screen);
    }
}
