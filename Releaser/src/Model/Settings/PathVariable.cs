/*
 * Describes a named path value with a description. Origin is marked XmlIgnore, so only Name, Value
 * and Description are written by XmlSerializer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class PathVariable
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        [XmlIgnore()]
        public string Origin { get; set; }
    }
}
