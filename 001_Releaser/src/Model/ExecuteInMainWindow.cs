using System;
using System.Windows;

namespace Releaser.Model
{
    /// <summary>
    /// Carries a callback that receives the main window, so model code can act on it without
    /// holding a reference.
    /// </summary>
    public class ExecuteInMainWindow
    {
        public Action<Window> Action { get; set; }
    }
}
