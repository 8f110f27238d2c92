namespace Utils.SaveGame
{
    /// <summary>
    /// !!! Please do not change the structure of this struct
    /// </summary>
    public struct SaveGameHeader
    {
        public string FilePath;
        public string ApplicationProductName;
        public string ApplicationVersion;
        public string Name;
        public string Description;
        public long Time;
        /// <summary>
        /// AdditionalData is null in a default header, so check it before reading its length.
        /// </summary>
        public byte[] AdditionalData;
    }
}
