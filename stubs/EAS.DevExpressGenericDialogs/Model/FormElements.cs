// Stand-in for the maker's dialog library (EAS.DevExpressGenericDialogs), which no package registry serves: only the
// members Releaser calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace EAS.DevExpressGenericDialogs.Model
{
    /// <summary>What a path selector's browse button picks.</summary>
    public enum PathSelectorType
    {
        /// <summary>A folder.</summary>
        Folder,
        /// <summary>One or more existing files, joined with ';'.</summary>
        File,
        /// <summary>One existing file.</summary>
        OpenFile,
        /// <summary>A file to be written.</summary>
        SaveFile
    }

    /// <summary>What an exception dialog does with its error report.</summary>
    public enum SaveErrorReportType
    {
        /// <summary>Offers to save the report to a chosen file and to quit the program.</summary>
        SaveAndQuit,
        /// <summary>Writes the report to the temp folder at once.</summary>
        AutomaticAllAsTemp,
        /// <summary>
        /// Sends the report at once. No report receiver is known here, so it is written to the
        /// temp folder like AutomaticAllAsTemp.
        /// </summary>
        AutoSend
    }

    /// <summary>A text box of a form dialog.</summary>
    public class TextBoxFormElement
    {
        public TextBoxFormElement(TextEdit textEdit)
        {
            TextEdit = textEdit;
        }

        public TextEdit TextEdit { get; }

        public string Text => TextEdit.Text;
    }

    /// <summary>A check box of a form dialog.</summary>
    public class CheckBoxFormElement
    {
        public CheckBoxFormElement(CheckEdit checkEdit)
        {
            CheckEdit = checkEdit;
        }

        public CheckEdit CheckEdit { get; }

        public bool? Checked => CheckEdit.IsChecked;
    }

    /// <summary>A password box of a form dialog.</summary>
    public class PasswordBoxFormElement
    {
        private readonly PasswordBox _passwordBox;

        public PasswordBoxFormElement(PasswordBox passwordBox)
        {
            _passwordBox = passwordBox;
        }

        public string Password => _passwordBox.Password;
    }

    /// <summary>A path text box with a browse button of a form dialog.</summary>
    public class PathSelectorFormElement
    {
        private readonly ButtonEdit _buttonEdit;

        public PathSelectorFormElement(ButtonEdit buttonEdit)
        {
            _buttonEdit = buttonEdit;
        }

        public string Path => _buttonEdit.Text;

        /// <summary>The ';'-separated paths of the text; an empty list when it is blank.</summary>
        public List<string> Paths => Path.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    }

    /// <summary>A single choice (combo box or radio group) of a form dialog.</summary>
    public class SelectionFormElement
    {
        private readonly Func<object> _selectedItem;

        public SelectionFormElement(Func<object> selectedItem)
        {
            _selectedItem = selectedItem;
        }

        public object SelectedItem => _selectedItem();
    }

    /// <summary>A list of items to tick of a form dialog.</summary>
    public class CheckListBoxFormElement
    {
        private readonly ListBox _listBox;

        public CheckListBoxFormElement(ListBox listBox)
        {
            _listBox = listBox;
        }

        /// <summary>The ticked items.</summary>
        public List<object> SelectedItems => _listBox.SelectedItems.Cast<object>().ToList();
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Puts newItem in oldItem's place, so a bound list shows the change even when both are
        /// the same object edited in place. Nothing happens when oldItem is not in the list.
        /// </summary>
        public static void ReplaceDirectly<T>(this IList<T> list, T oldItem, T newItem)
        {
            var index = list.IndexOf(oldItem);
            if (index >= 0)
                list[index] = newItem;
        }
    }
}
