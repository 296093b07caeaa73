/*
 * Backs a WPF settings page for editing a list of NuGet publication entries that live on the
 * shared Settings object. Picking an entry copies its fields into this view model's own
 * properties, where edits are staged and raise a dirty flag. Saving writes the staged values back
 * to the entry with the same Id. The Add, Save and Delete commands take their enabled state from
 * the current selection and the dirty flag, and RefreshCommands re-queries them after each change
 * that affects it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Releaser.Model.Settings;

namespace Releaser.ViewModel;

public class SettingsNugetViewModel : ViewModelBase
{
    private NugetPublicationSetting? _selectedNugetSetting;
    private string _name;
    private string _dllForVersioningPath;
    private NugetVersionIncrementType _selectedIncrementType;
    private string _nuspecPath;
    private string _nugetServerAdress;
    private string _nugetApiKey;
    private bool _disableVersionIncrementCheck;
    private bool _enableNugetDebugging;
    private string _nugetDebugPath;
    private bool _isDirty;

    /// <summary>
    /// Goes through a new ViewModelLocator on every get and set instead of keeping a reference, so
    /// each access reaches whatever Settings object the locator holds at that moment.
    /// </summary>
    public Model.Settings.Settings Settings
    {
        get { return new ViewModelLocator().Settings.Settings; }
        set { new ViewModelLocator().Settings.Settings = value; }
    }

    public bool NugetEnabled
    {
        // Gives false when there is no Settings object yet, so the bound toggle still has a value
        // to show.
        get => Settings?.NugetPublicationEnabled ?? false;
        set
        {
            Settings.NugetPublicationEnabled = value;
            RaisePropertyChanged(() => NugetEnabled);
        }
    }

    /// <summary>
    /// The getter builds a new collection on each read, so items added to its result are not
    /// stored. That is why the add command writes to Settings.NugetPublications and then raises a
    /// change for this property. The setter stores a list copy of the assigned collection.
    /// </summary>
    public ObservableCollection<NugetPublicationSetting>? NugetSettings
    {
        get
        {
            // Only a missing Settings object is replaced with a fresh one (replacing the edited one
            // would drop it). The second check returns null if there is still no list.
            if (Settings == null)
                Settings = new Releaser.Model.Settings.Settings(true);

            if (Settings?.NugetPublications == null)
                return null;

            return new ObservableCollection<NugetPublicationSetting>(Settings.NugetPublications);
        }
        set
        {
            Settings.NugetPublications = value.ToList();
            RefreshCommands();
            this.RaisePropertyChanged(() => NugetSettings);
        }
    }

    /// <summary>
    /// The dirty reset at the end of loading must come before RefreshCommands. Otherwise Save would
    /// stay enabled after a plain selection change, because the field setters mark the page dirty
    /// while the values load.
    /// </summary>
    public NugetPublicationSetting SelectedNugetSetting
    {
        get => _selectedNugetSetting;
        set
        {
            _selectedNugetSetting = value;
            RaisePropertyChanged(() => SelectedNugetSetting);
            RaisePropertyChanged(() => NugetSettingIsSelected);
            LoadDataFromSelectedSetting(ref value);
            RefreshCommands();
        }
    }



    public bool NugetSettingIsSelected => SelectedNugetSetting != null;
    /// <summary>
    /// Assigning an equal value returns early, so the dirty flag does not change. This setter and
    /// some others also go through IsDirty, which raises its change notification. The path and
    /// server setters only write the field, so the flag updates without a notification.
    /// </summary>
    public string Name
    {
        get => _name;
        set
        {
            if (_name == value)
                return;
            _name = value;
            RaisePropertyChanged(() => Name);
            IsDirty = true;
            _isDirty = true;
            RefreshCommands();
        }
    }

    public string DllForVersioningPath
    {
        get => _dllForVersioningPath;
        set
        {
            if (_dllForVersioningPath == value)
                return;
            _dllForVersioningPath = value;
            RaisePropertyChanged(() => DllForVersioningPath);
            _isDirty = true;
            RefreshCommands();
        }
    }

    public NugetVersionIncrementType SelectedIncrementType
    {
        get => _selectedIncrementType;
        set
        {
            if (_selectedIncrementType == value)
                return;
            _selectedIncrementType = value;
            RaisePropertyChanged(() => SelectedIncrementType);
            _isDirty = true;
            RefreshCommands();
        }
    }

    public string NuspecPath
    {
        get => _nuspecPath;
        set
        {
            if (_nuspecPath == value)
                return;
            _nuspecPath = value;
            RaisePropertyChanged(() => NuspecPath);
            _isDirty = true;
            RefreshCommands();
        }
    }

    public string NugetServerAdress
    {
        get => _nugetServerAdress;
        set
        {
            if (_nugetServerAdress == value)
                return;
            _nugetServerAdress = value;
            RaisePropertyChanged(() => NugetServerAdress);
            _isDirty = true;
            RefreshCommands();
        }
    }

    public string NugetApiKey
    {
        get => _nugetApiKey;
        set
        {
            if (_nugetApiKey == value)
                return;
            _nugetApiKey = value;
            RaisePropertyChanged(() => NugetApiKey);
            _isDirty = true;
            RefreshCommands();
        }
    }

    public bool DisableVersionIncrementCheck
    {
        get => _disableVersionIncrementCheck;
        set
        {
            if (_disableVersionIncrementCheck == value)
                return;
            _disableVersionIncrementCheck = value;
            RaisePropertyChanged(() => DisableVersionIncrementCheck);
            IsDirty = true;
            _isDirty = true;
            RefreshCommands();
        }
    }

    public bool EnableNugetDebugging
    {
        get => _enableNugetDebugging;
        set
        {
            if (_enableNugetDebugging == value)
                return;
            _enableNugetDebugging = value;
            RaisePropertyChanged(() => EnableNugetDebugging);
            IsDirty = true;
            RefreshCommands();
        }
    }

    public string NugetDebugPath
    {
        get => _nugetDebugPath;
        set
        {
            if (_nugetDebugPath == value)
                return;
            _nugetDebugPath = value;
            RaisePropertyChanged(() => NugetDebugPath);
            IsDirty = true;
            RefreshCommands();
        }
    }

    /// <summary>
    /// Each assignment, including false, raises the notification and re-queries all commands.
    /// </summary>
    public bool IsDirty
    {
        get => _isDirty;
        set
        {
            _isDirty = value;
            RaisePropertyChanged(() => IsDirty);
            RefreshCommands();
        }
    }


    private RelayCommand? _addNugetConfiguration;

    public RelayCommand AddNugetConfiguration
    {
        get
        {
            // Always executable, so a new entry can be added with or without a selection.
            return _addNugetConfiguration ??= new RelayCommand(AddNugetConfiguration_Execute, () => { return true; },
                false);
        }
    }

    /// <summary>
    /// When the getter yields null (no list), the empty collection goes through the setter, which
    /// stores a list on Settings. The Add below then has a target.
    /// </summary>
    private void AddNugetConfiguration_Execute()
    {
        if (NugetSettings == null)
            NugetSettings = new ObservableCollection<NugetPublicationSetting>();

        Settings.NugetPublications.Add(new NugetPublicationSetting() {Name = "New Publication Setting"});
        this.RaisePropertyChanged(() => NugetSettings);
    }

    private RelayCommand? _saveChanges;

    public RelayCommand SaveChanges
    {
        get
        {
            // Save is enabled only when an entry is selected and a staged field differs from what
            // was loaded.
            return _saveChanges ??= new RelayCommand(SaveChanges_Execute,
                () => { return SelectedNugetSetting != null && _isDirty; }, false);
        }
    }

    private void SaveChanges_Execute()
    {
        // The entry is matched by Id in a fresh collection built from the stored list, not by
        // reference to the selected object. If no Id matches, nothing is written, but the dirty
        // flag is still cleared.
        var selectedSetting = NugetSettings.FirstOrDefault(x => x.Id == SelectedNugetSetting!.Id);

        if (selectedSetting != null)
        {
            selectedSetting.Name = Name;
            selectedSetting.NugetServerAdress = NugetServerAdress;
            selectedSetting.NuspecPath = NuspecPath;
            selectedSetting.PublishApiKey = NugetApiKey;
            selectedSetting.VersionIncrementType = SelectedIncrementType;
            selectedSetting.PathToDllForVersioning = DllForVersioningPath;
            selectedSetting.DisableVersionIncrementCheck = DisableVersionIncrementCheck;
            selectedSetting.EnableNugetDebugging = EnableNugetDebugging;
            selectedSetting.NugetDebugPath = NugetDebugPath;
        }

        // Clearing the flag disables Save until the next edit.
        IsDirty = false;
        RefreshCommands();
        this.RaisePropertyChanged(() => NugetSettings);
    }

    private RelayCommand? _deleteNugetConfiguration;

    public RelayCommand DeleteNugetConfiguration
    {
        get
        {
            // Delete requires a selection, which is what lets the execute method dereference
            // SelectedNugetSetting.
            return _deleteNugetConfiguration ??= new RelayCommand(DeleteNugetConfiguration_Execute,
                () => { return SelectedNugetSetting != null; }, false);
        }
    }

    private void DeleteNugetConfiguration_Execute()
    {
        // Yes is the default button, and the entry is removed only when the dialog returns Yes.
        if (DXMessageBox.Show("Are you sure?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.Yes) ==
            MessageBoxResult.Yes)
        {
            Settings.NugetPublications.Remove(SelectedNugetSetting!);
            this.RaisePropertyChanged(() => NugetSettings);
        }
    }

    /// <summary>
    /// A null entry, such as a cleared selection, empties the form: strings become null, the
    /// increment type falls back to Ask, and both flags become false. Each assignment runs through
    /// its property setter, so the view is notified and fields that changed set the dirty flag.
    /// </summary>
    private void LoadDataFromSelectedSetting(ref NugetPublicationSetting? nugetPublicationSetting)
    {
        Name = nugetPublicationSetting?.Name;
        NugetServerAdress = nugetPublicationSetting?.NugetServerAdress;
        NugetApiKey = nugetPublicationSetting?.PublishApiKey;
        NuspecPath = nugetPublicationSetting?.NuspecPath;
        DllForVersioningPath = nugetPublicationSetting?.PathToDllForVersioning;
        SelectedIncrementType = nugetPublicationSetting?.VersionIncrementType ?? NugetVersionIncrementType.Ask;
        DisableVersionIncrementCheck = nugetPublicationSetting?.DisableVersionIncrementCheck ?? false;
        EnableNugetDebugging = nugetPublicationSetting?.EnableNugetDebugging ?? false;
        NugetDebugPath = nugetPublicationSetting?.NugetDebugPath;
        // The setters above may have marked the page dirty. Writing the field directly resets the
        // flag without notifying, and the caller re-queries commands afterwards.
        _isDirty = false;
    }
    
    /// <summary>
    /// Reading each command property also creates that command on first use. RaiseCanExecuteChanged
    /// makes bound controls re-evaluate whether the command is enabled.
    /// </summary>
    private void RefreshCommands()
    {
        SaveChanges!.RaiseCanExecuteChanged();
        AddNugetConfiguration!.RaiseCanExecuteChanged();
        DeleteNugetConfiguration.RaiseCanExecuteChanged();
    }
}
