/*
 * Base node of a named tree: each item keeps its name, a link to its parent and a Logger tagged
 * with itself. Items that implement ISaveable join the saved list during construction, and the
 * config is shared by all items.
 */
using System.Collections.Generic;

namespace DSTXFramework
{
    public class Item
    {
        public Logger logger;
        public string name;
        public Item parent;
        public static Config config;
        public Dictionary<string, Item> Children = new Dictionary<string, Item>();
        /// <summary>
        /// NOT TO BE USED!. For internal use only.
        /// </summary>
        public Item(string name, Item parent)
        {
            this.name = name;
            this.parent = parent;
            this.logger = new Logger() { parent = this };
            if(this is ISaveable)
            {
                (this as ISaveable).init();
            }
            
        }
    }
}
