/// <summary>
/// Game modes; PlayLocal switches the HUD and puck-icon flights to shared-screen layouts.
/// </summary>
public enum EGameType
{
    None,
    PlayOnline,
    PlayFriends,
    PlayBots,
    PlayLocal
}
