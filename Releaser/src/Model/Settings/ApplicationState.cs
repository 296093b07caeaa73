/*
 * Holds one setting, the name of the last selected profile.
 */
namespace Releaser.Model.Settings
{
    public class ApplicationState
    {
        public string LastSelectedProfile { get; set; }
    }
}
