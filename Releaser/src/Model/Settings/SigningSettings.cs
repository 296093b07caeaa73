/*
 * Models code-signing configuration: single files and whole folders to sign, the signing tool's
 * path and parameters, and a sign key kept in encrypted form. StaticSignFile and FolderToSign are
 * plain data items held in ObservableCollections by SigningSettings, whose guarded setters raise
 * PropertyChanged only on a real change. The key is stored only as EncryptedSignKey. SignKey is an
 * XmlIgnore view that decrypts on every read and encrypts on every write, so the plain key is
 * never written to the XML file.
 */
using Cryptor;
using GalaSoft.MvvmLight;
using Releaser.Annotations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
  [Serializable]
  public class StaticSignFile
  {
    #region  Constructors

    /// <summary>
    /// New entries start active unless Active is set afterwards.
    /// </summary>
    public StaticSignFile() { Active = true; }

    #endregion

    #region  Properties

    public bool          Active      { get; set; }
    public string        FilePath    { get; set; }
    public SigningTime   SigningTime { get; set; }

    #endregion

    #region  Methods

    /// <summary>
    /// Display text is the file name without its directory, e.g. C:\build\app.exe gives app.exe;
    /// with no path set it is the literal "Null".
    /// </summary>
    public override string ToString()
    {
      if (FilePath == null)
        return "Null";
      return System.IO.Path.GetFileName(FilePath);
    }

    #endregion
  }

  [Serializable]
  public class FolderToSign
  {
    #region  Properties

    /// <summary>
    /// Active and OnlyUnsigned default to true through initializers, which run before any later
    /// assignment overrides them.
    /// </summary>
    public bool   Active        { get; set; } = true;
    /// <summary>
    /// Comma-separated file types; FileTypesList is a list view over this same string and is not
    /// saved separately.
    /// </summary>
    public string FileTypes     { get; set; }
    public string Name          { get; set; }
    public bool   OnlyUnsigned  { get; set; } = true;
    public string Path          { get; set; }
    public SigningTime SigningTime  { get; set; }
    public string Excludes { get; set; }

    [XmlIgnore]
    public List<string> FileTypesList
    {
      get
      {
        // Split keeps spaces and drops empty entries: "exe, dll," gives ["exe", " dll"]. A null
        // FileTypes gives a null list.
        return FileTypes?.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
      }
      // Joins with commas and no spaces, so ["exe", "dll"] becomes "exe,dll"; a null or empty list
      // stores null, and reading back then gives null rather than an empty list.
      set => FileTypes = value != null && value.Any() ? string.Join(",", value) : null;
    }

    #endregion

    #region  Methods

    /// <summary>
    /// Returns Name, which is null for an unnamed folder.
    /// </summary>
    public override string ToString() => Name;

    #endregion
  }

  [Serializable]
  public class SigningSettings : INotifyPropertyChanged
  {
    #region  Private Fields

    private bool                          _buildSignFiles;
    private string                        _signToolParameters;
    private string                        _signToolPath;
    private bool                          _singingEnabled;
    /// <summary>
    /// Both collections stay null until assigned, since the constructor sets nothing.
    /// </summary>
    private ObservableCollection<StaticSignFile> _staticSignFiles;
    private ObservableCollection<FolderToSign>   _foldesToSign;
    private bool _postBuildSignFiles;
    private bool _noErrorWhenNoFilesFound;

    #endregion

    #region  Properties

    public bool BuildSignFiles
    {
      get => _buildSignFiles;
      set
      {
        if (value == _buildSignFiles)
          return;
        _buildSignFiles = value;
        OnPropertyChanged();
      }
    }

    public bool PostBuildSignFiles
    {
      get => _postBuildSignFiles;
      set
      {
        if (value == _postBuildSignFiles)
          return;
        _postBuildSignFiles = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Auto-properties like this one raise no PropertyChanged, unlike the guarded setters around
    /// them.
    /// </summary>
    public bool EnableCustomSignToolParameters { get; set; }

    public string SignToolParameters
    {
      get => _signToolParameters;
      set
      {
        if (value == _signToolParameters)
          return;
        _signToolParameters = value;
        OnPropertyChanged();
      }
    }

    public bool EnableCustomSignToolPath  { get; set; }

    public string SignToolPath
    {
      get => _signToolPath;
      set
      {
        if (value == _signToolPath)
          return;
        _signToolPath = value;
        OnPropertyChanged();
      }
    }

    public bool SingingEnabled
    {
      get => _singingEnabled;
      set
      {
        if (value == _singingEnabled)
          return;
        _singingEnabled = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<StaticSignFile> StaticSignFiles
    {
      get => _staticSignFiles;
      set
      {
        // ObservableCollection does not override Equals, so only a different collection instance
        // notifies; changes to items inside it surface through the collection's own
        // CollectionChanged, not through this class.
        if (Equals(value, _staticSignFiles))
          return;
        _staticSignFiles = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<FolderToSign> FoldesToSign
    {
      get => _foldesToSign;
      set
      {
        if (Equals(value, _foldesToSign))
          return;
        _foldesToSign = value;
        OnPropertyChanged();
      }
    }

    public bool NoErrorWhenNoFilesFound
    {
      get => _noErrorWhenNoFilesFound;
      set
      {
        if (value == _noErrorWhenNoFilesFound)
          return;
        _noErrorWhenNoFilesFound = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Plain auto-property without notification.
    /// </summary>
    public bool EnableCustomSignKey { get; set; }

    public string EncryptedSignKey { get; set; }

    [XmlIgnore]
    public string SignKey
    {
      // Decrypts on every read; nothing is cached, so each access runs Cryptor again.
      get => Cryptor.Cryptor.Decrypt(EncryptedSignKey);
      set
      {
        // Encrypts before storing and notifies only under the name SignKey; no event names
        // EncryptedSignKey, although that is the value that changed.
        EncryptedSignKey = Cryptor.Cryptor.Encrypt(value);
        OnPropertyChanged();
      }
    }

    #endregion

    #region  Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region  Constructors

    /// <summary>
    /// Leaves every field at its default: collections null, strings null and flags false.
    /// </summary>
    public SigningSettings() { }

    #endregion

    #region  Methods

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

    #endregion
  }
}
