/*
 * Checks that a fresh session, before any command, shows the connecting status, the five main menu
 * buttons and the lobby code field.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsConnectingStatusAndMainMenu()
    {
        string screen = new Play().Screen;

        Assert.Contains("text ConnectionStatus: Connecting to server...", screen);
        foreach (string button in new[] { "PlayOnline", "CreateLobby", "JoinLobby", "PlayComputer", "PlayLocal" })
            Assert.Contains("button " + button, screen);
        Assert.Contains("field LobbyCode: ", screen);
    }
}
