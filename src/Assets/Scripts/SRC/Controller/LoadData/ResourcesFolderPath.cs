/*
 * Constant path strings for data, sound and UI resource folders.
 */
namespace Controller.LoadData
{
    /// <summary>
    /// Handles resources paths.
    /// </summary>
    public static class ResourcesFolderPath
    {
        /// <summary>
        /// The {0} placeholder must be filled by formatting before this is used as a path.
        /// </summary>
        public const string DataFolder = "Data/{0}/";
        public const string DataFolderInGame = "DataInGame";
        
        public const string SoundFolder = "Sounds/";
        public const string DataSounds = "DataSounds";
        
        public const string UIFolder = "UI/";
    }
}
