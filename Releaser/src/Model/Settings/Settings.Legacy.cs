namespace Releaser.Model.Settings
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Xml.Serialization;

  using Releaser.Annotations;
  using Releaser.Helpers;

  /// <summary>
  /// The settings.
  /// </summary>
  public class Settings : INotifyPropertyChanged
  {
    #region Properties

    /// <summary>
    /// Gets or sets the binaries.
    /// </summary>
    public string BinariesPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether BinariesPath parameter should be defined in project settings
    /// </summary>
    [XmlIgnore]
    public bool BinariesPathAsParameter { get; set; }

    /// <summary>
    /// Gets or sets the checkdlls.
    /// </summary>
    public bool CheckDllVersions { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether check version number.
    /// </summary>
    public bool CheckVerionNumber { get; set; }

    /// <summary>
    /// Gets or sets the build.
    /// </summary>
    public Build CurrentBuild { get; set; }

    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    [XmlIgnore]
    public ModuleVersion CurrentVersion { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether enable custom ms build path.
    /// </summary>
    public bool EnableCustomMsBuildPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether enable custom tf path.
    /// </summary>
    public bool EnableCustomTfPath { get; set; }

    /// <summary>
    /// Gets or sets the enabled post build copy groups.
    /// </summary>
    public List<string> EnabledPostBuildCopyGroups { get; set; }

    /// <summary>
    /// Gets or sets the enabled post build shell execute groups.
    /// </summary>
    public List<string> EnabledPostBuildShellExecuteGroups { get; set; }

    /// <summary>
    /// Gets or sets the enabled post build zip groups.
    /// </summary>
    public List<string> EnabledPostBuildZipGroups { get; set; }

    /// <summary>
    /// Gets or sets the enabled pre build copy groups.
    /// </summary>
    public List<string> EnabledPreBuildCopyGroups { get; set; }

    /// <summary>
    /// Gets or sets the enabled pre build shell execute groups.
    /// </summary>
    public List<string> EnabledPreBuildShellExecuteGroups { get; set; }

    /// <summary>
    /// Gets or sets the enabled pre build zip groups.
    /// </summary>
    public List<string> EnabledPreBuildZipGroups { get; set; }

    /// <summary>
    /// Gets or sets the file path for versionnumber.
    /// </summary>
    public string FilePathForVersioning { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether generate protocol.
    /// </summary>
    public bool GenerateProtocol { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether ignore tfs warnings.
    /// </summary>
    public bool IgnoreTfsWarnings { get; set; }

    /// <summary>
    /// Gets or sets the last build.
    /// </summary>
    public Build LastBuild { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether load sourcecode.
    /// </summary>
    public bool LoadSourceCode { get; set; }

    /// <summary>
    /// Gets or sets the ms build path.
    /// </summary>
    public string MsBuildPath { get; set; }

    /// <summary>
    /// Gets or sets the nuget cli path.
    /// </summary>
    public string NugetCliPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether nuget cli path enabled.
    /// </summary>
    public bool NugetCliPathEnabled { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether nuget publication enabled.
    /// </summary>
    public bool NugetPublicationEnabled { get; set; }

    /// <summary>
    /// Gets or sets the path variables.
    /// </summary>
    public List<PathVariable> PathVariables { get; set; }

    /// <summary>
    /// Selected Project name
    /// </summary>
    public string Projectname { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether ProjectPaths should be defined in project settings
    /// </summary>
    [XmlIgnore]
    public bool ProjectPathsAsParameter { get; set; }

    /// <summary>
    /// Gets or sets the projects to compile.
    /// </summary>
    public List<Guid> ProjectsToCompile { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether publish nugets.
    /// </summary>
    public bool PublishNugetPackages { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether publish sqirrel files.
    /// </summary>
    public bool PublishSquirrel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether restore nuget files.
    /// </summary>
    public bool RestoreNugetFiles { get; set; }

    /// <summary>
    /// Gets or sets the settings version.
    /// </summary>
    public int? SettingsVersion { get; set; }

    /// <summary>
    /// Gets or sets the time of the last save.
    /// </summary>
    public DateTime? LastSaved { get; set; }

    /// <summary>
    /// Gets or sets the profile.
    /// </summary>
    [XmlIgnore]
    public Profile Profile { get; set; }

    /// <summary>
    /// Gets or sets the esp language table settings.
    /// </summary>
    public EspLanguageTabeSettings EspLanguageTabeSettings { get; set; }

    /// <summary>
    /// Gets or sets the squirrel publication setting.
    /// </summary>
    public SquirrelPublicationSetting SquirrelPublicationSetting { get; set; }

    /// <summary>
    /// Gets or sets the source code backup settings.
    /// </summary>
    public SourceCodeBackupSettings SourceCodeBackupSettings { get; set; }

    /// <summary>
    /// Gets or sets the copy and zip settings.
    /// </summary>
    public CopyAndZipSettings CopyAndZipSettings { get; set; }

    /// <summary>
    /// Gets or sets the shell execution settings.
    /// </summary>
    public ShellExecutionSettings ShellExecutionSettings { get; set; }

    /// <summary>
    /// Gets or sets the version compare settings.
    /// </summary>
    public VersionCompareSettings VersionCompareSettings { get; set; }

    /// <summary>
    /// Gets or sets the protocol settings.
    /// </summary>
    public ProtocolSettings ProtocolSettings { get; set; }

    /// <summary>
    /// Gets or sets the email notification settings.
    /// </summary>
    public EmailNotificationSettings EmailNotificationSettings { get; set; }

    /// <summary>
    /// Gets or sets the nuspec generation settings.
    /// </summary>
    public NuspecGenerationSettings NuspecGenerationSettings { get; set; }

    /// <summary>
    /// Gets or sets the signing settings.
    /// </summary>
    public SigningSettings SigningSettings { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether squirrel publication enabled.
    /// </summary>
    public bool SquirrelPublicationEnabled { get; set; }

    /// <summary>
    /// Gets or sets the tf path.
    /// </summary>
    public string TfPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uncategorized postbuildcopy.
    /// </summary>
    public bool UncategorizedPostbuildCopy { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uncategorized postbuild shell execute.
    /// </summary>
    public bool UncategorizedPostbuildShellExecute { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uncategorized postbuild zip.
    /// </summary>
    public bool UncategorizedPostbuildZip { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uncategorized prebuildcopy.
    /// </summary>
    public bool UncategorizedPrebuildCopy { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uncategorized prebuild shell execute.
    /// </summary>
    public bool UncategorizedPrebuildShellExecute { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uncategorized prebuild zip.
    /// </summary>
    public bool UncategorizedPrebuildZip { get; set; }

    /// <summary>
    /// Gets or sets the nuget publications.
    /// </summary>
    public List<NugetPublicationSetting> NugetPublications { get; set; }

    /// <summary>
    /// Gets or sets the version from the version path.
    /// </summary>
    [XmlIgnore]
    public ModuleVersion VersionFromVersionPath { get; set; }

    /// <summary>
    /// Gets or sets the solutions.
    /// </summary>
    public List<Solution> Solutions { get; set; }

    #endregion

    #region Events

    /// <summary>
    /// Property changed event handler field.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The update path variables.
    /// </summary>
    public void UpdatePathVariables()
    {
      // Requires Profile and its PathVariables to be non-null, otherwise this throws; the profile
      // list is the receiver of the merge and this instance's list is passed in as the argument.
      this.PathVariables = this.Profile.PathVariables.GetCombinedElements(this.PathVariables);
    }

    /// <summary>
    /// The update post build copy operations.
    /// </summary>
    public void UpdatePostBuildCopyOperations()
    {
      // The profile's enabled flag overwrites the local one outright, while the entries and groups
      // below are merged rather than replaced.
      this.CopyAndZipSettings.PostBuildCopyEnabled = this.Profile.CopyAndZipSettings.PostBuildCopyEnabled;
      // Both CopyAndZipSettings objects must exist and the profile's entry list must be non-null,
      // since the merge is called on it.
      this.CopyAndZipSettings.PostBuildCopyEntries =
        this.Profile.CopyAndZipSettings.PostBuildCopyEntries.GetCombinedElements(
          this.CopyAndZipSettings.PostBuildCopyEntries);
      // Enabled group names live on Settings itself but come from the profile's
      // CopyAndZipSettings, so the two places must be kept in step by this call.
      this.EnabledPostBuildCopyGroups = this.Profile.CopyAndZipSettings.EnabledPostBuildCopyGroups.GetCombinedElements(
        this.EnabledPostBuildCopyGroups);
    }

    /// <summary>
    /// The update post build shell executions.
    /// </summary>
    public void UpdatePostBuildShellExecutions()
    {
      // Same pattern as the copy merge: flag copied from the profile, executions and enabled
      // groups merged; ShellExecutionSettings must be set on both sides.
      this.ShellExecutionSettings.PostBuildEnabled = this.Profile.ShellExecutionSettings.PostBuildEnabled;
      this.ShellExecutionSettings.PostBuildExecutions =
        this.Profile.ShellExecutionSettings.PostBuildExecutions.GetCombinedElements(
          this.ShellExecutionSettings.PostBuildExecutions);
      this.EnabledPostBuildShellExecuteGroups =
        this.Profile.ShellExecutionSettings.EnabledPostBuildShellExecuteGroups.GetCombinedElements(
          this.EnabledPostBuildShellExecuteGroups);
    }

    /// <summary>
    /// The update post build zip operations.
    /// </summary>
    public void UpdatePostBuildZipOperations()
    {
      // Zip entries follow the copy merge rules; a null profile entry list throws here.
      this.CopyAndZipSettings.PostBuildZipEnabled = this.Profile.CopyAndZipSettings.PostBuildZipEnabled;
      this.CopyAndZipSettings.PostBuildZipEntries =
        this.Profile.CopyAndZipSettings.PostBuildZipEntries.GetCombinedElements(
          this.CopyAndZipSettings.PostBuildZipEntries);
      this.EnabledPostBuildZipGroups = this.Profile.CopyAndZipSettings.EnabledPostBuildZipGroups.GetCombinedElements(
        this.EnabledPostBuildZipGroups);
    }

    /// <summary>
    /// The update pre build copy operations.
    /// </summary>
    public void UpdatePreBuildCopyOperations()
    {
      // Pre-build copy mirrors the post-build variant; only the entry and group lists differ.
      this.CopyAndZipSettings.PreBuildCopyEnabled = this.Profile.CopyAndZipSettings.PreBuildCopyEnabled;
      this.CopyAndZipSettings.PreBuildCopyEntries =
        this.Profile.CopyAndZipSettings.PreBuildCopyEntries.GetCombinedElements(
          this.CopyAndZipSettings.PreBuildCopyEntries);
      this.EnabledPreBuildCopyGroups = this.Profile.CopyAndZipSettings.EnabledPreBuildCopyGroups.GetCombinedElements(
        this.EnabledPreBuildCopyGroups);
    }

    /// <summary>
    /// The update pre build shell executions.
    /// </summary>
    public void UpdatePreBuildShellExecutions()
    {
      // Pre-build executions are merged with the profile list as receiver, so a null profile
      // PreBuildExecutions throws.
      this.ShellExecutionSettings.PreBuildEnabled = this.Profile.ShellExecutionSettings.PreBuildEnabled;
      this.ShellExecutionSettings.PreBuildExecutions =
        this.Profile.ShellExecutionSettings.PreBuildExecutions.GetCombinedElements(
          this.ShellExecutionSettings.PreBuildExecutions);
      this.EnabledPreBuildShellExecuteGroups =
        this.Profile.ShellExecutionSettings.EnabledPreBuildShellExecuteGroups.GetCombinedElements(
          this.EnabledPreBuildShellExecuteGroups);
    }

    /// <summary>
    /// The update pre build zip operations.
    /// </summary>
    public void UpdatePreBuildZipOperations()
    {
      // Pre-build zip uses the same flag-overwrite and list-merge order as the other update
      // methods.
      this.CopyAndZipSettings.PreBuildZipEnabled = this.Profile.CopyAndZipSettings.PreBuildZipEnabled;
      this.CopyAndZipSettings.PreBuildZipEntries =
        this.Profile.CopyAndZipSettings.PreBuildZipEntries.GetCombinedElements(
          this.CopyAndZipSettings.PreBuildZipEntries);
      this.EnabledPreBuildZipGroups = this.Profile.CopyAndZipSettings.EnabledPreBuildZipGroups.GetCombinedElements(
        this.EnabledPreBuildZipGroups);
    }

    /// <summary>
    /// The update solutions.
    /// </summary>
    public void UpdateSolutions()
    {
      // ProjectsToCompile is cleared in place, so any other holder of that list instance sees it
      // emptied too.
      if (this.ProjectsToCompile != null)
      {
        this.ProjectsToCompile.Clear();
      }

      if (this.Solutions != null)
      {
        // Solutions gets a new empty list before reassignment, so a profile list it shared is not
        // emptied; when Profile is null it stays as that empty list.
        this.Solutions = new List<Solution>();
      }

      if (this.Profile != null)
      {
        // The profile's list instance is shared, not copied, so later edits through either side
        // affect both.
        this.Solutions = this.Profile.Solutions;
      }
    }

    /// <summary>
    /// The update zip source code excludes.
    /// </summary>
    public void UpdateZipSourceCodeExcludes()
    {
      // Requires SourceCodeBackupSettings on both this instance and the profile; the profile's
      // exclude list is the receiver of the merge.
      this.SourceCodeBackupSettings.ZipSourceCodeExcludes =
        this.Profile.SourceCodeBackupSettings.ZipSourceCodeExcludes.GetCombinedElements(
          this.SourceCodeBackupSettings.ZipSourceCodeExcludes);
    }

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
      // Raised only by callers of this method; the auto-properties here never call it, so
      // assigning a property alone raises no notification.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
