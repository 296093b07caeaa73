using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Releaser.Annotations;
using Releaser.Helper;

namespace Releaser.Model
{
    /// <summary>
    /// Both collections start empty, so callers can add to them without a null check.
    /// </summary>
    public class NugetVersionSetterData : INotifyPropertyChanged
    {
        public ObservableCollection<NugetChange> Changes { get; set; } = new ();
        public ObservableCollection<XdocToSave> XdocsToSave { get; set; } = new ();

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged
    }
}
