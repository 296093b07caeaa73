/*
 * Holds the metadata and file lists used to generate a nuspec file: package id, title, authors,
 * URLs, dependencies, static files and auto-include rules. Every property except GenerateNuspec
 * raises PropertyChanged on a real change, so bound editors stay in sync. The constructor creates
 * the three collections, so a new instance never exposes null for them until they are reassigned.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Releaser.Annotations;
using MailSender.Model;

namespace Releaser.Model.Settings
{
    [Serializable]
    public class NuspecGenerationSettings : System.ComponentModel.INotifyPropertyChanged
    {
        private string _author;
        private bool _autoIncludeEnabled;
        private string _autoIncludePath;
        private string _description;
        private string _destinationPrefixForFiles;
        /// <summary>
        /// The three collection fields are filled by the constructor; the other fields start null
        /// or false until their setters run.
        /// </summary>
        private ObservableCollection<string> _excludesFromAutoInclue;
        private string _iconUrl;
        private string _language;
        private ObservableCollection<NuspecDependency> _nuspecDependencies;
        private string _nuspecFilePath;
        private bool _nuspecGenerationEnabled;
        private string _owner;
        private string _packageId;
        private string _projectUrl;
        private ObservableCollection<NuspecFile> _staticNuspecFiles;
        private string _summary;
        private string _title;

        public string Author
        {
            get => _author;
            set
            {
                // string == compares by value and is case-sensitive. Setting the same text again
                // raises nothing, while a case-only change such as "Abc" to "abc" does raise the
                // event. The other string properties below follow the same pattern.
                if (value == _author) return;
                _author = value;
                OnPropertyChanged();
            }
        }


        public string AutoIncludePath
        {
            get => _autoIncludePath;
            set
            {
                if (value == _autoIncludePath) return;
                _autoIncludePath = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        public string DestinationPrefixForFiles
        {
            get => _destinationPrefixForFiles;
            set
            {
                if (value == _destinationPrefixForFiles) return;
                _destinationPrefixForFiles = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the properties around it, this has no backing field or change event, so a view
        /// bound to it is not told when code changes it.
        /// </summary>
        public bool GenerateNuspec { get; set; }

        public string IconUrl
        {
            get => _iconUrl;
            set
            {
                if (value == _iconUrl) return;
                _iconUrl = value;
                OnPropertyChanged();
            }
        }

        public string Language
        {
            get => _language;
            set
            {
                if (value == _language) return;
                _language = value;
                OnPropertyChanged();
            }
        }

        public string NuspecFilePath
        {
            get => _nuspecFilePath;
            set
            {
                if (value == _nuspecFilePath) return;
                _nuspecFilePath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Booleans compare by value, so only a real true/false flip raises the event.
        /// </summary>
        public bool NuspecGenerationEnabled
        {
            get => _nuspecGenerationEnabled;
            set
            {
                if (value == _nuspecGenerationEnabled) return;
                _nuspecGenerationEnabled = value;
                OnPropertyChanged();
            }
        }

        public string Owner
        {
            get => _owner;
            set
            {
                if (value == _owner) return;
                _owner = value;
                OnPropertyChanged();
            }
        }

        public string PackageId
        {
            get => _packageId;
            set
            {
                if (value == _packageId) return;
                _packageId = value;
                OnPropertyChanged();
            }
        }

        public string ProjectUrl
        {
            get => _projectUrl;
            set
            {
                if (value == _projectUrl) return;
                _projectUrl = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (value == _title) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// For the collection properties, Equals compares references. Assigning a new collection
        /// raises the event here. Adding or removing items never goes through this setter and is
        /// reported only by the collection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<string> ExcludesFromAutoInclue
        {
            get => _excludesFromAutoInclue;
            set
            {
                if (Equals(value, _excludesFromAutoInclue)) return;
                _excludesFromAutoInclue = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<NuspecDependency> NuspecDependencies
        {
            get => _nuspecDependencies;
            set
            {
                if (Equals(value, _nuspecDependencies)) return;
                _nuspecDependencies = value;
                OnPropertyChanged();
            }
        }

        public bool AutoIncludeEnabled
        {
            get => _autoIncludeEnabled;
            set
            {
                // Like NuspecGenerationEnabled, only a real flip of the flag notifies listeners.
                if (value == _autoIncludeEnabled) return;
                _autoIncludeEnabled = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<NuspecFile> StaticNuspecFiles
        {
            get => _staticNuspecFiles;
            set
            {
                if (Equals(value, _staticNuspecFiles)) return;
                _staticNuspecFiles = value;
                OnPropertyChanged();
            }
        }

        public string Summary
        {
            get => _summary;
            set
            {
                if (value == _summary) return;
                _summary = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Creates the collections through their setters. PropertyChanged has no subscribers at
        /// this point, so those calls notify nobody. Assigning null to a collection later removes
        /// the non-null guarantee.
        /// </summary>
        public NuspecGenerationSettings()
        {
            StaticNuspecFiles = new ObservableCollection<NuspecFile>();
            NuspecDependencies = new ObservableCollection<NuspecDependency>();
            ExcludesFromAutoInclue = new ObservableCollection<string>();
        }

        #region INotifyPropertyChanged members
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter passes no argument
        /// and the name stays correct if a property is renamed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
