namespace Releaser.Model.Settings
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Text;
  using System.Xml.Serialization;

  using Releaser.Annotations;
  using Releaser.Helpers;

  /// <summary>
  /// A single file to sign at a chosen time; FilePath starts null and SigningTime defaults to
  /// Build.
  /// </summary>
  [Serializable]
  public class StaticSignFile
  {
    /// <summary>
    /// Gets or sets a value indicating whether active.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets the file path.
    /// </summary>
    public string FilePath { get; set; } = null;

    /// <summary>
    /// Gets or sets the signing time.
    /// </summary>
    public SigningTime SigningTime { get; set; } = SigningTime.Build;

    /// <summary>
    /// The to string.
    /// </summary>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    public override string ToString()
    {
      // Renders as "x path:time" when active and "- path:time" otherwise, e.g. "x
      // C:\a.dll:Build".
      return $"{(this.Active ? "x" : "-")} {this.FilePath}:{this.SigningTime}";
    }
  }

  /// <summary>
  /// A directory whose matching files are signed; FileTypes is stored as a CSV string, and the list
  /// property below is a non-serialized view over it.
  /// </summary>
  [Serializable]
  public class FolderToSign
  {
    /// <summary>
    /// Gets or sets a value indicating whether active.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets the file types.
    /// </summary>
    public string FileTypes { get; set; } = null;

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; } = null;

    /// <summary>
    /// Gets or sets the destination files directory relative path.
    /// </summary>
    public string Path { get; set; } = null;

    /// <summary>
    /// Gets or sets the signing time.
    /// </summary>
    public SigningTime SigningTime { get; set; } = SigningTime.Build;

    /// <summary>
    /// Gets or sets a value indicating whether only unsigned.
    /// </summary>
    public bool OnlyUnsigned { get; set; }

    /// <summary>
    /// Gets or sets the Excludes.
    /// </summary>
    public string Excludes { get; set; } = null;

    /// <summary>
    /// Gets or sets the file types list.
    /// </summary>
    [XmlIgnore]
    public List<string> FileTypesList
    {
      get
      {
        // Each type is lower-cased on read, so comparisons against it should use lower-case
        // extensions.
        return this.FileTypes.ToList(s => s.ToLower());
      }

      set
      {
        // Writing the list replaces the whole CSV string; changing the returned list in place does
        // not update FileTypes.
        this.FileTypes = value.ToCsv(true);
      }
    }

    /// <summary>
    /// The to string.
    /// </summary>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    public override string ToString()
    {
      var builder = new StringBuilder();

      // Empty or null FileTypes and Excludes are left out entirely, while Name and Path are always
      // written even when null.
      builder.Append(this.Active ? "x" : "-");
      builder.Append(" ");
      builder.Append(this.Name);
      builder.Append(":");
      builder.Append(this.Path);

      if (!string.IsNullOrEmpty(this.FileTypes))
      {
        builder.Append(", ");
        builder.Append(this.FileTypes);
      }

      builder.Append(", ");
      builder.Append(this.SigningTime);
      // The arrow comes before the optional flags, e.g. "x Bin:out, *.dll, AfterBuild ->,
      // OnlyUnsigned".
      builder.Append(" ->");

      if (this.OnlyUnsigned)
      {
        builder.Append(", ");
        builder.Append(nameof(OnlyUnsigned));
      }

      if (!string.IsNullOrEmpty(this.Excludes))
      {
        builder.Append(", ");
        builder.Append(nameof(Excludes));
        builder.Append(":");
        builder.Append(this.Excludes);
      }

      return builder.ToString();
    }
  }

  /// <summary>
  /// Groups the signing switches, tool and key options and the file and folder lists; SignKey is
  /// kept out of XML and only EncryptedSignKey is serialized.
  /// </summary>
  [Serializable]
  public class SigningSettings : INotifyPropertyChanged
  {
    /// <summary>
    /// Gets or sets a value indicating whether build sign files.
    /// </summary>
    public bool BuildSignFiles { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether post build sign files.
    /// </summary>
    public bool PostBuildSignFiles { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a custom set of Parameters for SignTool should be used
    /// </summary>
    public bool EnableCustomSignToolParameters { get; set; }

    /// <summary>
    /// Gets or sets the predefined set of Parameters for SignTool (e.g. files to sign)
    /// </summary>
    public string SignToolParameters { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a custom signtool path should be used
    /// </summary>
    public bool EnableCustomSignToolPath { get; set; }

    /// <summary>
    /// Gets or sets the signtool path.
    /// </summary>
    public string SignToolPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether singing enabled.
    /// </summary>
    public bool SingingEnabled { get; set; }

    /// <summary>
    /// Gets or sets the static sign files.
    /// </summary>
    public ObservableCollection<StaticSignFile> StaticSignFiles { get; set; }

    /// <summary>
    /// Gets or sets the folders to sign.
    /// </summary>
    public ObservableCollection<FolderToSign> FoldesToSign { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether no error when no files found.
    /// </summary>
    public bool NoErrorWhenNoFilesFound { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a custom key for singing should be used
    /// </summary>
    public bool EnableCustomSignKey { get; set; }

    /// <summary>
    /// Gets or sets the encrypted sign key
    /// </summary>
    public string EncryptedSignKey { get; set; }

    /// <summary>
    /// Gets or sets the Key for signing files (which will be encrypted when settings are serialized)
    /// </summary>
    [XmlIgnore]
    public string SignKey { get; set; }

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
      // Property setters here do not raise this, so UI updates rely on other notification paths.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
