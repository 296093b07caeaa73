namespace Releaser.Model.Settings
{
  using Releaser.Model.Squirrel;

  /// <summary>
  /// The squirrel publication setting.
  /// </summary>
  public class SquirrelPublicationSetting
  {
    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the path to nuspec.
    /// </summary>
    public string PathToNuspec { get; set; }

    /// <summary>
    /// Gets or sets the file for version management.
    /// </summary>
    public string FileForVersionManagement { get; set; }

    /// <summary>
    /// Gets or sets the path to squirrel exe.
    /// </summary>
    public string PathToSquirrelExe { get; set; }

    /// <summary>
    /// Gets or sets the path to nuget files.
    /// </summary>
    public string PathToNugetFiles { get; set; }

    /// <summary>
    /// Gets or sets the path to releases.
    /// </summary>
    public string PathToReleases { get; set; }

    /// <summary>
    /// Gets or sets the loading animation gif.
    /// </summary>
    public string LoadingAnimationGif { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="SqirrelVersionIncrementType"/>.
    /// </summary>
    public SqirrelVersionIncrementType IncrementType { get; set; }
  }
}
