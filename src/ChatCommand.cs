/*
 * Turns prefixed chat messages into nested commands: top-level instances register by lower-cased
 * name in a static table that MainClass scans, while subcommands sit in their parent's own table.
 * prerun drops empty tokens, checks the argument count and strips the command name. It then passes
 * the rest to a matching subcommand's prerun or calls run, and exceptions raised there become an
 * error embed in the channel. With too few arguments, usage climbs from a subcommand to its
 * top-level command, which builds a locale key from the item chain and replies with the localized
 * usage line.
 */
using DSTXFramework;
using Discord;
using Discord.WebSocket;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

///<summary>Chat command, aka a ".say"</summary>
namespace DSTXFramework
{
    public abstract class ChatCommand : Item
    {
        /// <summary>
        /// Keyed by lower-cased name; the first command registered under a name keeps it, and later
        /// ones are only logged.
        /// </summary>
        public static Dictionary<string, ChatCommand> publicCCommands = new Dictionary<string, ChatCommand>();
        /// <summary>
        /// Count of arguments required after the command name itself; prerun resets negative values
        /// to 0.
        /// </summary>
        public int requiredArgs;
        public bool isSub = false;
        public string usageText;
        /// <summary>
        /// Command body
        /// </summary>
        /// <param name="message">Message object from Discord.NET</param>
        /// <param name="args">All the arguments you put in your message, first one is a command name and such</param>
        public abstract void run(SocketMessage message, string[] args);
        public Dictionary<string, ChatCommand> subCommands = new Dictionary<string, ChatCommand>();
        /// <summary>
        /// Compared against a lower-cased token, so only aliases stored in lower case can ever
        /// match.
        /// </summary>
        public List<string> aliases = new List<string>();
        /// <summary>
        /// Registers given command object in your module
        /// </summary>
        /// <param name="name">Name of ChatCommand. Example: for chat command ".say" specify "say"</param>
        /// <param name="parent">Parent module</param>
        public ChatCommand(string name, Item parent) : base(name, parent)
        {
            // A subcommand's parent is its ChatCommand; only the others land in publicCCommands.
            isSub = parent is ChatCommand;
            if (!isSub)
            {
                if (!publicCCommands.ContainsKey(name.ToLower()))
                {
                    publicCCommands.Add(name.ToLower(), this);
                }
                else
                {
                    logger.Error("Can't override " + parent.name + "'s " + name + " chat command");
                }
            }
        }
        public void addSubCommand(ChatCommand com)
        {
            try
            {
                // With isSub set, usage hands off to the parent's usage instead of replying
                // itself.
                com.isSub = true;
                if (!subCommands.ContainsKey(com.name.ToLower()))
                {
                    subCommands.Add(com.name.ToLower(), com);
                    logger.Success("Registered subcommand " + com.name);
                }
                else
                {
                    logger.Error("Can't override " + com.name + " chat subcommand");
                }
            }
            catch (Exception e)
            {
                logger.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// NOT TO BE USED! 
        /// </summary>
        public void prerun(SocketMessage message, string[] args)
        {
            // Drops empty tokens, so a message with double spaces, split on single spaces, still
            // yields only the real words.
            args = args.Where(x => (!string.IsNullOrEmpty(x))).ToArray();
            try
            {
                if (requiredArgs < 0) { requiredArgs = 0; }
                List<string> argss = new List<string>(args);
                // The +1 counts the command name: with requiredArgs 1, [".say","hi"] passes and
                // [".say"] goes to usage.
                if (argss.Count >= requiredArgs+1) {
                    // After the name is removed, the first remaining token may name a subcommand,
                    // which receives the list with its own name first and strips it in turn.
                    argss.RemoveAt(0);
                    if (argss.Count != 0)
                    {
                        foreach (ChatCommand com in subCommands.Values)
                        {
                            // The first match in dictionary order wins, by alias or
                            // case-insensitive name; return keeps this command's run from also
                            // executing.
                            if (com.aliases.Contains(argss[0].ToLower()) || com.name.ToLower() == argss[0].ToLower())
                            {
                                com.prerun(message, argss.ToArray());
                                return;
                            }
                        }
                        run(message, argss.ToArray());
                    }
                    else
                    {
                        run(message, argss.ToArray());
                    }
                }
                else
                {
                    this.usage(message);
                }
            }
            catch (Exception e)
            {
                EmbedBuilder error = new EmbedBuilder();
                error.Title = Locale.format("errorTitle");
                // A ChatCommandException's text is shown as is; any other exception shows the
                // generic "unknown" string and logs its stack trace to the console.
                if (e is ChatCommandException)
                {
                    error.Color = new Color(255,60,60);
                    error.Description = e.Message;
                }
                else
                {
                    error.Color = Color.DarkRed;
                    error.Description = Locale.format("unknown");
                    logger.Warning("\n" + e.StackTrace);
                    
                }
                message.Channel.SendMessageAsync("", false, error.Build());
            }
        }
        public void usage(SocketMessage message, string sub = " ")
        {
            if (isSub)
            {
                // The default " " means no deeper subcommand; each level prepends its own name, so
                // a chain say, add, x reaches say with sub " add x".
                if (sub == " ") { sub = ""; }
                ((ChatCommand)parent).usage(message, " " + name + sub);
            }
            else
            {
                if (sub == " ") { sub = ""; }
                EmbedBuilder error = new EmbedBuilder();
                error.WithTitle(Locale.format("errorTitle"));
                Item currParent = this;
                usageText = "." + currParent.name;
                // Builds a dotted locale key from the parent chain; the loop stops once the parent
                // of the current item is MainClass, or at MainClass itself.
                do
                {
                    currParent = currParent.parent;
                    usageText = "." + currParent.name + usageText;
                } while (currParent.parent != null && currParent.parent.name != MainClass.instance.name);
                // Trace: say in module Fun with sub " add" gives ".Fun.say", then "Fun.say" +
                // ".add" + ".Usage" = "Fun.say.add.Usage"; Locale lower-cases keys on lookup.
                usageText = usageText.Substring(1, usageText.Length-1) + sub.Replace(" ", ".").ToLower() + ".Usage";
                // The command part uses the configured prefix, e.g. "-say add", followed by the
                // localized usage text.
                string usage = Item.config.prefix.ToLower() + this.name.ToLower()+sub.ToLower() + " " + Locale.format(usageText);
                error.Description = Locale.format("usage", usage);
                error.Color = new Color(255, 60, 60);
                message.Channel.SendMessageAsync("", false, error.Build());
            }
        }
    }

}
