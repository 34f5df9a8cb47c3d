/*
 * Edits an ExportTaskModel: two radio buttons choose file or clipboard, and a text box with a
 * Browse button holds the path. Control events write straight into the model, and setting Model
 * copies its values into the controls; with no model set, the controls still work but nothing is
 * recorded.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ChartViewer.Components.UIForms
{
    /// <summary>
    /// Asks where an export goes: a file (chosen with a save dialog) or the clipboard.
    /// </summary>
    public class ExportOptions : UserControl
    {
        private readonly RadioButton _toFile = new RadioButton { Content = "Save to file", IsChecked = true, Margin = new Thickness(0, 0, 0, 4) };
        private readonly RadioButton _toClipboard = new RadioButton { Content = "Copy to clipboard", Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBox _file = new TextBox { MinWidth = 300 };
        private ExportTaskModel _model;

        public ExportOptions()
        {
            var browse = new Button { Content = "Browse...", Margin = new Thickness(4, 0, 0, 0) };
            browse.Click += OnBrowse;
            var fileRow = new DockPanel();
            DockPanel.SetDock(browse, Dock.Right);
            fileRow.Children.Add(browse);
            fileRow.Children.Add(_file);

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(_toFile);
            panel.Children.Add(_toClipboard);
            panel.Children.Add(fileRow);
            Content = panel;

            _file.TextChanged += (s, e) => { if (_model != null) _model.DestFilename = _file.Text; };
            // Choosing the clipboard disables the file row but keeps its text; the two radio
            // buttons share a parent panel, which makes them exclusive.
            _toClipboard.Checked += (s, e) => { if (_model != null) _model.ToClipboard = true; fileRow.IsEnabled = false; };
            _toFile.Checked += (s, e) => { if (_model != null) _model.ToClipboard = false; fileRow.IsEnabled = true; };
        }

        public ExportTaskModel Model
        {
            get => _model;
            set
            {
                // The field is set before the controls, so the TextChanged and Checked handlers
                // fired below write into the new model the values it already holds.
                _model = value;
                _file.Text = value?.DestFilename ?? "";
                _toClipboard.IsChecked = value?.ToClipboard == true;
                _toFile.IsChecked = value?.ToClipboard != true;
            }
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            // The filter offers images or tables as the model says, and an accepted dialog sets
            // the text box, whose TextChanged handler stores the path.
            var dialog = new SaveFileDialog { Filter = _model?.FileFilter, FileName = _file.Text };
            if (dialog.ShowDialog() == true)
                _file.Text = dialog.FileName;
        }
    }
}
