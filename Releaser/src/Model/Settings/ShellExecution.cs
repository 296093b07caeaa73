/*
 * Plain data for one external program run as a build step: the executable, working directory,
 * arguments and group, and whether the exit code is checked against an expected value.
 */
using System;
using GalaSoft.MvvmLight;

namespace Releaser.Model.Settings
{
  [Serializable]
  public class ShellExecution
  {
    #region Constructors

    public ShellExecution() { }

    #endregion

    #region Properties

    public bool Active { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Each new instance gets a fresh Guid; any value assigned later replaces it.
    /// </summary>
    public Guid ID { get; set; } = Guid.NewGuid();

    public string GroupName { get; set; }

    public string PathToExecutable { get; set; }

    public string ExecutingDirectory { get; set; }

    public string Arguments { get; set; }

    public bool ValidateReturnValue { get; set; }

    public int DefaultRetunValue { get; set; }

    public bool UseShellExecute { get; set; }

    #endregion

  }
}
