namespace Releaser.Model.Settings
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Xml.Serialization;

  using Releaser.Annotations;

  /// <summary>
  /// The shellexecute.
  /// </summary>
  [Serializable]
  public class ShellExecution
  {
    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    public Guid ID { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether active.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the group name.
    /// </summary>
    public string GroupName { get; set; }

    /// <summary>
    /// Gets or sets the path to the executable.
    /// </summary>
    public string PathToExecutable { get; set; }

    /// <summary>
    /// Gets or sets the working directory.
    /// </summary>
    public string ExecutingDirectory { get; set; }

    /// <summary>
    /// Gets or sets the arguments.
    /// </summary>
    public string Arguments { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether validate return value.
    /// </summary>
    public bool ValidateReturnValue { get; set; }

    /// <summary>
    /// Gets or sets the default return value.
    /// </summary>
    public int DefaultRetunValue { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether use shell execute.
    /// </summary>
    public bool UseShellExecute { get; set; }
  }

  /// <summary>
  /// Holds the pre- and post-build shell steps with a separate enabled flag for each phase; the
  /// flags are overwritten from the profile while the lists are merged.
  /// </summary>
  [Serializable]
  public class ShellExecutionSettings : INotifyPropertyChanged
  {
    /// <summary>
    /// Gets or sets the pre build executions.
    /// </summary>
    public List<ShellExecution> PreBuildExecutions { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether post build execution enabled.
    /// </summary>
    public bool PostBuildEnabled { get; set; }

    /// <summary>
    /// Gets or sets the post build executions.
    /// </summary>
    public List<ShellExecution> PostBuildExecutions { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether pre build execution enabled.
    /// </summary>
    public bool PreBuildEnabled { get; set; }

    #region Events

    /// <summary>
    /// Property changed event handler field.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Methods

    /// <summary>
    /// The on property changed.
    /// </summary>
    /// <param name="propertyName">
    /// The property name.
    /// </param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // No property in this class calls this method, so bindings get no change notifications from
      // plain assignments.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
