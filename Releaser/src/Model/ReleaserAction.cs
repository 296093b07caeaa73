using System;

namespace Releaser.Model {
    /// <summary>
    /// Describes one releaser action entry: its display name, the ReleaseBuildAction it stands for,
    /// a tooltip, an executing action id and a disabled flag.
    /// </summary>
    public class ReleaserAction {
        public string?             Name               { get; set; }
        public ReleaseBuildAction  Action             { get; set; }
        public string?             ActionTooltip      { get; set; }

        public Guid    ExecutingActionID  { get; set; }
        public bool    Disabled           { get; set; }

    }
}
