/*
 * Checks the locale table and the rule that a command or subcommand name, compared without case,
 * is registered only once. The locale tests add languages to a static table shared by the
 * fixture's program, which also receives the duplicate warnings.
 */
using Discord.WebSocket;
using System.Collections.Generic;
using Xunit;

namespace DSTXFramework.Tests
{
    [Collection("Program")]
    public class RuleTests
    {
        private readonly ProgramFixture program;
        public RuleTests(ProgramFixture program) { this.program = program; }

        private static Dictionary<string, Dictionary<string, string>> Table(string language, string key, string text) =>
            new Dictionary<string, Dictionary<string, string>> { [language] = new Dictionary<string, string> { [key] = text } };

        [Fact]
        public void LocaleLookupsIgnoreCaseAndALaterFileReplacesAString()
        {
            // Both the key and the language name are matched without regard to case.
            Assert.Equal("Usage: x", Locale.formatL("USAGE", "eNgLiSh", "x"));
            Locale.addStrings(Table("Test", "Greeting", "hello"));
            // The same key in a different case replaces the earlier text.
            Locale.addStrings(Table("TEST", "GREETING", "hi {0}"));
            Assert.Equal("hi you", Locale.formatL("greeting", "test", "you"));
        }

        [Fact]
        public void LocaleFallsBackToEnglishAndAnUnknownLanguageGivesTheKey()
        {
            Locale.addStrings(Table("Fallback", "other", "text"));
            // The key is missing from "Fallback", so the English text is used.
            Assert.Equal("Error", Locale.formatL("errorTitle", "Fallback"));
            // With the key in no language at all, the key itself comes back.
            Assert.Equal("notThere", Locale.formatL("notThere", "Fallback"));
            // An unknown language gives the key even when English has the text.
            Assert.Equal("errorTitle", Locale.formatL("errorTitle", "Klingon"));
        }

        private class TestCommand : Command
        {
            public TestCommand(string name) : base(name, MainClass.instance) { }
            public override void run(SocketMessage message, string[] args) { }
        }

        private class TestChatCommand : ChatCommand
        {
            public TestChatCommand(string name) : base(name, MainClass.instance) { }
            public override void run(SocketMessage message, string[] args) { }
        }

        [Fact]
        public void ADuplicateCommandInAnotherCaseIsReportedAndTheFirstStays()
        {
            var first = new TestCommand("twice");
            new TestCommand("TWICE");
            // The second registration is refused, so the lookup still gives the first object.
            Assert.Same(first, Command.publicCommands["twice"]);
            Assert.Contains("Can't override DSTX's twice command", program.Output);
        }

        [Fact]
        public void ADuplicateSubcommandInAnotherCaseIsReportedAndTheFirstStays()
        {
            var parent = new TestChatCommand("parent");
            var first = new TestChatCommand("child");
            parent.addSubCommand(first);
            parent.addSubCommand(new TestChatCommand("CHILD"));
            // Exactly one child remains, and it is the first one added.
            Assert.Same(first, Assert.Single(parent.subCommands.Values));
            Assert.Contains("Can't override CHILD chat subcommand", program.Output);
        }
    }
}
