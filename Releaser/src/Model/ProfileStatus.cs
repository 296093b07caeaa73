/*
 * States from comparing a local profile with a remote one, including invalid and new cases.
 */
namespace Releaser.Model
{
    public enum ProfileStatus
    {
        LocalProfile = 0,
        ProfileUpToDate = 1,
        LocalProfileNewer = 2,
        RemoteProfileNewer = 3,
        RemoteProfile = 4,
        LocalInvalid = 5,
        RemoteInvalid = 6,
        NewProfile = 7,
        None = 8,
    }
}
