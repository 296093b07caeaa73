/*
 * Groups the shell steps run before and after a build into two lists, each with an enable flag.
 * Whenever one of these four values is replaced by a different one, PropertyChanged is raised. The
 * list setters compare references, so adding or removing entries inside an existing list raises
 * nothing; Settings works around this by assigning a deep copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
  [Serializable]
  public class ShellExecutionSettings : INotifyPropertyChanged
  {

    #region Private Fields

    private List<ShellExecution> _preBuildExecutions;
    private bool                 _postBuildEnabled;
    private List<ShellExecution> _postBuildExecutions;
    private bool                 _preBuildEnabled;

    #endregion

    #region Public Properties

    public List<ShellExecution> PreBuildExecutions
    {
      get => _preBuildExecutions;
      set
      {
        // This is a reference comparison: assigning null while the field is already null returns
        // early, and a copied list with identical contents still notifies.
        if (Equals(value, _preBuildExecutions))
          return;
        _preBuildExecutions = value;
        OnPropertyChanged();
      }
    }

    public bool PostBuildEnabled
    {
      get => _postBuildEnabled;
      set
      {
        // The bool guard means setting the current value again raises no event.
        if (value == _postBuildEnabled)
          return;
        _postBuildEnabled = value;
        OnPropertyChanged();
      }
    }

    public List<ShellExecution> PostBuildExecutions
    {
      get => _postBuildExecutions;
      set
      {
        if (Equals(value, _postBuildExecutions))
          return;
        _postBuildExecutions = value;
        OnPropertyChanged();
      }
    }

    public bool PreBuildEnabled
    {
      get => _preBuildEnabled;
      set
      {
        if (value == _preBuildEnabled)
          return;
        _preBuildEnabled = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region Protected Methods

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

    #endregion


    #region Events

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

  }
}
