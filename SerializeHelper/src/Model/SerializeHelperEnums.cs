namespace SerializeHelper.Model
{
    /// <summary>
    /// Picks the writer in SaveObjectToBinary; a file must be read back with the same method.
    /// </summary>
    public enum BinarySerializationMethod
    {
        BianryFormatter,
        Salar,
        SalarWithCompression
    }

    public enum SettingsFileType
    {
        XML,
        Binary
    }

    public enum BackupSettingsType
    {
        None,
        Daily,
        Weekly,
        EverySave
    }
}
