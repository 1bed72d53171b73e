using Discord;
using Discord.WebSocket;
using DSTXFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

///<summary>Command, aka a "/say"</summary>
namespace DSTXFramework
{
    /// <summary>
    /// Registers under a lower-cased name; prerun removes the command word before calling run.
    /// </summary>
    public abstract class Command : Item
    {
        public static Dictionary<String, Command> publicCommands = new Dictionary<string, Command>();
        /// <summary>
        /// Command body
        /// </summary>
        /// <param name="message">Message object from Discord.NET</param>
        /// <param name="args">All the arguments you put in your message, first one is a command name and such</param>
        public abstract void run(SocketMessage message, string[] args);
        string args;
        /// <summary>
        /// Registers given command object in your module
        /// </summary>
        /// <param name="name">Name of Command. Example: for command "/say" specify "say"</param>
        /// <param name="parent">Parent module</param>
        public Command(string name, Item parent) : base(name, parent)
        {
            if (!publicCommands.ContainsKey(name.ToLower()))
            {
                publicCommands.Add(name.ToLower(), this);
            }
            else
            {
                logger.Error("Can't override "+publicCommands[name.ToLower()].parent.name + "'s "+ publicCommands[name.ToLower()].name + " command");
            }
        }

        /// <summary>
        /// NOT TO BE USED! 
        /// </summary>
        public void prerun(SocketMessage message, string[] args)
        {
            List<string> argss = new List<string>(args);

            // Throws on an empty array, since args[0] is expected to be the command word.
            argss.RemoveAt(0);
            run(message, argss.ToArray());
        }
    }
}
