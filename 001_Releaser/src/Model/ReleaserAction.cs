using System;

namespace Releaser.Model
{
    public class ReleaserAction
    {
        public string Name { get; set; }

        public ReleaseBuildAction Action { get; set; }

        public string ActionTooltip { get; set; }

        /// <summary>
        /// Every new action gets a fresh Guid unless the value is replaced.
        /// </summary>
        public Guid ExecutingActionID { get; set; } = Guid.NewGuid();

        public bool Disabled { get; set; }
    }
}
