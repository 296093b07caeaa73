using System.Collections.Generic;

namespace SerializeHelper.Model
{
    /// <summary>
    /// Options for the reflection-based XML readers (OpenObjectFromXml*Generic / OpenListFromXml*Generic).
    /// </summary>
    public class GenericDeserializeOptions
    {
        /// <summary>
        /// Property name -> XML element name, for properties whose element is named differently.
        /// </summary>
        public Dictionary<string, string> PropertyMappings { get; set; } = new Dictionary<string, string>();
    }
}
