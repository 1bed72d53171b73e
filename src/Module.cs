using DSTXFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;


namespace DSTXFramework
{
    /// <summary>
    /// Module itself, all events, chat commands and commands must be in your module class in order to be registered in the framework
    /// </summary>
    public abstract class Module : Item
    {
        public string dataDirectory;
        /// <summary>
        /// List of all global modules
        /// </summary>
        public static Dictionary<string, Module> publicModules = new Dictionary<string, Module>();
        /// <summary>
        /// List of all module chat commands
        /// </summary>
        public Dictionary<string, ChatCommand> ccommands = new Dictionary<string, ChatCommand>();
        /// <summary>
        /// List of all module commands
        /// </summary>
        public Dictionary<string, Command> commands = new Dictionary<string, Command>();
        /// <summary>
        /// List of all module events
        /// </summary>
        public Dictionary<string, Event> events = new Dictionary<string, Event>();
        /// <summary>
        /// Module description
        /// </summary>
        public string description = "No description.";
        /// <summary>
        /// Actual module class, must be inherited by your module class. Automatic property is dataDirectory
        /// </summary>
        /// <param name="name">Name of your module, for identification, no need in using it</param>
        public Module(string name) : base(name, MainClass.instance) {
            // Relative path with the platform's separators, resolved from the working directory.
            this.dataDirectory = Path.Combine("modules", name) + Path.DirectorySeparatorChar;
            // A module's strings replace earlier ones with the same key, since modules load in
            // order.
            if (File.Exists(this.dataDirectory + "locale.json")) { Locale.addStrings(JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(this.dataDirectory + "locale.json"))); }
            // Add throws on a duplicate module name, which stops the constructor.
            publicModules.Add(name, this);
        }
        /// <summary>
        /// NOT TO BE USED!
        /// </summary>
        public void addCommand(Command com)
        {
            try
            {
                // Dictionary.Add throws on a duplicate name; the catch logs it and the first
                // registration stays.
                this.commands.Add(com.name, com);
                logger.Success("Registered command " + com.name);
            }
            catch (Exception e)
            {
                this.logger.Error(e.StackTrace);
            }
        }
        /// <summary>
        /// NOT TO BE USED!
        /// </summary>
        public void addChatCommand(ChatCommand com)
        {
            try
            {
                this.ccommands.Add(com.name, com);
                logger.Success("Registered chat command " + com.name);
            }
            catch (Exception e)
            {
                this.logger.Error(e.StackTrace);
            }
        }
        /// <summary>
        /// Method that registers created events in the module
        /// </summary>
        public void addEvent(Event ev)
        {
            try
            {
                this.events.Add(ev.name, ev);
                logger.Success("Registered event " + ev.name);
            }
            catch (Exception e)
            {
                this.logger.Error(e.StackTrace);
            }
        }
    }
}
