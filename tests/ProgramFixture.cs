using DSTXFramework;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSTXFramework.Tests
{
    /// <summary>
    /// One Discord stand-in and one started program for all tests: the program's tables and
    /// Logger.root are static, so they are set up once per process.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public const string Channel = "[#400000000000000004] ";
        public const ulong GuildId = 300000000000000003, HumanId = 200000000000000002;
        public readonly string ApiUrl;
        private readonly Process stub;
        private readonly BlockingCollection<string> stubLines = new BlockingCollection<string>();
        private readonly StringBuilder output = new StringBuilder();
        private readonly TextWriter console;

        public static string Metadata(string key) =>
            typeof(ProgramFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;

        public ProgramFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ApiUrl = $"http://127.0.0.1:{port}/api/v10/";
            stub = Process.Start(new ProcessStartInfo("dotnet", $"\"{Metadata("StubDll")}\" {port}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            });
            stub.OutputDataReceived += (sender, e) => { if (e.Data != null) { stubLines.Add(e.Data); } };
            stub.BeginOutputReadLine();
            Assert.True(stubLines.TryTake(out string listening, 30000), "the stand-in did not start");

            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            File.WriteAllText("config.json", Config);
            // A DLL without a Module type, which the program must skip.
            File.Copy(typeof(Newtonsoft.Json.JsonConvert).Assembly.Location, Path.Combine("modules", "NotAModule.dll"), true);
            console = TextWriter.Synchronized(new StringWriter(output));
            Console.SetOut(console);
            Console.SetIn(new StringReader(""));
            new MainClass().MainAsync(new string[0]).GetAwaiter().GetResult();
            for (int i = 0; i < 300 && !(Output.Contains("[DSTX] Ready") && Output.Contains("[ready] Ready in 1 guild(s)")); i++) { Thread.Sleep(100); }
        }

        /// <summary>config.json for a program that connects to this stand-in.</summary>
        public string Config =>
            "{ \"tokenBot\": \"MTAwMDAwMDAwMDAwMDAwMDAx.AAAAAA.abcdefghijklmnopqrstuvwxyz0\", \"prefix\": \".\", \"owners\": [" + HumanId + "], \"apiUrl\": \"" + ApiUrl + "\" }";

        /// <summary>What the program printed so far.</summary>
        public string Output
        {
            get { lock (console) { return output.ToString(); } }
        }

        /// <summary>Types a line into the stand-in: a message from the human user in #general.</summary>
        public void Send(string line)
        {
            stub.StandardInput.WriteLine(line);
            stub.StandardInput.Flush();
        }

        /// <summary>Types a line and returns the next message the bot sends, without the channel.</summary>
        public string Reply(string line)
        {
            Send(line);
            Assert.True(stubLines.TryTake(out string reply, 15000), "no reply to " + line);
            Assert.StartsWith(Channel, reply);
            return reply.Substring(Channel.Length);
        }

        public void Dispose()
        {
            stub.Kill();
            stub.WaitForExit();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
