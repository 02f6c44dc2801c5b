using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Starts the game as Unity would: the menu scene, 60 frames a second in real time, and one typed
/// command a line from standard input until its end or `quit`.
/// </summary>
public static class Program
{
    public static void Main()
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        Session session = new Session();
        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        while (true)
        {
            if (session.WaitLeft <= 0f)
            {
                if (commands.TryTake(out string command))
                {
                    if (!session.Execute(command))
                        break;
                }
                else if (commands.IsCompleted)
                    break;
            }
            session.Step();
            frame++;
            int ahead = (int)(frame * 1000 * Session.FrameTime - clock.ElapsedMilliseconds);
            if (ahead > 0)
                Thread.Sleep(ahead);
        }
        Console.Out.Flush();
    }
}
