namespace NGPluginManager
{
    /// <summary>
    /// Why a plug-in file could not be imported.
    /// </summary>
    public enum ExceptionType
    {
        PluginZipFileCorrupted,
        PluginNameStructFileConflict,
        PluginFileNonExist,
        PluginLicenseIncomplete,
        PluginMetadataConflict,
        PluginFTDIFileConflict,
        PluginIsForUpdateOnly
    }
}
