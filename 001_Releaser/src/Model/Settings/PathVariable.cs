namespace Releaser.Model.Settings
{
  using System;

  using Releaser.Annotations;

  using System.Xml.Serialization;

  /// <summary>
  /// The path variable.
  /// </summary>
  [Serializable]
  public class PathVariable
  {
    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets where the path is defined
    /// </summary>
    [XmlIgnore]
    public string Origin { get; set; }
  }
}
