using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Releaser.Annotations;
using Releaser.Properties;
using Releaser.Model.Settings;

namespace Releaser.Model.Settings
{
    /// <summary>
    /// contains settings for the releaser
    /// </summary>
    [Serializable]
    public class SystemSettings : INotifyPropertyChanged
    {
        #region [Props]

        #region [General]

        public int? SettingsVersion { get; set; }

        public ObservableCollection<PathVariable> PathVariables { get; set; }

        public string MsBuildPath { get; set; }

        public string TfPath { get; set; }

        public string TfExcecuteParemeters { get; set; }

        public string _nugetCliArguments { get; set; }

        /// <summary>
        /// Blank or null values are ignored, so the stored arguments can never be cleared through
        /// this property. The last non-blank value is kept.
        /// </summary>
        public string NugetCliArguments
        {
            get { return this._nugetCliArguments; }
            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                _nugetCliArguments = value;
            }
        }

        #endregion

        #region [signing]

        public string SignToolPath { get; set; }

        public string SignToolParameters { get; set; }

        public string EncryptedSignKey { get; set; }

        /// <summary>
        /// Not serialized. Only EncryptedSignKey is written, so the plain key exists in memory
        /// only. The getter returns null while nothing is stored.
        /// </summary>
        [XmlIgnore]
        public string SignKey
        {
            get { return this.EncryptedSignKey?.UnProtectString(); }
            set { this.EncryptedSignKey = value.ProtectString(); }
        }

        #endregion

        #region [Logging]

        public int? CleanupLogsAfter { get; set; }

        #endregion

        #region [Build Machine]

        public bool IsBuildmachine { get; set; }

        public List<string> BuilderNames { get; set; }

        /// <summary>
        /// Not serialized. It is a comma-joined view of BuilderNames, and a null or empty list
        /// reads as null.
        /// </summary>
        [XmlIgnore]
        public string BuilderNamesString
        {
            get { return this.BuilderNames is { Count: > 0 } ? String.Join(",", this.BuilderNames) : null; }
            set
            {

                // A blank value leaves BuilderNames unchanged. Entries are not trimmed, so "a, b"
                // gives "a" and " b".
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                this.BuilderNames = value.Split(',').ToList();
            }
        }

        public string PathToSharedProfiles { get; set; }

        #endregion

    #endregion
    #region [Method]

    /// <summary>
    /// Overwrites the current signing values with the resource defaults.
    /// </summary>
    public void LoadSigningSettingsDefaults()
    {
        this.SignToolPath = Resources.SystemSettingsSigningSignToolPath;
        this.SignToolParameters = Resources.SystemSettingsSigningSignToolParams;
    }

    /// <summary>
    /// Overwrites the current values. A blank NuGet default is dropped by the NugetCliArguments
    /// setter.
    /// </summary>
    public void LoadGeneralSettingsDefaults()
    {
        this.MsBuildPath = Resources.SystemSettingsGeneralMsBuildPath;
        // With no arguments, string.Format only resolves escaped braces, so "{{" becomes "{".
        this.NugetCliArguments = string.Format(Resources.SystemSettingsGeneralNugetCliParams);
        this.TfPath = Resources.SystemSettingsGeneralTfPath;
        this.TfExcecuteParemeters = Resources.SystemSettingsGeneralTfParams;
    }

    #endregion

    #region [Interface]

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
    {
        var handler = this.PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
}
