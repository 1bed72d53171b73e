using Discord.WebSocket;
using DSTXFramework;
using System;
using System.Collections.Generic;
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
            SayCommand say = new SayCommand(this);
            addChatCommand(say);
            say.addSubCommand(new ReverseCommand(say));
            Notes notes = new Notes(this);
            addChatCommand(new NoteCommand(this, notes));
            addCommand(new UpperCommand(this));
            addEvent(new ReadyEvent(this));
        }
    }

    /// <summary>
    /// ".say 3 hi" answers "hi hi hi"; also ".echo".
    /// </summary>
    public class SayCommand : ChatCommand
    {
        public SayCommand(Item parent) : base("say", parent)
        {
            aliases.Add("echo");
            requiredArgs = 2;
        }
        public override void run(SocketMessage message, string[] args)
        {
            if (!int.TryParse(args[0], out int times) || times < 1 || times > 5)
            {
                throw new ChatCommandException(Locale.format(message, "Example.say.badTimes", args[0]));
            }
            string text = string.Join(" ", args.Skip(1));
            message.Channel.SendMessageAsync(string.Join(" ", Enumerable.Repeat(text, times)));
        }
    }

    /// <summary>
    /// ".say reverse abc" answers "cba".
    /// </summary>
    public class ReverseCommand : ChatCommand
    {
        public ReverseCommand(Item parent) : base("reverse", parent)
        {
            requiredArgs = 1;
        }
        public override void run(SocketMessage message, string[] args)
        {
            message.Channel.SendMessageAsync(new string(string.Join(" ", args).Reverse().ToArray()));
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
