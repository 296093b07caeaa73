/*
 * Setting choices for dependency ranges, NuGet and Squirrel version increments, package sources,
 * protocol sections and signing time. PackageSource uses 10 and 20, so default(PackageSource),
 * which is 0, matches no named member.
 */
namespace Releaser.Model.Settings
{
    public enum DependencyType
    {
        None = 0,
        ExactVersion = 1,
        ToVerion = 2,
        FromVersion = 3,
    }

    public enum NugetVersionIncrementType
    {
        Ask = 0,
        AutoIncrementBuild = 1,
        UseDllVersion = 2,
    }

    public enum PackageSource
    {
        PackageConfig = 10,
        ProjectFile = 20,
    }

    public enum ProtocolContent
    {
        WorkstationInformation = 0,
        UserInformation = 1,
        BuildInformation = 2,
        FileVersions = 3,
        SerializedBuildInfo = 4,
        SerializedNugetVersions = 5,
    }

    public enum SigningTime
    {
        Build = 0,
        PostBuild = 1,
    }

    public enum SqirrelVersionIncrementType
    {
        Ask = 0,
        AutoIncrementBuild = 1,
        UseAssemblyVersion = 2,
    }
}
