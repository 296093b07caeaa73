using System.Runtime.CompilerServices;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
    /// <summary>
    /// Holds the last selected profile name between runs.
    /// </summary>
    public class ApplicationState
    {
        public string LastSelectedProfile { get; set; }
    }
}
