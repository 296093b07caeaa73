using System;
using System.Windows;

namespace Releaser.Model {
    /// <summary>
    /// Holds a callback that is given a Window to act on.
    /// </summary>
    public class ExecuteInMainWindow {
        public Action<Window> Action { get; set; }

        public ExecuteInMainWindow(Action<Window> action) {
            Action = action;
        }
    }
}
