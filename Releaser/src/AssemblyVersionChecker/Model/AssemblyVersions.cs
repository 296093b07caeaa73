/*
 * Root object wrapping the list of assembly version records stored as XML.
 */
using System.Collections.Generic;

namespace AssemblyVersionChecker.Model
{
    public class AssemblyVersions
    {
        public List<AssemblyVersionInfo> AssemblyInfos { get; set; }
    }
}
