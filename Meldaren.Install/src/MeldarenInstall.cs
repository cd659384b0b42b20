namespace Meldaren.Install
{
    /// <summary>
    /// Names of setup properties holding folder paths; the values must match the property names
    /// used by the installer exactly, so renaming a constant's text breaks the lookup.
    /// </summary>
    public static class MeldarenInstall
    {
        /// <summary>
        /// The Key Export Folder Path property.
        /// </summary>
        public const string KeyExportFolderPath = "KeyExportFolderPath";

        /// <summary>
        /// The Collection Files Save Path property.
        /// </summary>
        public const string CollectionFilesSavePath = "CollectionFilesSavePath";

        /// <summary>
        /// The Plus 2 Rejection File Path property.
        /// </summary>
        public const string Plus2RejectionFilePath = "Plus2RejectionFilePath";

        /// <summary>
        /// The Rejection Files Save Path property.
        /// </summary>
        public const string RejectionFilesSavePath = "RejectionFilesSavePath";

        /// <summary>
        /// The Direct Debit Folder Path property.
        /// </summary>
        public const string DirectDebitFolderPath = "DirectDebitFolderPath";
    }
}
