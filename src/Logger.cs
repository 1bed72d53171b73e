/*
 * Writes console lines tagged with the owning item's name, in one color per level, and leaves that
 * color set after the call. Each method returns true when the write succeeds. When the write
 * throws, it prints the stack trace and returns false, which LogAsync in MainClass uses to detect
 * failure.
 */
using Discord;
using System;

namespace DSTXFramework
{
    public class Logger
    {
        public static Logger root = MainClass.instance.logger;
        /// <summary>
        /// Set by Item's constructor to the item that owns this logger; its name becomes the
        /// bracketed tag.
        /// </summary>
        public Item parent;
        /// <summary>
        /// Logs RED text into the console in format "[ModuleName/ClassName]: text"
        /// </summary>
        public bool Error(string text)
        {
            try
            {
                Console.ForegroundColor = ConsoleColor.Red;
                // The line reads "[name] text"; if parent is null, the exception lands in the
                // catch and the method returns false.
                Console.Out.WriteLineAsync("[" + this.parent.name + "] " + text);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Logs YELLOW text into the console in format "[ModuleName/ClassName]: text"
        /// </summary>
        public bool Warning(string text)
        {
            try
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Out.WriteLineAsync("[" + this.parent.name + "] " + text);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Logs CYAN text into the console in format "[ModuleName/ClassName]: text"
        /// </summary>
        public bool Success(string text)
        {
            try
            {
                Console.ForegroundColor = ConsoleColor.Cyan;
                Console.Out.WriteLineAsync("[" + this.parent.name + "] " + text);
                return true;
            }
            catch (Exception e) 
            {
                Console.WriteLine(e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Logs GRAY text into the console in format "[ModuleName/ClassName]: text"
        /// </summary>
        public bool Log(string text)
        {
            try
            {
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Out.WriteLineAsync("[" + this.parent.name + "] " + text);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// NOT TO BE USED!
        /// </summary>
        public bool Log(string text, LogSeverity logSeverity)
        {
            // Maps Discord.Net severities onto the four levels: Critical and Error to red, Warning
            // to yellow, and Info, Verbose and Debug to gray; any other value leaves result false.
            bool result = false;
            if(logSeverity == LogSeverity.Critical || logSeverity == LogSeverity.Error)
            {
                result = Error(text);
            }
            if(logSeverity == LogSeverity.Warning)
            {
                result = Warning(text);
            }
            if(logSeverity == LogSeverity.Info || logSeverity == LogSeverity.Verbose || logSeverity == LogSeverity.Debug )
            {
                result = Log(text);
            }
            return result;
        }
    }
}
