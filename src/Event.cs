using Discord;
using Discord.WebSocket;
using DSTXFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

///<summary>Event provider, not stable yet so please be patient</summary>
namespace DSTXFramework
{
    /// <summary>
    /// Event in Discord client, like "User joined a server"
    /// </summary>
    public abstract class Event : Item
    {
        public static Dictionary<string, Event> publicEvents = new Dictionary<string, Event>();
        public Event(string name, Item parent) : base(name, parent) {
            // Keys are "parent-name" in lower case, so two modules may use the same event name.
            if (!publicEvents.ContainsKey(parent.name.ToLower()+"-"+name.ToLower()))
            {
                publicEvents.Add(parent.name.ToLower() + "-" + name.ToLower(), this);
            }
            else
            {
                logger.Error("Can't override events");
            }
            
        }
    }
}
