namespace DSTXFramework
{
    /// <summary>
    /// Loaded from config.json; prefix and language are used when the file leaves them out.
    /// </summary>
    public class Config
    {
        public string prefix = "-";
        public string language = "English";
        public string tokenBot;
        public string tokenUser;
        /// <summary>
        /// Only owners is read by isOwner.
        /// </summary>
        public ulong[] ownerRoles;
        public ulong[] owners;
    }
}
