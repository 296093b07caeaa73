/*
 * Holds one release profile's build and publish configuration: tool paths, the enabled pre- and
 * post-build step groups, the project selection, and nested settings objects for copy/zip, shell
 * execution, signing, source backup, NuGet and Squirrel publication. Most nested objects are
 * created in the constructor or lazily on first read, so callers can usually dereference them
 * without checks. Only a few properties raise PropertyChanged; the rest are plain auto-properties.
 * The Update methods replace a list with a deep copy of itself. Reference-comparing setters then
 * see a new instance and notify listeners, which editing the list in place does not do.
 */
using FastDeepCloner;
using GalaSoft.MvvmLight;
using Releaser.Annotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
  public class Settings : INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// Backing fields exist only for properties that either notify or create their object lazily;
    /// every other setting is an auto-property.
    /// </summary>
    private CopyAndZipSettings            _copyAndZipSettings;
    private EmailNotificationSettings     _emailNotificationSettings;
    private EspLanguageTabeSettings       _espLanguageTabeSettings;
    private List<NugetPublicationSetting> _nugetPublications;
    private NuspecGenerationSettings      _nuspecGenerationSettings;
    private List<PathVariable>            _pathVariables;
    private ProtocolSettings              _protocolSettings;
    private ShellExecutionSettings        _shellExecutionSettings;
    private SigningSettings               _signingSettings;
    private List<Solution>                _solutions;
    private SourceCodeBackupSettings      _sourceCodeBackupSettings;
    private SquirrelPublicationSetting    _squirrelPublicationSetting;
    private VersionCompareSettings        _versionCompareSettings;
    #endregion

    #region  Properties

    public string BinariesPath { get; set; }

    /// <summary>
    /// XmlIgnore keeps this flag out of the saved file, so it is false after every load and lasts
    /// only for the current run.
    /// </summary>
    [XmlIgnore]
    public bool BinariesPathAsParameter { get; set; }

    public bool CheckDllVersions { get; set; }
    public bool CheckVerionNumber { get; set; }
    public Build CurrentBuild { get; set; }

    /// <summary>
    /// Not persisted; it is null on a freshly created object until other code sets it.
    /// </summary>
    [XmlIgnore]
    public ModuleVersion CurrentVersion { get; set; }

    public bool EnableCustomMsBuildPath { get; set; }
    public bool EnableCustomTfPath { get; set; }

    /// <summary>
    /// None of these group name lists is set by the constructor, so each stays null until it is
    /// assigned.
    /// </summary>
    public List<string> EnabledPostBuildCopyGroups { get; set; }
    public List<string> EnabledPostBuildShellExecuteGroups { get; set; }
    public List<string> EnabledPostBuildZipGroups { get; set; }
    public List<string> EnabledPreBuildCopyGroups { get; set; }
    public List<string> EnabledPreBuildShellExecuteGroups { get; set; }
    public List<string> EnabledPreBuildZipGroups { get; set; }
    public string FilePathForVersioning { get; set; }


    public bool GenerateProtocol { get; set; }

    public bool IgnoreTfsWarnings { get; set; }
    public Build LastBuild { get; set; }
    public bool LoadSourceCode { get; set; }
    public string MsBuildPath { get; set; }

    public string NugetCliPath { get; set; }

    public bool NugetCliPathEnabled { get; set; }

    public bool NugetPublicationEnabled { get; set; }

    /// <summary>
    /// This setter raises PropertyChanged even when the same list is assigned again, unlike the
    /// Equals-guarded setters further down.
    /// </summary>
    public List<PathVariable> PathVariables
    {
      get => _pathVariables;
      set
      {
        _pathVariables = value;
        OnPropertyChanged();
      }
    }

    public string Projectname { get; set; }

    [XmlIgnore]
    public bool ProjectPathsAsParameter { get; set; }

    public List<Guid> ProjectsToCompile { get; set; }
    public bool PublishNugetPackages { get; set; }

    public bool PublishSquirrel { get; set; }
    public bool RestoreNugetFiles { get; set; }

    public int? SettingsVersion { get; set; }

    public DateTime? LastSaved { get; set; }

    /// <summary>
    /// Not persisted, so a loaded Settings has no Profile until the caller attaches one.
    /// </summary>
    [XmlIgnore]
    public Profile Profile { get; set; }

    public EspLanguageTabeSettings EspLanguageTabeSettings
    {
      // Because of lazy creation this getter never returns null: assigning null only makes the
      // next read build a fresh default object.
      get => _espLanguageTabeSettings ?? (_espLanguageTabeSettings = new EspLanguageTabeSettings());
      set => _espLanguageTabeSettings = value;
    }

    public SquirrelPublicationSetting SquirrelPublicationSetting
    {
      get => _squirrelPublicationSetting ?? (_squirrelPublicationSetting = new SquirrelPublicationSetting());
      set => _squirrelPublicationSetting = value;
    }

    public SourceCodeBackupSettings SourceCodeBackupSettings
    {
      // The lazy default uses the parameterless SourceCodeBackupSettings constructor, so its
      // excludes list starts empty rather than holding the bin/obj defaults.
      get => _sourceCodeBackupSettings ?? (_sourceCodeBackupSettings = new SourceCodeBackupSettings());
      set => _sourceCodeBackupSettings = value;
    }

    public CopyAndZipSettings CopyAndZipSettings
    {
      // Not lazy: once null is assigned, reads return null, and the Update methods for copy and
      // zip operations need this object to be non-null.
      get => _copyAndZipSettings;
      set
      {
        // Equals compares references here unless CopyAndZipSettings overrides it, so reassigning
        // the same instance raises nothing.
        if (Equals(value, _copyAndZipSettings))
          return;
        _copyAndZipSettings = value;
        OnPropertyChanged();
      }
    }

    public ShellExecutionSettings ShellExecutionSettings
    {
      get => _shellExecutionSettings;
      set
      {
        if (Equals(value, _shellExecutionSettings))
          return;
        _shellExecutionSettings = value;
        OnPropertyChanged();
      }
    }

    public VersionCompareSettings VersionCompareSettings
    {
      // Same lazy pattern as EspLanguageTabeSettings; none of the lazy setters raises
      // PropertyChanged.
      get => _versionCompareSettings ?? ( _versionCompareSettings = new VersionCompareSettings() );
      set => _versionCompareSettings = value;
    }

    public ProtocolSettings ProtocolSettings
    {
      get => _protocolSettings ?? ( _protocolSettings = new ProtocolSettings() );
      set => _protocolSettings = value;
    }

    public EmailNotificationSettings EmailNotificationSettings
    {
      get => _emailNotificationSettings ?? ( _emailNotificationSettings = new EmailNotificationSettings() );
      set => _emailNotificationSettings = value;
    }

    public NuspecGenerationSettings NuspecGenerationSettings
    {
      // The constructor does not set this one, so the object first appears here on first read.
      get => _nuspecGenerationSettings ?? ( _nuspecGenerationSettings = new NuspecGenerationSettings() );
      set => _nuspecGenerationSettings = value;
    }

    public SigningSettings SigningSettings
    {
      // Set by the constructor but not lazily, so a null assigned later is returned as null.
      get => _signingSettings;
      set
      {
        if (Equals(value, _signingSettings))
          return;
        _signingSettings = value;
        OnPropertyChanged();
      }
    }

    public bool SquirrelPublicationEnabled { get; set; }

    public string TfPath { get; set; }


    public bool UncategorizedPostbuildCopy { get; set; }
    public bool UncategorizedPostbuildShellExecute { get; set; }
    public bool UncategorizedPostbuildZip { get; set; }
    public bool UncategorizedPrebuildCopy { get; set; }

    public bool UncategorizedPrebuildShellExecute { get; set; }
    public bool UncategorizedPrebuildZip { get; set; }


    /// <summary>
    /// Not set by the constructor and null until assigned; like PathVariables, its setter always
    /// notifies.
    /// </summary>
    public List<NugetPublicationSetting> NugetPublications
    {
      get => _nugetPublications;
      set
      {
        _nugetPublications = value;
        OnPropertyChanged();
      }
    }

    [XmlIgnore]
    public ModuleVersion VersionFromVersionPath { get; set; }

    public List<Solution> Solutions
    {
      get => _solutions;
      set
      {
        // List<T> does not override Equals, so this is a reference check: a deep copy from
        // UpdateSolutions passes it and notifies, but reassigning the same list object does not.
        if (Equals(value, _solutions))
          return;
        _solutions = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// The field: target puts NonSerialized on the compiler-generated delegate field, so
    /// serializers that honor it skip the subscribed handlers.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region  Constructors

    /// <summary>
    /// XmlSerializer needs this parameterless constructor, so these defaults are the starting point
    /// before any stored values are applied; assignments go through the setters, but no handler can
    /// be attached yet.
    /// </summary>
    public Settings()
    {
      Solutions                 = new List<Solution>();
      CopyAndZipSettings        = new CopyAndZipSettings();
      ShellExecutionSettings    = new ShellExecutionSettings();
      EspLanguageTabeSettings   = new EspLanguageTabeSettings();
      SquirrelPublicationSetting = new SquirrelPublicationSetting();
      SourceCodeBackupSettings  = new SourceCodeBackupSettings();
      VersionCompareSettings    = new VersionCompareSettings();
      ProtocolSettings          = new ProtocolSettings();
      EmailNotificationSettings = new EmailNotificationSettings();
      SigningSettings           = new SigningSettings();
      PathVariables             = new List<PathVariable>();
    }

    /// <summary>
    /// The flag is ignored; this behaves exactly like the parameterless constructor.
    /// </summary>
    public Settings(bool init)
      : this() { }

    #endregion

    #region  Methods

    /// <summary>
    /// Replaces the list with a deep copy of itself, and the unconditional setter then raises
    /// PropertyChanged for PathVariables; a null list is left alone.
    /// </summary>
    public void UpdatePathVariables()
    {
      if (PathVariables != null)
      {
        var l = DeepCloner.Clone(PathVariables);
        PathVariables = l;
      }
    }

    public void UpdatePostBuildCopyOperations()
    {
      // Only the inner list is checked for null, so CopyAndZipSettings itself must already be set.
      if (CopyAndZipSettings.PostBuildCopyOperations != null)
      {
        var l = DeepCloner.Clone(CopyAndZipSettings.PostBuildCopyOperations);
        CopyAndZipSettings.PostBuildCopyOperations = l;
      }
    }

    public void UpdatePostBuildShellExecutions()
    {
      // The copy is a different List instance, so the Equals check in
      // ShellExecutionSettings.PostBuildExecutions passes and that object raises PropertyChanged;
      // this Settings object raises nothing.
      if (ShellExecutionSettings.PostBuildExecutions != null)
      {
        var l = DeepCloner.Clone(ShellExecutionSettings.PostBuildExecutions);
        ShellExecutionSettings.PostBuildExecutions = l;
      }
    }

    public void UpdatePostBuildZipOperations()
    {
      if (CopyAndZipSettings.PostBuildZipOperations != null)
      {
        var l = DeepCloner.Clone(CopyAndZipSettings.PostBuildZipOperations);
        CopyAndZipSettings.PostBuildZipOperations = l;
      }
    }

    public void UpdatePreBuildCopyOperations()
    {
      if (CopyAndZipSettings.PreBuildCopyOperations != null)
      {
        var l = DeepCloner.Clone(CopyAndZipSettings.PreBuildCopyOperations);
        CopyAndZipSettings.PreBuildCopyOperations = l;
      }
    }

    public void UpdatePreBuildShellExecutions()
    {
      if (ShellExecutionSettings.PreBuildExecutions != null)
      {
        var l = DeepCloner.Clone(ShellExecutionSettings.PreBuildExecutions);
        ShellExecutionSettings.PreBuildExecutions = l;
      }
    }

    public void UpdatePreBuildZipOperations()
    {
      if (CopyAndZipSettings.PreBuildZipOperations != null)
      {
        var l = DeepCloner.Clone(CopyAndZipSettings.PreBuildZipOperations);
        CopyAndZipSettings.PreBuildZipOperations = l;
      }
    }

    public void UpdateSolutions()
    {
      // The deep copy always differs by reference from the current list, so the Solutions setter
      // notifies.
      var l = DeepCloner.Clone(Solutions);
      Solutions = l;
    }

    public void UpdateZipSourceCodeExcludes()
    {
      if (SourceCodeBackupSettings != null)
      {
        // Cloning gives a new list reference, so the reference-comparing ZipSourceCodeExcludes
        // setter raises PropertyChanged.
        var l = DeepCloner.Clone(SourceCodeBackupSettings.ZipSourceCodeExcludes);
        SourceCodeBackupSettings.ZipSourceCodeExcludes = l;
      }
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters call this without
    /// arguments.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

    #endregion
  }
}
