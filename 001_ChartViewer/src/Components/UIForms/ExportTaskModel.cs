using System.IO;

namespace ChartViewer.Components.UIForms
{
    /// <summary>
    /// What an export writes and where: an image (png, jpg) or a table (xls, csv), to a file or the clipboard.
    /// </summary>
    public class ExportTaskModel
    {
        public ExportTaskModel(bool forTable)
        {
            ForTable = forTable;
        }

        public bool ForTable { get; }

        public string DestFilename { get; set; } = "";

        public bool ToClipboard { get; set; }

        public string ExportFileType => Path.GetExtension(DestFilename ?? "").TrimStart('.').ToLowerInvariant();

        public string FileFilter => ForTable ? "Excel workbook (*.xls)|*.xls|CSV file (*.csv)|*.csv" : "PNG image (*.png)|*.png|JPEG image (*.jpg)|*.jpg";
    }
}
