using System.Collections.Generic;
/// <summary>
/// Interface for data from modules to be written in files
/// </summary>
namespace DSTXFramework
{
    public interface ISaveable
    {
        /// <summary>
        /// Shared registry; Item's constructor adds every ISaveable when it is created.
        /// </summary>
        public static List<ISaveable> list = new List<ISaveable>();
        /// <summary>
        /// Method to specify if your module supports data saving
        /// </summary>
        public void init()
        {
            list.Add(this);
        }
        /// <summary>
        /// Method for writing data in files
        /// </summary>
        public void save()
        {
            // Only logs by default; implementers override this to write their data.
            if (this is Item)
            {
                (this as Item).logger.Success("Saving data...");
            }
        }
        /// <summary>
        /// NOT TO BE USED!
        /// </summary>
        public static void saveAll()
        {
            // Calls save on each entry in order; an exception stops the remaining saves.
            foreach (ISaveable saveable in list)
            {
                saveable.save();
            }
        }
    }
}
