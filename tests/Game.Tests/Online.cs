/*
 * Starts the server and each game with dotnet as child processes, passing them one loopback
 * address. A background thread per process collects its printed lines into a list. WaitFor, Shows
 * and Value read that list. Shows clears the list, so WaitFor afterwards sees only lines printed
 * since the last Shows. Dispose kills every process started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// The Photon server stand-in and the games as a person runs them: separate programs on one
/// machine, talking over loopback; each game is typed at and its printed screen read back.
/// </summary>
public sealed class Online : IDisposable
{
    private readonly List<Program> programs = new List<Program>();
    private readonly string server;

    public Online()
    {
        // Port 0 lets the system pick a free loopback port. The probe is stopped at once so the
        // server can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        server = "localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = Start("PhotonServer.dll");
        Assert.True(Server.WaitFor("listening", 10));
    }

    public Program Server { get; }

    public Program Game()
    {
        return Start("Start.dll");
    }

    private Program Start(string dll)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, dll))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        // Every process gets the same PHOTON_SERVER value, so all games reach the server just
        // started.
        info.Environment["PHOTON_SERVER"] = server;
        Program program = new Program(Process.Start(info));
        programs.Add(program);
        return program;
    }

    public void Dispose()
    {
        foreach (Program program in programs)
            program.Stop();
    }

    public sealed class Program
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public Program(Process process)
        {
            this.process = process;
            // Output is read on its own thread so that a full output pipe can't block the game.
            // The thread is a background thread so it doesn't keep the test host alive. Lines are
            // added under the lock that WaitFor and Shows also take.
            new Thread(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                    lock (lines)
                        lines.Add(line);
            }) { IsBackground = true }.Start();
        }

        public Program Do(params string[] commands)
        {
            foreach (string command in commands)
                process.StandardInput.WriteLine(command);
            // Without the flush, commands could sit in the input buffer and the game would not see
            // them yet.
            process.StandardInput.Flush();
            return this;
        }

        /// <summary>Waits until a printed line holds the text.</summary>
        public bool WaitFor(string text, float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // Polls every 50 ms until a line contains the text or the time runs out. It searches
            // every line kept since the last Shows cleared them.
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                lock (lines)
                    if (lines.Any(line => line.Contains(text)))
                        return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>Looks at the screen until it shows the text, or the time is up.</summary>
        public string Shows(string text, float seconds = 10)
        {
            Stopwatch clock = Stopwatch.StartNew();
            string screen;
            do
            {
                // Each round clears the list and asks for a fresh screen. After 250 ms the lines
                // printed so far become the screen, so a screen printed more slowly than that is
                // cut short.
                lock (lines)
                    lines.Clear();
                Do("screen");
                Thread.Sleep(250);
                lock (lines)
                    screen = string.Join("\n", lines);
            }
            while (!Regex.IsMatch(screen, text) && clock.Elapsed.TotalSeconds < seconds);
            // After a timeout this fails the test and shows the last screen read.
            Assert.Matches(text, screen);
            return screen;
        }

        /// <summary>Waits for the main menu with the connection made.</summary>
        public Program Connected()
        {
            // The lookahead at the start rejects a screen with "Connecting to server" anywhere in
            // it. [\s\S]* spans newlines, which . would not.
            Shows("^(?![\\s\\S]*Connecting to server)[\\s\\S]*button PlayOnline");
            return this;
        }

        public string Value(string screen, string name)
        {
            // The capture runs to the end of that line, since . stops at a newline. With no match
            // the result is an empty string.
            return Regex.Match(screen, name + ": (.*)").Groups[1].Value;
        }

        public void Stop()
        {
            // Kill(true) also ends the process's children. WaitForExit runs even if the process
            // had already exited.
            if (!process.HasExited)
                process.Kill(true);
            process.WaitForExit();
        }
    }
}
