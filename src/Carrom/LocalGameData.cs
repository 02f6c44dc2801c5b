namespace Carrom
{
    /// <summary>
    /// State of a one-device match that an online match keeps in the room properties.
    /// </summary>
    public class LocalGameData
    {
        public string QueenOwner = "";
    }
}
