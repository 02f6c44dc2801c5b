/// <summary>
/// Shared constants; the app name goes into every room's properties, so matchmaking only pairs
/// clients of this game.
/// </summary>
public static class Utility
{
    public const string KEY_APP_NAME = "appName";
    public const string APP_NAME = "Carrom";
}
