/*
 * Hosts the bot process: Main registers a console control handler, then the constructor loads the
 * core locale strings and config.json and builds the Discord socket client, wiring its log and
 * message events. MainAsync loads module DLLs from the modules folder, whose Module constructors
 * attach themselves to the static instance. It then logs in and keeps running until a console line
 * is read. Incoming messages are echoed to the console, then dispatched to the first matching
 * prefixed chat command or to a slash-style command, and isOwner checks users against the
 * configured owner IDs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Discord;
using Discord.Net.Rest;
using Discord.WebSocket;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Channels;

namespace DSTXFramework
{
    public class MainClass : Item
    {
        
        /// <summary>
        /// Set in the constructor before any module is built, since Module's constructor passes it
        /// as the parent.
        /// </summary>
        public static MainClass instance;
        public static string info;
        /// <summary>
        /// Holds the console line whose arrival ends MainAsync.
        /// </summary>
        public static string cin;
        /// <summary>
        /// Replaced in the constructor by a client configured from config.json; this initial
        /// instance is not the one that logs in.
        /// </summary>
        public static DiscordSocketClient client = new DiscordSocketClient();
        /// <summary>
        /// Not to be used! Holds additional clients
        /// </summary>
        public static Dictionary<string, DiscordSocketClient> additionalClients = new Dictionary<string, DiscordSocketClient>();
        /// <summary>
        /// Creators of DSTX Framework. Feel free to change this to yourself! 
        /// </summary>
        public readonly static string[] authors = new string[] { "__torteria" };
        /// <summary>
        /// Windows' kernel32; on Linux the build puts the stand-in from stubs/kernel32 beside the program.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetConsoleCtrlHandler(ConsoleEventDelegate callback, bool add);
        private delegate bool ConsoleEventDelegate(int eventType);
        // Internal use
        static bool ConsoleEventCallback(int eventType)
        {
            // Only event type 2 saves data; returning false in every case lets the next registered
            // handler, or the default one, still handle the event.
            if (eventType == 2)
            {
                instance.logger.Warning("Unsafe exit detected, trying to save application data...");
                ISaveable.saveAll();
                instance.logger.Warning("Closing application");
            }
            return false;
        }
        // Internal use
        private static ConsoleEventDelegate handler; 

        private static void Main(string[] args)
        {
            // Kept in a static field so the delegate handed to native code is not
            // garbage-collected while it stays registered.
            handler = new ConsoleEventDelegate(ConsoleEventCallback);
            SetConsoleCtrlHandler(handler, true);
            // Blocks Main until MainAsync finishes.
            new MainClass().MainAsync(args).GetAwaiter().GetResult();
        }
        // NOT TO BE USED
        public MainClass() : base("DSTX", null)
        {
            name = "DSTX";
            // info puts the name first, then the executing assembly's Major.Minor.Build after
            // "v.".
            info = string.Format("{3} v.{0}.{1}.{2}", Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build, name);
            this.parent = null;
            instance = this;
            // locale.json must be in the working directory; its strings are loaded before any
            // module adds or replaces its own.
            Locale.addStrings(JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText("locale.json")));
            Console.OutputEncoding = System.Text.Encoding.UTF8;

            //check if config exists
            if (File.Exists("config.json")) { Item.config = JsonConvert.DeserializeObject<Config>(File.ReadAllText("config.json")); }
            else { File.Create("config.json"); }

            // ?. gives null when config.json was absent or has no apiUrl, which selects the
            // default REST provider; otherwise each REST client is created for apiUrl, whatever
            // URL the library passes in.
            string apiUrl = Item.config?.apiUrl;
            // MessageContent is requested alongside the unprivileged intents because dispatch
            // reads the message text.
            client = new DiscordSocketClient(new DiscordSocketConfig()
            {
                GatewayIntents = GatewayIntents.AllUnprivileged | GatewayIntents.MessageContent,
                RestClientProvider = apiUrl == null ? DefaultRestClientProvider.Instance : url => DefaultRestClientProvider.Create()(apiUrl)
            });
            client.Log += LogAsync;
            client.Ready += async () => {
            };
            client.MessageReceived += MessageReceivedAsync;
            
        }
        /// <summary>
        /// Checks if given user is bot owner
        /// </summary>
        /// <param name="message">If provided, will reply with error to the message sent</param>
        public static bool isOwner(SocketGuildUser u, SocketMessage message = null)
        {
            bool isOwner = false;
            if (Item.config.owners.Contains(u.Id))
            {
                isOwner = true;
            }
            else
            {
                isOwner = false;
            }
            if (isOwner == false && message != null)
            {
                message.Channel.SendMessageAsync("", false, new EmbedBuilder()
                {
                    Title = Locale.format("errorTitle"),
                    Description = Locale.format("notOwner"),
                    Color = new Color(255, 60, 60)
                }.Build());
            }
            return isOwner;
        }
        /// <summary>
        /// Checks if given user is bot owner
        /// </summary>
        /// <param name="message">If provided, will reply with error to the message sent</param>
        public static bool isOwner(SocketGuildUser u, IUserMessage message)
        {
            // Calls the first overload with no message, so the error embed is sent once, by this
            // method.
            bool owner = isOwner(u);
            if (owner == false && message != null)
            {
                message.Channel.SendMessageAsync("", false, new EmbedBuilder()
                {
                    Title = Locale.format("errorTitle"),
                    Description = Locale.format("notOwner"),
                    Color = new Color(255, 60, 60)
                }.Build());

            }
            return owner;
        }
        // NOT TO BE USED
        public async Task MainAsync(string[] args)
        {
            logger.Log(info + " started");
            logger.Log("Initializing client...");

            logger.Log("Loading modules:");

            //assembly:
            string[] assemblyFiles = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules"),"*.dll");
            string[] assemblyFileNames = new string[assemblyFiles.Length];
            for(int i = 0; i < assemblyFiles.Length; i++)
            {
                assemblyFileNames[i] = Path.GetFileName(assemblyFiles[i]);
            }
            logger.Log(String.Join(", ", assemblyFileNames));
            for (int i = 0; i < assemblyFiles.Length; i++)
            {
                // Loading from bytes leaves the DLL file unlocked on disk.
                var typesInAssembly = Assembly.Load(File.ReadAllBytes(assemblyFiles[i])).GetTypes()
                            .Where(m => typeof(Module).IsAssignableFrom(m)).ToArray();
                // An assembly with zero or several Module types is skipped without a log line; the
                // single type needs a public parameterless constructor, and constructing it
                // registers the module.
                if (typesInAssembly.Length == 1)
                {
                    Activator.CreateInstance(typesInAssembly[0]);
                    logger.Log("Loaded " + Path.GetFileNameWithoutExtension(assemblyFiles[i]));
                }
            }
            logger.Log("All modules loaded");


            await client.LoginAsync(TokenType.Bot, Item.config.tokenBot, true);
            await client.StartAsync();
            logger.Success("Client started");


            // MainAsync, and with it Main, ends once one console line is read.
            await Task.Run(() => { cin = Console.ReadLine(); });
            
        }
        private async Task MessageReceivedAsync(SocketMessage arg)
        {
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.WriteLine();
            // Splits the header into chunks of WindowWidth-5 characters by grouping on
            // index/width: with width 85, characters 0-79 form the first chunk. Continuation
            // chunks get the "  | " margin from the join.
            List<string> lines = ("  | " + arg.Author.Username + "#" + arg.Author.Discriminator + " <@" + arg.Author.Id + "> sent message in #" + arg.Channel.Name + ":").Select((c, i) => new { letter = c, group = i / (Console.WindowWidth - 5) }).GroupBy(l => l.group, l => l.letter).Select(g => string.Join("", g)).ToList();
            Console.Out.WriteLine(string.Join("\n  | ", lines.ToArray()));
            string content = arg.Content;
            string attachments = "";
            foreach (Attachment attachment in arg.Attachments)
            {
                attachments += "\n"+ attachment.Url;
            }
            if (arg.Attachments.Count != 0)
            {
                content += "\n\nAttachments:" + attachments;
            }
            foreach (string line in content.Split("\n"))
            {
                // Uses the same wrapping for each content line but reserves 7 columns, since the
                // margin is added to every chunk here.
                lines = line.Select((c, i) => new { letter = c, group = i / (Console.WindowWidth - 7) }).GroupBy(l => l.group, l => l.letter).Select(g => string.Join("", g)).ToList();

                Console.Out.WriteLine("  | " + string.Join("\n  | ", lines.ToArray()));
            }
            
            // Prefix
            if (arg.Content.StartsWith(Item.config.prefix))
            {
                List<string> args = new List<string>(arg.Content.Split(" "));
                foreach (var command in ChatCommand.publicCCommands.Values)
                {
                    // Replace removes every occurrence of the prefix in the first token, then the
                    // name or alias is compared in lower case: with prefix "-", "-Say hi" reaches
                    // the command named "say". The first match in dictionary order runs, and the
                    // slash check is skipped.
                    if (command.aliases.Contains(args[0].Replace(Item.config.prefix, "").ToLower()) || command.name.ToLower() == args[0].Replace(Item.config.prefix, "").ToLower())
                    {
                        command.prerun(arg, args.ToArray());
                        return;
                    }
                }
            }
            // Command: "/name" matched against the lower-cased names commands register under
            if (arg.Content.StartsWith("/"))
            {
                // Splitting on single spaces keeps empty tokens; ChatCommand.prerun filters them
                // out, but Command.prerun does not.
                List<string> args = new List<string>(arg.Content.Split(" "));
                if (Command.publicCommands.TryGetValue(args[0].Substring(1).ToLower(), out Command command))
                {
                    command.prerun(arg, args.ToArray());
                }
            }
            
        }
        private async Task LogAsync(LogMessage arg)
        {
            // False comes from a severity Logger.Log does not map, or from a failed console write.
            if (!logger.Log(arg.Message, arg.Severity))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Out.WriteLine("UNKNOWN ERROR HAS OCCURED WHILE PROCESSING LOG MESSAGE");
            }

            
        }
    }
}
