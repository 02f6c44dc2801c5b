using System.IO;
using Carrom;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A running game for a test: the start's own session, stepped frame by frame without waiting,
/// with what it prints kept in Output.
/// </summary>
public sealed class Play
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Session Session;

    public Play()
    {
        Session = new Session();
        Engine.Output = Output;
    }

    /// <summary>Types the commands, one frame apart; a wait runs its time out.</summary>
    public Play Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Session.Execute(command);
            do
                Session.Step();
            while (Session.WaitLeft > 0f);
        }
        return this;
    }

    public string Screen => Session.Screen();

    public static CarromManager Manager => CarromManager.Instance;

    public static GameObject Piece(string name) => GameObject.Find(name);

    /// <summary>Starts a match on one device and waits out the start delay.</summary>
    public static Play Local()
    {
        return new Play().Do("click PlayLocal", "wait 5.5");
    }

    /// <summary>Drops the pieces into the top right pocket, as a shot would.</summary>
    public Play Pocket(params string[] names)
    {
        foreach (string name in names)
        {
            Piece(name).transform.position = new Vector3(2.3f, 2.3f, 0f);
            Session.Step();
        }
        return this;
    }

    /// <summary>
    /// A soft shot of the player whose turn it is, away from the pieces, played out until the turn
    /// is over.
    /// </summary>
    public Play QuietShot()
    {
        Vector3 at = Manager.CurrentPlayerTurn == Manager.LocalPlayerID ? Manager.Striker1.transform.position : Manager.Striker2.transform.position;
        float pull = at.y < 0 ? 0.3f : -0.3f;
        return Do(Mouse("press", at.x, at.y), Mouse("move", at.x, at.y + pull), "release", "wait 6");
    }

    public static string Mouse(string command, float x, float y)
    {
        return command + " " + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string Message => CarromUtility.Instance.FaderMessageText.text;
}
