using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace DSTXFramework.Tests
{
    [Collection("Program")]
    public class HangupTests
    {
        private readonly ProgramFixture program;
        public HangupTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public void AHangupSavesTheModulesDataAndEndsTheProgram()
        {
            string programDll = ProgramFixture.Metadata("ProgramDll");
            string work = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(Path.GetDirectoryName(programDll), "locale.json"), Path.Combine(work, "locale.json"));
            File.WriteAllText(Path.Combine(work, "config.json"), program.Config);
            var started = new ManualResetEventSlim();
            string output = "";
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{programDll}\"")
            {
                WorkingDirectory = work, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            });
            process.OutputDataReceived += (sender, e) =>
            {
                // OutputDataReceived runs on another thread, so the output string is built and
                // read under the same lock.
                lock (started) { output += e.Data + "\n"; }
                if (e.Data != null && e.Data.Contains("Client started")) { started.Set(); }
            };
            process.BeginOutputReadLine();
            try
            {
                Assert.True(started.Wait(30000), "the program did not start");
                // This relies on a kill command, so the test runs only where one exists, as on
                // Linux or macOS.
                Process.Start("kill", $"-HUP {process.Id}").WaitForExit();
                Assert.True(process.WaitForExit(15000), "the program did not end");
                process.WaitForExit(); // without a timeout, it also waits for the redirected output to end
                // Notes.save writes the file even when the list is empty, so it appears although
                // no note was taken in this process.
                Assert.True(File.Exists(Path.Combine(work, "modules", "Example", "notes.txt")));
                lock (started) { Assert.Contains("[DSTX] Closing application", output); }
            }
            finally
            {
                // A failed assertion could leave the child running; it is killed before its
                // directory is deleted.
                if (!process.HasExited) { process.Kill(); }
                Directory.Delete(work, true);
            }
        }
    }
}
