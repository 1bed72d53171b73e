/*
 * Drives the example module's commands through the shared fixture, which queues each line the bot
 * sends. Because Reply takes the next queued line, a message that should get no answer is followed
 * by one that must, and a stray answer would surface there.
 */
using Discord.WebSocket;
using System.Collections.Generic;
using Xunit;

namespace DSTXFramework.Tests
{
    /// <summary>
    /// Messages typed into the Discord stand-in, answered by the started program's example module.
    /// </summary>
    [Collection("Program")]
    public class JobTests
    {
        private readonly ProgramFixture program;
        public JobTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public void EveryMessageIsPrintedAndOnlyAPrefixedOneAnswered()
        {
            // Unprefixed, so no reply; the sum's answer must be the next line the bot sends.
            program.Send("hello there");
            // The numbers are parsed with the invariant culture: 1 + 2 + 3.5 gives 6.5.
            Assert.Equal("Sum: 6.5", program.Reply(".sum 1 2 3.5"));
            Assert.Contains("  | alice#0001 <@200000000000000002> sent message in #general:\n  | hello there\n", program.Output);
        }

        [Fact]
        public void ACommandRunsByAliasInAnyCaseAndItsSubcommandThroughIt()
        {
            // The alias "add" is matched although typed in upper case.
            Assert.Equal("Sum: 2", program.Reply(".ADD 1 1"));
            Assert.Equal("Average: 1.5", program.Reply(".Sum avg 1 2"));
            // "avg" is only a subcommand of sum, so this gets no reply, which the next Reply
            // checks.
            program.Send(".avg 1 2");
            Assert.Equal("Sum: 1", program.Reply(".sum 1"));
        }

        private class DeepCommand : ChatCommand
        {
            public DeepCommand(Item parent) : base("deep", parent) { requiredArgs = 1; }
            public override void run(SocketMessage message, string[] args) { }
        }

        [Fact]
        public void BadCommandsGetUsageErrorOrUnknownReplies()
        {
            Assert.Equal("embed: Error: Usage: .sum <number> [number ...]", program.Reply(".sum"));
            Assert.Equal("embed: Error: Usage: .sum avg <number> [number ...]", program.Reply(".sum avg"));
            // The usage key carries the intermediate "group" item, yet the usage line shows only
            // ".deep".
            new DeepCommand(new Item("group", Module.publicModules["Example"]));
            Locale.addStrings(new Dictionary<string, Dictionary<string, string>> { ["English"] = new Dictionary<string, string> { ["Example.group.deep.Usage"] = "<word>" } });
            Assert.Equal("embed: Error: Usage: .deep <word>", program.Reply(".deep"));
            Assert.Equal("embed: Error: \"x\" is not a number", program.Reply(".sum 1 x"));
            // This is decimal.MaxValue, so adding 1 throws an OverflowException rather than a
            // ChatCommandException; the reply is the generic error and the stack trace is logged.
            Assert.Equal("embed: Error: An unknown error has occurred", program.Reply(".sum 79228162514264337593543950335 1"));
            Assert.Contains("at Example.SumCommand.run", program.Output);
        }

        [Fact]
        public void TheOwnerOnlyCommandAnswersOnlyOwners()
        {
            Assert.Equal("Noted: milk", program.Reply(".note milk"));
            ulong[] owners = Item.config.owners;
            // The config is static and shared by every test, so the owner list is restored in
            // finally.
            Item.config.owners = new ulong[0];
            try
            {
                Assert.Equal("embed: Error: Only the bot's owners may use this command", program.Reply(".note eggs"));
            }
            finally { Item.config.owners = owners; }
        }

        [Fact]
        public void RepliesUseTheGuildsLanguage()
        {
            Locale.addStrings(new Dictionary<string, Dictionary<string, string>> { ["Pirate"] = new Dictionary<string, string> { ["Example.sum.reply"] = "Arr, {0}" } });
            // Languages are keyed by guild id; removing the entry afterwards returns other tests
            // to English.
            Locale.guildsLanguages[ProgramFixture.GuildId] = "Pirate";
            try
            {
                Assert.Equal("Arr, 4", program.Reply(".sum 2 2"));
            }
            finally { Locale.guildsLanguages.Remove(ProgramFixture.GuildId); }
        }

        [Fact]
        public void ASlashCommandIsAnsweredAndAnUnknownOneOnlyPrinted()
        {
            // An unknown slash command is printed but gets no answer, so the next reply must be
            // the upper command's.
            program.Send("/nothing here");
            Assert.Equal("SHOUT THIS", program.Reply("/upper shout this"));
            Assert.Contains("  | /nothing here\n", program.Output);
        }
    }
}
