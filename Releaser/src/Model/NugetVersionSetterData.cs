/*
 * Holds the pending package changes together with the XML documents that need saving. Assigning a
 * new collection to either property raises no PropertyChanged; only edits inside the collections
 * are reported, and the collections report them themselves.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Releaser.Annotations;
using Releaser.Helper;

namespace Releaser.Model {
    public class NugetVersionSetterData : INotifyPropertyChanged {
        public ObservableCollection<NugetChange>  Changes      { get; set; }

        public ObservableCollection<XdocToSave>?   XdocsToSave  { get; set; }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
            PropertyChanged?.Invoke(this, new(propertyName));
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
