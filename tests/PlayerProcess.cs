/*
 * Launches Player.dll under dotnet with a scene name and a --data folder, writes command text to
 * its standard input and gathers its standard output line by line under a lock. Run does a whole
 * session at once, while Start, Send, WaitFor and Finish let a test interleave two players. Test
 * parallelization is off for the assembly, so tests run one after another.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The player started as the user starts it: a scene, a data folder, commands on standard input.</summary>
    sealed class PlayerProcess
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        public readonly string Data;

        PlayerProcess(string scene, string data)
        {
            // Without a folder, each start gets a fresh copy of the assets and shares no files
            // with other runs.
            Data = data ?? NewData();
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            start.ArgumentList.Add(scene);
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(Data);
            process = Process.Start(start);
            // Lines arrive on another thread, and null marks the end of the stream; the lock pairs
            // with the one in Output.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        /// <summary>A data folder with the shipped StreamingAssets.</summary>
        public static string NewData()
        {
            string dir = Directory.CreateTempSubdirectory("viewer").FullName;
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "data", "StreamingAssets"))) root = Path.GetDirectoryName(root);
            string from = Path.Combine(root, "data", "StreamingAssets");
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(dir, "StreamingAssets", Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return dir;
        }

        public static PlayerProcess Start(string scene, string data = null)
        {
            return new PlayerProcess(scene, data);
        }

        /// <summary>Runs a whole session and returns what the player printed.</summary>
        public static string Run(string scene, string commands, string data = null)
        {
            return Start(scene, data).Send(commands).Finish();
        }

        public PlayerProcess Send(string commands)
        {
            process.StandardInput.WriteLine(commands);
            // Flushed so the player sees the commands now, not when the buffer fills.
            process.StandardInput.Flush();
            return this;
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>Waits until the output holds the text; false after the timeout.</summary>
        public bool WaitFor(string text, int seconds = 30)
        {
            // Polls every 50 ms against a copy of the output taken under the lock.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (Output.Contains(text)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        public string Finish()
        {
            process.StandardInput.Close();
            // Closing input ends the command stream, and after two minutes the player is killed;
            // the parameterless WaitForExit then waits for the last redirected lines.
            if (!process.WaitForExit(120000)) process.Kill();
            process.WaitForExit();
            return Output;
        }

        /// <summary>The value a `print PATH Component.member` line gave.</summary>
        public static string Value(string output, string printed)
        {
            string last = null;
            foreach (string line in output.Split('\n'))
                if (line.StartsWith(printed + " = ")) last = line.Substring(printed.Length + 3).TrimEnd('\r');
            Assert.True(last != null, "no value printed for " + printed + " in:\n" + output);
            return last;
        }
    }
}
