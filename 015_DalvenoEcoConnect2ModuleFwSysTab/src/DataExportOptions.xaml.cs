/*
 * Export panel that lets the user pick a target spreadsheet path and writes either an hourly or a
 * standard grouped table to it. The path box starts with an unused numbered name in the Documents
 * folder. It can be replaced through a save dialog, and it is reset to the next free name after
 * each successful export.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer
{
    /// <summary>
    /// Interaction logic for DataExportOptions.xaml
    /// </summary>
    public partial class DataExportOptions : UserControl
    {
        public DataExportOptions()
        {
            InitializeComponent();

            FilenameBox.Text = DefaultFilename;
        }

        /// <summary>
        /// Counts up from 1 until the name is free: if EcoConnectExport1.xls and
        /// EcoConnectExport2.xls exist in Documents, it yields EcoConnectExport3.xls. The trailing
        /// backslash is added so the file name joins the folder path correctly.
        /// </summary>
        string DefaultFilename
        {
            get
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (!folder.EndsWith(@"\"))
                    folder += @"\";

                int fileIndex = 1;
                string fname;
                do
                {
                    fname = $@"{folder}EcoConnectExport{fileIndex++}.xls";

                } while (File.Exists(fname)) ;


                return fname;
            }
        }

        public string FileName { get; set; }

        public GroupedTableProductModel Model { get; set; }

        public GroupedTableHourlyHistoryModel HourlyModel { get; set; }

        void OnFilenameEdit(object sender, RoutedEventArgs e)
        {
            SaveFileDialog filename_selector = new SaveFileDialog();
            filename_selector.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            filename_selector.FileName = "EcoConnectExport.xls";
            filename_selector.DefaultExt = ".xls";
            filename_selector.Filter = "Excel spreadsheets (.xls)|*.xls||";

            var rc = filename_selector.ShowDialog();
            if (rc == true)
            {
                FilenameBox.Text = filename_selector.FileName;
            }
        }

        void OnExport(object sender, RoutedEventArgs e)
        {
            try
            {
                FileName = FilenameBox.Text;
                var exporter = new Exporter();
                // HourlyModel takes precedence; Model is exported only when no hourly model was
                // set.
                if (HourlyModel != null)
                    exporter.Export(FileName, HourlyModel);
                else
                    exporter.Export(FileName, Model);

                ModernDialog.ShowMessage("File has been written.", "Export complete.", MessageBoxButton.OK, null);

                // A fresh default name is computed after writing so that a second export does not
                // reuse the file just created.
                FilenameBox.Text = DefaultFilename;
            }
            catch (Exception ex)
            {
                // Any failure from the exporter is shown to the user, and the box keeps the chosen
                // name.
                ModernDialog.ShowMessage(ex.Message, "An error occurred.", MessageBoxButton.OK, null);
            }
        }
    }
}
