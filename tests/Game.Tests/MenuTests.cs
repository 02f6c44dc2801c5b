using Xunit;

public class MenuTests
{
    [Fact]
    public void PopupShowsItsTextUntilClosedAndButtonsClick()
    {
        Play play = new Play().Do("click CreateLobby");
        Assert.Contains("text PopupText: There was an error connecting to the internet.  Please try again later.", play.Screen);
        Assert.Contains("sound ButtonClick\n", play.Output.ToString());
        play.Output.GetStringBuilder().Clear();

        play.Do("click ClosePopup");

        Assert.DoesNotContain("PopupText", play.Screen);
        Assert.Equal("sound ButtonClick\n", play.Output.ToString());
    }
}
