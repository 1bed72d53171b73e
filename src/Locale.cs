using Discord;
using Discord.WebSocket;
using DSTXFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace DSTXFramework
{
    public static class Locale
    {
        /// <summary>
        /// Global list of strings, don't touch unless absolutely necessary
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> list = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Global list of language for guilds set with .dstx language
        /// </summary>
        public static Dictionary<ulong, string> guildsLanguages = new Dictionary<ulong, string>();
        /// <summary>
        /// Adds strings from given Dictionary<string, Dictionary<string, string> in the Locale class
        /// </summary>
        public static void addStrings(Dictionary<string, Dictionary<string, string>> list)
        {
            foreach (string locale in list.Keys)
            {
                // Language names and text keys are stored in lower case, so lookups ignore case.
                if (!Locale.list.ContainsKey(locale.ToLower()))
                {
                    Logger.root.Log("Created locale " + locale);
                    Locale.list.Add(locale.ToLower(), new Dictionary<string, string>());
                }
                foreach (string str in list[locale].Keys)
                {
                    if (Locale.list[locale.ToLower()].ContainsKey(str.ToLower()))
                    {
                        Logger.root.Warning("Replaced locale string " + Locale.list[locale.ToLower()][str.ToLower()] + " with " + list[locale][str]);
                        Locale.list[locale.ToLower()].Remove(str.ToLower());
                    }
                    Locale.list[locale.ToLower()].Add(str.ToLower(), list[locale][str]);
                }
                
            }
        }
        /// <summary>
        /// Formats given string with args for specified guild in SocketMessage
        /// </summary>
        public static string format(SocketMessage message, string text, params string[] args)
        {
            SocketGuildChannel guildChannel = message.Channel as SocketGuildChannel;
            // Messages outside a guild, or from guilds with no saved choice, use the configured
            // default language.
            if (guildChannel != null && guildsLanguages.ContainsKey(guildChannel.Guild.Id))
            {
                return formatL(text, guildsLanguages[guildChannel.Guild.Id], args);
            }
            else
            {
                return formatL(text, Item.config.language, args);
            }
        } 
        /// <summary>
        /// Formats given string with args for default global language
        /// </summary>
        public static string format(string text, params string[] args)
        {
            return formatL(text, Item.config.language, args);
        }
        /// <summary>
        /// Formats given string with args with specified language
        /// </summary>
        public static string formatL(string text, string locale, params string[] args)
        {
            // An unknown language returns the key itself without formatting.
            if (list.ContainsKey(locale.ToLower()) == false)
            {
                Logger.root.Warning(locale + " locale is missing");
                return text;
            }
            if (list[locale.ToLower()].ContainsKey(text.ToLower()) == false)
            {
                Logger.root.Warning("Text \"" + text + "\" in " + locale + " locale is missing");
                // A missing text falls back to the "english" table; that table must exist or this
                // lookup throws.
                if (list["english"].ContainsKey(text.ToLower()))
                {
                    // String.Format throws if the text uses a placeholder index beyond the given
                    // args.
                    return String.Format(list["english"][text.ToLower()], args);
                }
                else
                {
                    Logger.root.Warning("Text \"" + text + "\" in English locale is missing");
                    return text;
                }
            }
            return String.Format(list[locale.ToLower()][text.ToLower()], args);
        }
    }
}
