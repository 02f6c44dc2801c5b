/*
 * Runs two games and the server as separate processes for matchmaking, a friends lobby, and
 * leaving mid-match. Each step waits on one game's printed screen and fails if the text doesn't
 * appear before its timeout.
 */
using Xunit;

public class OnlineMatchTests
{
    [Fact]
    public void RandomMatchStartsOnBothAndTurnsAlternate()
    {
        using Online online = new Online();
        Online.Program first = online.Game(), second = online.Game();
        first.Connected();
        first.Do("click PlayOnline");
        first.Shows("text PlayerName1: User");
        first.Shows("text PlayerName2: Searching...");
        first.Shows("button LeaveSearch");
        // The first game leaves the search and enters it again before the second arrives, so a
        // restarted search can still be matched.
        first.Do("click LeaveSearch").Shows("button PlayLocal");
        first.Do("click PlayOnline").Shows("button LeaveSearch");
        second.Connected();
        second.Do("click PlayOnline");

        string waiting = second.Shows("text PlayerName2: User");
        Assert.DoesNotContain("LeaveSearch", waiting);
        // On the second game's screen, PlayerName2 is the first player and PlayerName1 is the
        // second player itself.
        string firstName = second.Value(waiting, "PlayerName2"), secondName = second.Value(waiting, "PlayerName1");
        first.Shows("text PlayerName2: " + secondName);
        // Only the second game's board is shown turned; the first game's must not be.
        Assert.DoesNotContain("board turned", first.Shows("text LocalPlayerName: " + firstName));
        second.Shows("text LocalPlayerName: " + secondName);
        second.Shows("board turned 180");
        // The server's own log must also report the second player joining.
        Assert.True(online.Server.WaitFor(secondName + " joined", 1));

        // A full-power break pockets White5 on this board; the pocketing player keeps the turn.
        first.Shows("fill LocalTurnTimer 0\\.9", 10);
        // The pull goes from y = -1.385 to -2.385, a full unit back.
        first.Do("press 0 -1.385", "move 0 -2.385", "release");
        string pocketed = second.Shows("text RemotePlayerScore: 1", 15);
        Assert.DoesNotContain("piece White5", pocketed);
        // The newline makes this match only the exact coordinates 0 0, so the Queen must have
        // moved off the centre.
        Assert.DoesNotContain("piece Queen 0 0\n", pocketed);
        first.Shows("text LocalPlayerScore: 1");
        first.Shows("fill LocalTurnTimer 0\\.9", 10);

        // This drag goes forward rather than back. The turn then passes to the second game, and
        // the first game sees it as the remote timer.
        first.Do("press 0 -1.385", "move 0 -1.085", "release");
        second.Shows("fill LocalTurnTimer 0\\.9", 15);
        first.Shows("fill RemoteTurnTimer 0\\.9");

        // The second game shoots in its turn, and the last wait checks that the turn comes back to
        // the first game.
        second.Do("drag Player1Slider 100", "press -0.53 1.385", "move -0.53 1.085", "release");
        first.Shows("fill LocalTurnTimer 0\\.9", 15);
    }

    [Fact]
    public void FriendsLobbyJoinsByCodeOnly()
    {
        using Online online = new Online();
        Online.Program host = online.Game(), guest = online.Game();
        host.Connected();
        host.Do("type LobbyCode TABLE7", "click CreateLobby");
        host.Shows("text FriendsHeader: Play with Friends");
        guest.Connected();

        // A code with no room behind it gives the lobby error. Only the host's code, TABLE7, gets
        // the guest in.
        guest.Do("type LobbyCode TABLE8", "click JoinLobby");
        guest.Shows("text PopupText: There was an error joining the game lobby.");
        guest.Do("click ClosePopup", "type LobbyCode TABLE7", "click JoinLobby");

        guest.Shows("text PlayerName2: User");
        host.Shows("text RemotePlayerName: User");
        guest.Shows("text RemotePlayerName: User");
        Assert.True(online.Server.WaitFor("room TABLE7 created", 1));

        // The host leaves focus before the server goes down, and both games must then show the
        // disconnect text.
        host.Do("focus off");
        online.Server.Stop();
        host.Shows("text DisconnectText");
        guest.Shows("text DisconnectText");

        // Back in the app with no room left: the resync finds no connection, without an error.
        host.Do("focus on");
        // The host's last Shows cleared its lines, so this looks only at output printed after
        // that, including the refocus.
        Assert.False(host.WaitFor("Exception", 2));
        host.Shows("text DisconnectText");
    }

    [Fact]
    public void PlayerWhoLeavesMidMatchLoses()
    {
        using Online online = new Online();
        Online.Program leaver = online.Game(), stayer = online.Game();
        leaver.Connected();
        stayer.Connected();
        leaver.Do("click PlayOnline");
        leaver.Shows("button LeaveSearch");
        stayer.Do("click PlayOnline");
        string name = stayer.Value(stayer.Shows("text LocalPlayerName: User"), "LocalPlayerName");

        // The Pause button shows that the match has started on the leaving game.
        leaver.Shows("button Pause");
        // Leaving takes three clicks: Pause, Leave, and the confirmation.
        leaver.Do("click Pause", "click Leave", "click ConfirmLeave");

        leaver.Shows("button PlayOnline");
        stayer.Shows("text WinnerName: " + name);
        stayer.Do("click Home").Shows("button PlayOnline");
    }
}
