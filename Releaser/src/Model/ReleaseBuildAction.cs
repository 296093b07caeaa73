/*
 * Identifies the release build steps. The values are not in pipeline order: the shell execution
 * steps take 25 to 28, after protocol, email, nuspec and signing. Code that stores or compares
 * these values relies on the explicit numbers, not on member order.
 */
namespace Releaser.Model
{
    public enum ReleaseBuildAction
    {
        PreBuildCopy = 0,
        PreBuildZip = 1,
        CustomPreBuildCopy = 2,
        CustomPreBuildZip = 3,
        LoadSourceCode = 4,
        RestoreNuget = 5,
        CompileProject = 6,
        CheckVersion = 7,
        CheckDllVersions = 8,
        CopyBinaries = 9,
        CopyExternalFiles = 10,
        CreateEspLanguageTable = 11,
        ArchiveSourceCode = 12,
        CreateReleaseZip = 13,
        PublishNugetPackages = 14,
        PublishSquirrelRelease = 15,
        PostBuildCopy = 16,
        PostBuildZip = 17,
        CustomPostBuildCopy = 18,
        CustomPostBuildZip = 19,
        ProtocolGeneration = 20,
        EmailNotification = 21,
        GenerateNuspec = 22,
        BuildSignFiles = 23,
        PostBuildSignFiles = 24,
        PreBuildShellExecute = 25,
        PostBuildShellExecute = 26,
        CustomPreBuildShellExecute = 27,
        CustomPostBuildShellExecute = 28,
    }
}
