namespace FileManagementHelper.Helper
{
    /// <summary>
    /// Compression of a new archive; GoodCompression and Ultra both give the best zip compression.
    /// </summary>
    public enum CompressionLevel
    {
        None,
        GoodSpeed,
        Normal,
        GoodCompression,
        Ultra
    }
}
