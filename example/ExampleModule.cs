using Discord.WebSocket;
using DSTXFramework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Example
{
    /// <summary>
    /// The example module: registers every part below when the program loads it from modules/.
    /// </summary>
    public class ExampleModule : Module
    {
        public ExampleModule() : base("Example")
        {
            SumCommand sum = new SumCommand(this);
            addChatCommand(sum);
            sum.addSubCommand(new AverageCommand(sum));
            Notes notes = new Notes(this);
            addChatCommand(new NoteCommand(this, notes));
            addCommand(new UpperCommand(this));
            addEvent(new ReadyEvent(this));
        }
    }

    /// <summary>
    /// ".sum 1 2 3" answers "Sum: 6"; also ".add".
    /// </summary>
    public class SumCommand : ChatCommand
    {
        public SumCommand(Item parent) : base("sum", parent)
        {
            aliases.Add("add");
            requiredArgs = 1;
        }
        public override void run(SocketMessage message, string[] args)
        {
            message.Channel.SendMessageAsync(Locale.format(message, "Example.sum.reply", numbers(message, args).Sum().ToString(CultureInfo.InvariantCulture)));
        }
        public static decimal[] numbers(SocketMessage message, string[] args)
        {
            return args.Select(arg => decimal.TryParse(arg, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number)
                ? number : throw new ChatCommandException(Locale.format(message, "Example.notNumber", arg))).ToArray();
        }
    }

    /// <summary>
    /// ".sum avg 1 2" answers "Average: 1.5".
    /// </summary>
    public class AverageCommand : ChatCommand
    {
        public AverageCommand(Item parent) : base("avg", parent)
        {
            requiredArgs = 1;
        }
        public override void run(SocketMessage message, string[] args)
        {
            message.Channel.SendMessageAsync(Locale.format(message, "Example.sum.avg.reply", SumCommand.numbers(message, args).Average().ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// ".note text", owners only: keeps the text in Notes, which is saved on exit.
    /// </summary>
    public class NoteCommand : ChatCommand
    {
        private readonly Notes notes;
        public NoteCommand(Item parent, Notes notes) : base("note", parent)
        {
            this.notes = notes;
            requiredArgs = 1;
        }
        public override void run(SocketMessage message, string[] args)
        {
            if (!MainClass.isOwner(message.Author as SocketGuildUser, message)) { return; }
            string text = string.Join(" ", args);
            notes.lines.Add(text);
            message.Channel.SendMessageAsync(Locale.format(message, "Example.note.reply", text));
        }
    }

    /// <summary>
    /// The notes taken with ".note"; save writes them to notes.txt in the module's dataDirectory.
    /// </summary>
    public class Notes : Item, ISaveable
    {
        public List<string> lines = new List<string>();
        public Notes(Module parent) : base("notes", parent) { }
        public void save()
        {
            string directory = ((Module)parent).dataDirectory;
            Directory.CreateDirectory(directory);
            File.WriteAllLines(directory + "notes.txt", lines);
            logger.Success("Saved " + lines.Count + " notes");
        }
    }

    /// <summary>
    /// "/upper hi" answers "HI".
    /// </summary>
    public class UpperCommand : Command
    {
        public UpperCommand(Item parent) : base("upper", parent) { }
        public override void run(SocketMessage message, string[] args)
        {
            message.Channel.SendMessageAsync(string.Join(" ", args).ToUpper());
        }
    }

    /// <summary>
    /// Logs the guilds the bot is in once the client is ready.
    /// </summary>
    public class ReadyEvent : Event
    {
        public ReadyEvent(Item parent) : base("ready", parent)
        {
            MainClass.client.Ready += async () => logger.Log("Ready in " + MainClass.client.Guilds.Count + " guild(s)");
        }
    }
}
