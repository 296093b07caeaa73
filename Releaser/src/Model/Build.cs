/*
 * Holds the date, module version, duration and success flag of one build, all as plain settable
 * properties.
 */
using System;

namespace Releaser.Model {
    public class Build {
        public DateTime BuildDate { get; set; }
        public ModuleVersion Version { get; set; }
        public TimeSpan BuildDuration { get; set; }
        public bool BuildSuccessfull { get; set; }
    }
}
