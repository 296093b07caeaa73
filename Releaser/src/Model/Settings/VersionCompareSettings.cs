/*
 * Holds the version-compare and NuGet version-setter options, serialized to XML through plain
 * properties and CSV strings. Three CSV properties are the stored form of the ignore and fix
 * lists. Matching list properties split those strings on demand and are excluded from
 * serialization. Notifying setters raise PropertyChanged only on a real change. The CSV setters
 * also announce their derived list, so bound views refresh both. The Add methods copy a list,
 * append, sort and write it back through the CSV setter, which triggers those notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Releaser.Annotations;

namespace Releaser.Model.Settings
{
  [Serializable]
  public class VersionCompareSettings : INotifyPropertyChanged
  {
    private bool _enableNugetVersionSetter;
    private string _fixedPathToBuildInfoFile;
    private string _nugetsToIgnoreCsv;
    private string _fixedProjectFileNamesForNugetSetterCsv;
    private string _projectFilesToIgnoreForNugetSetterCsv;

    public string AllFileVersionCompareDestinationPath { get; set; }
    public bool AllFileVersionCompareEnabled { get; set; }
    public bool AutoSkipConfirmDialog { get; set; }
    public string CurrentFileCheckIncrementPath { get; set; }

    public bool EnableNugetVersionSetter
    {
      get => _enableNugetVersionSetter;
      set
      {
        // An equal value returns early, so assigning the same value fires no PropertyChanged.
        if (value == _enableNugetVersionSetter) return;
        _enableNugetVersionSetter = value;
        OnPropertyChanged();
      }
    }

    public string FixedPathToBuildInfoFile
    {
      get => _fixedPathToBuildInfoFile;
      set
      {
        if (value == _fixedPathToBuildInfoFile) return;
        _fixedPathToBuildInfoFile = value;
        OnPropertyChanged();
      }
    }

    public string ProjectFilesToIgnoreForNugetSetterCsv
    {
      get => _projectFilesToIgnoreForNugetSetterCsv;
      set
      {
        if (value == _projectFilesToIgnoreForNugetSetterCsv) return;
        _projectFilesToIgnoreForNugetSetterCsv = value;
        OnPropertyChanged();
        // The list property is derived from this string, so listeners bound to the list must be
        // notified as well.
        OnPropertyChanged(nameof(ProjectFilesToIgnoreForNugetSetterList));
      }
    }

    [XmlIgnore]
    public List<string>? ProjectFilesToIgnoreForNugetSetterList
    {
      get
      {
        // Each read builds a fresh list, so edits to the returned list never reach the settings.
        // Splitting is on bare commas with no trimming, so "a, b" gives "a" and " b", while null,
        // empty or whitespace gives an empty list.
        return string.IsNullOrWhiteSpace(ProjectFilesToIgnoreForNugetSetterCsv)
          ? new List<string>()
          : ProjectFilesToIgnoreForNugetSetterCsv.Split(",").ToList();
      }
    }

    public string FixedProjectFileNamesForNugetSetterCsv
    {
      get => _fixedProjectFileNamesForNugetSetterCsv;
      set
      {
        if (value == _fixedProjectFileNamesForNugetSetterCsv) return;
        _fixedProjectFileNamesForNugetSetterCsv = value;
        OnPropertyChanged();
        OnPropertyChanged(nameof(FixedProjectFileNamesForNugetSetterList));
      }
    }

    [XmlIgnore]
    public List<string>? FixedProjectFileNamesForNugetSetterList
    {
      get
      {
        return string.IsNullOrWhiteSpace(FixedProjectFileNamesForNugetSetterCsv)
          ? new List<string>()
          : FixedProjectFileNamesForNugetSetterCsv.Split(",").ToList();
      }
    }


    public string NugetsToIgnoreCsv
    {
      get => _nugetsToIgnoreCsv;
      set
      {
        if (value == _nugetsToIgnoreCsv) return;
        _nugetsToIgnoreCsv = value;
        OnPropertyChanged();
        OnPropertyChanged(nameof(NugetsToIgnoreList));
      }
    }

    [XmlIgnore]
    public List<string>? NugetsToIgnoreList
    {
      get
      {
        return string.IsNullOrWhiteSpace(NugetsToIgnoreCsv)
          ? new List<string>()
          : NugetsToIgnoreCsv.Split(",").ToList();
      }
    }

    public string PreviousFileToCheckIncrementPath { get; set; }
    public string PrevVersionBuildinfoFilePath { get; set; }
    public bool VersionIncrementCheckEnabled { get; set; }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName]
      string? propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void AddNugetToIgnore(string nugetToIgnore)
    {
      // Copies the derived list, adds the name if it is absent, then stores the sorted join. For
      // example, CSV "b,a" plus "c" becomes "a,b,c". Adding an existing "a" to "b,a" still
      // rewrites it as "a,b", which raises change events because the string differs.
      List<string>? toSet = NugetsToIgnoreList.ToList();
      if (toSet?.Contains(nugetToIgnore) != true) toSet.Add(nugetToIgnore);
      NugetsToIgnoreCsv = string.Join(",", toSet.OrderBy(x => x));
    }

    public void AddProjectToIgnore(string ignoreString)
    {
      // Same copy, add-if-absent and sorted write-back as AddNugetToIgnore, targeting the project
      // ignore CSV.
      List<string>? toSet = ProjectFilesToIgnoreForNugetSetterList.ToList();
      if (toSet?.Contains(ignoreString) != true) toSet.Add(ignoreString);
      ProjectFilesToIgnoreForNugetSetterCsv = string.Join(",", toSet.OrderBy(x => x));
    }

    public void AddProjectToFix(string projectToFix)
    {
      List<string>? toSet = FixedProjectFileNamesForNugetSetterList.ToList();
      if (toSet?.Contains(projectToFix) != true) toSet.Add(projectToFix);
      FixedProjectFileNamesForNugetSetterCsv = string.Join(",", toSet.OrderBy(x => x));
    }
  }
}
