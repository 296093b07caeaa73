namespace SerializeHelper.Model
{
    /// <summary>
    /// Handed to the caller's save dialog on export; the caller sets FileName to the chosen file.
    /// </summary>
    public class ExportSettingsParameters
    {
        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>
    /// Handed to the caller's open dialog on import.
    /// </summary>
    public class ImportSettingsParamters
    {
        public string DefaultExt { get; set; }

        public string Filter { get; set; }
    }

    /// <summary>
    /// The caller's answer on import: whether a file was chosen, and which.
    /// </summary>
    public class ImportSettingsReturnParamters
    {
        public bool Success { get; set; }

        public string FileName { get; set; }
    }
}
