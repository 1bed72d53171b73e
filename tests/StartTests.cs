/*
 * Checks what the fixture's start-up left behind: the example module's commands and event are
 * registered, the Newtonsoft.Json DLL copied in as NotAModule.dll is named in the output but not
 * loaded, and Discord.Net's connection log lines reach the console.
 */
using Xunit;

namespace DSTXFramework.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture program;
        public StartTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public void LoadsTheModuleFromModulesAndSkipsADllWithoutOne()
        {
            Module example = Module.publicModules["Example"];
            Assert.Contains("sum", example.ccommands.Keys);
            Assert.Contains("upper", example.commands.Keys);
            Assert.Contains("ready", example.events.Keys);
            Assert.Contains("NotAModule.dll", program.Output);
            Assert.Contains("[DSTX] Loaded Example", program.Output);
            Assert.DoesNotContain("Loaded NotAModule", program.Output);
        }

        [Fact]
        public void DiscordNetLogLinesReachTheConsole()
        {
            Assert.Contains("[DSTX] Connected", program.Output);
            Assert.Contains("[DSTX] Ready", program.Output);
        }
    }
}
