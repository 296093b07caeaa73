/*
 * Keeps settings for the machine rather than a profile: paths to MSBuild, tf and the sign tool,
 * NuGet arguments, an encrypted sign key, log cleanup, build-machine identity and the shared
 * profile folder. Nearly every setter raises PropertyChanged only when the value changes.
 * PathVariables also forwards edits inside its collection as a PathVariables change. The
 * parameterless constructor leaves the tool paths null. The bool overload fills in fixed tool
 * locations through the two Load…Defaults methods, which can also be called later to reset those
 * values.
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
  public class SystemSettings : INotifyPropertyChanged
  {

    #region  Private Fields

    private int?                                  _settingsVersion;
    private ObservableCollection<PathVariable>    _pathVariables;
    private string                                _msBuildPath;
    private string                                _tfPath;
    private string                                _tfExcecuteParemeters;
    private string                                _signToolPath;
    private string                                _signToolParameters;
    private int?                                  _cleanupLogsAfter;
    private bool                                  _isBuildmachine;
    private List<string>                          _builderNames;
    private string                                _pathToSharedProfiles;

    #endregion

    #region  Properties

    public int? SettingsVersion
    {
      get => _settingsVersion;
      set
      {
        if (value == _settingsVersion)
          return;
        _settingsVersion = value;
        OnPropertyChanged();
      }
    }
    public ObservableCollection<PathVariable> PathVariables
    {
      // The lazy branch stores a collection without the CollectionChanged subscription that the
      // setter adds, so edits to it stay silent; the constructor avoids this by assigning through
      // the setter.
      get => _pathVariables ?? ( _pathVariables = new ObservableCollection<PathVariable>() );
      set
      {
        if (Equals(value, _pathVariables))
          return;
        _pathVariables = value;
        // Each assigned collection gets a handler that turns add, remove and replace into
        // PropertyChanged; CallerMemberName inside the lambda still resolves to PathVariables, the
        // enclosing property.
        _pathVariables.CollectionChanged += (sender, args) =>
        {
          OnPropertyChanged();
        };
        OnPropertyChanged();
      }
    }
    public string MsBuildPath
    {
      get => _msBuildPath;
      set
      {
        if (value == _msBuildPath)
          return;
        _msBuildPath = value;
        OnPropertyChanged();
      }
    }
    public string TfPath
    {
      get => _tfPath;
      set
      {
        if (value == _tfPath)
          return;
        _tfPath = value;
        OnPropertyChanged();
      }
    }
    public string TfExcecuteParemeters
    {
      get => _tfExcecuteParemeters;
      set
      {
        if (value == _tfExcecuteParemeters)
          return;
        _tfExcecuteParemeters = value;
        OnPropertyChanged();
      }
    }

    private string _nugetCliArguments;

    public string NugetCliArguments
    {
      get => _nugetCliArguments;
      set
      {
        if (value == _nugetCliArguments)
          return;
        _nugetCliArguments = value;
        OnPropertyChanged();
      }
    }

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

    /// <summary>
    /// Auto-property without notification; it is the persisted form of SignKey.
    /// </summary>
    public string EncryptedSignKey { get; set; }

    [XmlIgnore]
    public string SignKey
    {
      // Same decrypt-on-read, encrypt-on-write scheme as SigningSettings.SignKey, but it works on
      // this object's own key.
      get => Cryptor.Cryptor.Decrypt(EncryptedSignKey);
      set
      {
        EncryptedSignKey = Cryptor.Cryptor.Encrypt(value);
        OnPropertyChanged();
      }
    }

    public int? CleanupLogsAfter
    {
      get => _cleanupLogsAfter;
      set
      {
        if (value == _cleanupLogsAfter)
          return;

        _cleanupLogsAfter = value;
        OnPropertyChanged();
      }
    }

    public bool IsBuildmachine
    {
      get => _isBuildmachine;
      set
      {
        if (value == _isBuildmachine)
          return;
        _isBuildmachine = value;
        OnPropertyChanged();
      }
    }

    public List<string> BuilderNames
    {
      get => _builderNames;
      set
      {
        // For List<string>, == compares references, so a new list holding the same names still
        // notifies.
        if (value == _builderNames)
          return;
        _builderNames = value;
        OnPropertyChanged();
      }
    }

    [XmlIgnore]
    public string BuilderNamesString
    {
      // Joins with commas and no spaces: ["a", "b"] gives "a,b", and a null list gives null.
      get => BuilderNames == null ? null : string.Join(",", BuilderNames);
      // Splits without trimming or dropping empty entries, so "a, b" gives ["a", " b"] and ""
      // gives one empty entry; null clears the list. Assignment goes through BuilderNames, so the
      // event names BuilderNames, not BuilderNamesString.
      set => BuilderNames = value?.Split(',').ToList();
    }

    public string PathToSharedProfiles
    {
      get => _pathToSharedProfiles;
      set
      {
        if (value == _pathToSharedProfiles)
          return;
        _pathToSharedProfiles = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region  Events

    /// <summary>
    /// NonSerialized on the event's backing field keeps subscribed handlers out of serialization by
    /// formatters that honor the attribute.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region  Constructors

    /// <summary>
    /// Assigns through the setter so that the initial collection gets its CollectionChanged
    /// forwarding.
    /// </summary>
    public SystemSettings() => PathVariables = new ObservableCollection<PathVariable>();

    /// <summary>
    /// The flag is not read; this overload runs the parameterless constructor and then both default
    /// loaders.
    /// </summary>
    public SystemSettings(bool initialize)
      : this()
    {
      LoadGeneralSettingsDefaults();
      LoadSigningSettingsDefaults();
    }

    #endregion

    /// <summary>
    /// Overwrites the current sign tool path and parameters with fixed values; each assignment goes
    /// through its setter and notifies if the value differs.
    /// </summary>
    public void LoadSigningSettingsDefaults()
    {
      SignToolParameters = "  sign /a /tr http://rfc3161timestamp.globalsign.com/advanced /td SHA256";
      SignToolPath = @"C:\Program Files (x86)\Windows Kits\10\bin\10.0.17763.0\x64\signtool.exe";
    }

    /// <summary>
    /// Overwrites the MSBuild and tf paths with fixed install locations; both end in a backslash,
    /// so they name folders rather than executables.
    /// </summary>
    public void LoadGeneralSettingsDefaults()
    {
      MsBuildPath = @"C:\Program Files (x86)\Microsoft Visual Studio\2019\Community\MSBuild\Current\Bin\";
      TfPath = @"C:\Program Files (x86)\Microsoft Visual Studio\2019\Community\Common7\IDE\CommonExtensions\Microsoft\TeamFoundation\Team Explorer\";
    }
    #region  Methods

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

    #endregion
  }
}
