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
        /// <summary>
        /// Base URL of Discord's REST API, e.g. "http://127.0.0.1:5005/api/v10/"; Discord's own when unset.
        /// </summary>
        public string apiUrl;
    }
}
