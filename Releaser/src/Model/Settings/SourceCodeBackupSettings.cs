/*
 * Holds the options for archiving the source tree into a zip with an optional password: whether a
 * backup runs, the target folder and file name, and a list of exclude patterns. Only the excludes
 * list raises PropertyChanged, and its setter compares by reference.
 */
using Releaser.Annotations;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
  public class SourceCodeBackupSettings : INotifyPropertyChanged
  {
    #region Private Fields

    private List<string> _zipSourceCodeExcludes;

    #endregion

    #region Public Properties

    public bool ArchivateSourcecode { get; set; }

    public bool AskForZipSourcesToPath { get; set; }
    public bool SourceCodeBackupEnabled { get; set; }
    public string ZipSourcesFilename { get; set; }

    /// <summary>
    /// The AsParameter flags are XmlIgnore, so they are not stored and start false on every new
    /// object.
    /// </summary>
    [XmlIgnore]
    public bool ZipSourcesFilenameAsParameter { get; set; }

    public string ZipSourcesPassword { get; set; }
    public string ZipSourcesTo { get; set; }

    [XmlIgnore]
    public bool ZipSourcesToAsParameter { get; set; }

    public List<string> ZipSourceCodeExcludes
    {
      get => _zipSourceCodeExcludes;
      set
      {
        // Reference comparison, so only a different list instance notifies; adding entries to the
        // current list does not.
        if (Equals(value, _zipSourceCodeExcludes))
          return;
        _zipSourceCodeExcludes = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region Constructors

    public SourceCodeBackupSettings() { ZipSourceCodeExcludes = new List<string>(); }

    /// <summary>
    /// The parameterless constructor leaves the list empty; only this overload adds the four
    /// default excludes bin/, obj/, packages/ and .vs/, and its flag value is never read.
    /// </summary>
    public SourceCodeBackupSettings(bool init)
      : this() => ZipSourceCodeExcludes.AddRange(new[] { "bin/", "obj/", "packages/", ".vs/", });

    #endregion

    #region Protected Methods

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

    #endregion

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

  }
}
