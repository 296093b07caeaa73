namespace Releaser.Model.Settings
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Serialization;

  using Releaser.Helpers;

  /// <summary>
  /// object to store protocol settings
  /// </summary>
  [Serializable]
  public class ProtocolSettings
  {
    /// <summary>
    /// Gets or sets Value, if protocol generation should be enabled
    /// </summary>
    public bool ProtocolGenerationEnabled { get; set; }

    /// <summary>
    /// Gets or sets Value describing the destination path of the protocol
    /// </summary>
    public string ProtocolDestinationPath { get; set; }

    /// <summary>
    /// Gets or sets Value BuildInfo file which is containing the information for protocol
    /// </summary>
    public string BuildInfoFilePath { get; set; }

    /// <summary>
    /// Gets or sets Value describing the selected protocol contents
    /// </summary>
    public List<ProtocolContent> SelectedProtocolContent { get; set; }

    /// <summary>
    /// Gets or sets Value describing if protocol should be generated as part of post build event
    /// </summary>
    public bool GenerateProtocolAfterPostBuild { get; set; }

    /// <summary>
    /// Gets or sets Value describing csv content of protocol exclusions
    /// </summary>
    public string ProjectNamesToIgnoreCsv { get; set; }

    /// <summary>
    /// Gets Value describing list of project names to ignore
    /// </summary>
    [XmlIgnore]
    public List<string> ProjectNamesToIgnoreList =>
      this.ProjectNamesToIgnoreCsv?.ToList(s => s.StripTags(), true, ';');

    /// <summary>
    /// Gets or sets Value describing list of selected protocol contents
    /// </summary>
    [XmlIgnore]
    public List<object> SelectedProtocolContentObjects
    {
      // The getter never reflects SelectedProtocolContent; it always yields a single-element list
      // holding the aggregate entry, so a bound selection control shows "all" regardless of what
      // was stored.
      get
      {
        return new List<object> { ProtocolContent.AllProtocolContents };
      }
      set
      {

        // Selecting the aggregate entry expands it into a fresh copy of its combined contents; any
        // other selection, including individual entries alone or a null value, clears the stored
        // selection to null.
        if (value != null && value.Contains(ProtocolContent.AllProtocolContents))
        {
          this.SelectedProtocolContent = new List<ProtocolContent>(ProtocolContent.AllProtocolContents.CombinedContent);
        }
        else
        {
          // Callers reading SelectedProtocolContent must therefore handle null as the result of
          // any partial or empty selection.
          this.SelectedProtocolContent = null;
        }
      }
    }
  }
}
