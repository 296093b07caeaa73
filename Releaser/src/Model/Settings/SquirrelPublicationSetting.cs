/*
 * Plain data for a Squirrel release: paths to the nuspec, version file, Squirrel executable,
 * package and release folders, a loading GIF, and how the version is incremented.
 */
namespace Releaser.Model.Settings
{
  public class SquirrelPublicationSetting
  {
    public string Name { get; set; }
    public string PathToNuspec { get; set; }
    public string FileForVersionManagement { get; set; }
    public string PathToSquirrelExe { get; set; }
    public string PathToNugetFiles { get; set; }
    public string PathToReleases { get; set; }
    public string LoadingAnimationGif { get; set; }
    public SqirrelVersionIncrementType IncrementType { get; set; }
  }
}
