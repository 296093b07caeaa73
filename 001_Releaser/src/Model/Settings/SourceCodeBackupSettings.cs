namespace Releaser.Model.Settings
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Xml.Serialization;

  using Releaser.Annotations;
  using Releaser.Helpers;

  /// <summary>
  /// The source code backup settings.
  /// </summary>
  public class SourceCodeBackupSettings : INotifyPropertyChanged
  {
    /// <summary>
    /// Gets or sets a value indicating whether archivate sourcecode.
    /// </summary>
    public bool ArchivateSourcecode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether ask for zip sources to path.
    /// </summary>
    public bool AskForZipSourcesToPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether source code backup enabled.
    /// </summary>
    public bool SourceCodeBackupEnabled { get; set; }

    /// <summary>
    /// Gets or sets the sourcecode filename.
    /// </summary>
    public string ZipSourcesFilename { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether ZIPSOURCESFILENAME parameter should be defined in project settings
    /// </summary>
    [XmlIgnore]
    public bool ZipSourcesFilenameAsParameter { get; set; }

    /// <summary>
    /// Gets or sets the zip sources password.
    /// </summary>
    public string ZipSourcesPassword { get; set; }

    /// <summary>
    /// Gets or sets the path to zip the sources to.
    /// </summary>
    public string ZipSourcesTo { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether ZIPSOURCESTO parameter should be defined in project settings
    /// </summary>
    [XmlIgnore]
    public bool ZipSourcesToAsParameter { get; set; }

    /// <summary>
    /// Gets or sets the ZipSourceCodeExcludes.
    /// </summary>
    public List<string> ZipSourceCodeExcludes { get; set; }

    #region Events

    /// <summary>
    /// Property changed event handler field.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Methods

    /// <summary>
    /// The on property changed.
    /// </summary>
    /// <param name="propertyName">
    /// The property name.
    /// </param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // None of the auto-properties invoke this; the AsParameter flags are also not serialized and
      // reset to false on load.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
