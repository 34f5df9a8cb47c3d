/*
 * Writes a report template as a PDF: one page per report document (96-dpi pixels become points),
 * with its text, date and user fields, lines, rectangles and images, and the product components
 * drawn from their viewers, rendered to bitmaps. OnCompleted tells whether the file was written and
 * what went wrong on the way. The desktop renders viewers on its UI thread; the report server
 * (RunAsServer) on a UI thread of the engine's own.
 */
using System.IO;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace Dalveno.EcoConnect3.ECModReportManager.Report;

/// <summary>
/// Passed to OnCompleted: whether the PDF was saved, plus every message gathered during the run.
/// </summary>
public class ReportEngineCompletedEventArgs : EventArgs
{
    public ReportEngineCompletedEventArgs(bool isSuccessful, IEnumerable<string> errorMessages)
    {
        IsSuccessful = isSuccessful;
        ErrorMessages = errorMessages;
    }

    public bool IsSuccessful { get; }

    /// <summary>
    /// This is the engine's own list, so it can hold product messages even when IsSuccessful is
    /// true.
    /// </summary>
    public IEnumerable<string> ErrorMessages { get; }
}

public class ReportEngine
{
    /// <summary>
    /// Converts 96-dpi pixels to points (0.75); for example, a 794 px page becomes 595.5 pt wide.
    /// </summary>
    private const double PointsPerPixel = 72.0 / 96.0;
    /// <summary>
    /// Height in points that a product's header and footer each take from its area.
    /// </summary>
    private const double HeaderHeight = 20;
    /// <summary>
    /// Font settings are process-wide in PdfSharp, so SetFonts applies them once, under this lock.
    /// </summary>
    private static readonly object FontLock = new();
    private static bool _fontsSet;

    private readonly string _pdfFilePath;
    /// <summary>
    /// Collects messages across pages and products; OnCompleted hands it on.
    /// </summary>
    private readonly List<string> _errorMessages = [];

    public ReportEngine(string pdfFilePath)
    {
        _pdfFilePath = pdfFilePath;
    }

    public bool RunAsServer { get; set; }

    public EventHandler<ReportEngineCompletedEventArgs> OnCompleted { get; set; }

    /// <summary>
    /// Builds every page in memory, saves the file, then calls OnCompleted exactly once, with
    /// success or the first exception's message. Products are awaited one at a time, so their
    /// renders run in turn.
    /// </summary>
    public async Task GenerateReportAsync(ReportDocumentTemplate template)
    {
        var isSuccessful = false;
        try
        {
            SetFonts();
            // A null template or an empty page list ends up in the catch below as a failed report.
            if (template?.ReportDocuments == null || template.ReportDocuments.Count == 0)
                throw new InvalidOperationException("The template has no pages.");

            using var document = new PdfDocument();
            foreach (var reportDocument in template.ReportDocuments)
            {
                var page = document.AddPage();
                // Page size comes from the document's pixel size; for example, 1123 px high gives
                // 842.25 pt.
                page.Width = XUnit.FromPoint(reportDocument.Width * PointsPerPixel);
                page.Height = XUnit.FromPoint(reportDocument.Height * PointsPerPixel);
                // Each page's graphics object is disposed before the next page is added.
                using var graphics = XGraphics.FromPdfPage(page);
                foreach (var model in reportDocument.Models)
                {
                    // Models are drawn in list order, so later ones are painted over earlier ones.
                    await DrawModel(graphics, model);
                }
            }

            // GetFullPath gives even a bare file name a directory to create before saving.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_pdfFilePath)));
            document.Save(_pdfFilePath);
            isSuccessful = true;
        }
        catch (Exception e)
        {
            // Only the message is kept; any failure, including during drawing, means no file is
            // written.
            _errorMessages.Add($"Report not written: {e.Message}");
        }

        OnCompleted?.Invoke(this, new ReportEngineCompletedEventArgs(isSuccessful, _errorMessages));
    }

    private static void SetFonts()
    {
        lock (FontLock)
        {
            if (_fontsSet) return;
            // Windows fonts where there are any; the package's built-in faces for any other name.
            GlobalFontSettings.UseWindowsFontsUnderWindows = OperatingSystem.IsWindows();
            GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
            _fontsSet = true;
        }
    }

    /// <summary>
    /// Converts the component's pixel box to points once. For example, X=100, Y=40, Width=200 gives
    /// a rectangle at 75, 30 that is 150 pt wide. Model types with no case here are skipped.
    /// </summary>
    private async Task DrawModel(XGraphics graphics, BaseModel model)
    {
        var area = new XRect(model.X * PointsPerPixel, model.Y * PointsPerPixel,
            model.Width * PointsPerPixel, model.Height * PointsPerPixel);
        switch (model)
        {
            case TextModel text:
                // The background is filled only when it is not fully transparent.
                if (text.Background.A > 0)
                    graphics.DrawRectangle(new XSolidBrush(ToXColor(text.Background)), area);
                DrawText(graphics, text.Content, text.FontFamilyInString, text.FontSize, text.IsBold, text.IsItalic,
                    ToXColor(text.Foreground), area);
                break;
            case FieldDataModel field:
                // A date field prints the current time in its DateFormat; any other field prints
                // FieldData as is.
                var fieldText = field.FieldSelected == FieldDataSelectEnum.CurrentDate
                    ? "DATE: " + DateTime.Now.ToString(field.DateFormat)
                    : field.FieldData;
                DrawText(graphics, fieldText, field.FontFamilyInString, field.FontSize, field.IsBold, field.IsItalic,
                    ToXColor(field.Foreground), area);
                break;
            case LineModel line:
                // Line ends are relative to the component's top-left corner. For example, area X
                // 75 pt plus XStart 20 px gives 90 pt.
                graphics.DrawLine(new XPen(ToXColor(line.StrokeColor), line.StrokeThickness * PointsPerPixel),
                    area.X + line.XStart * PointsPerPixel, area.Y + line.YStart * PointsPerPixel,
                    area.X + line.XEnd * PointsPerPixel, area.Y + line.YEnd * PointsPerPixel);
                break;
            case RectangleModel rectangle:
                // A fully transparent stroke gives no pen, so only the fill is drawn.
                var pen = rectangle.StrokeColor.A > 0
                    ? new XPen(ToXColor(rectangle.StrokeColor), rectangle.StrokeThickness * PointsPerPixel)
                    : null;
                graphics.DrawRectangle(pen, new XSolidBrush(ToXColor(rectangle.FillColor)), area);
                break;
            // An image with no data matches no case and draws nothing; invalid Base64 throws and
            // fails the whole report.
            case ImageModel image when !string.IsNullOrEmpty(image.ImageData):
                DrawImage(graphics, Convert.FromBase64String(image.ImageData), area);
                break;
            case ProductModel product:
                await DrawProduct(graphics, product, area);
                break;
        }
    }

    /// <summary>
    /// Copies the product's own messages, draws the optional header and footer text, and shrinks
    /// the image area by 20 pt for each. For example, a 200 pt high area with both shown leaves 160
    /// pt. The product is then rendered at that size converted back to pixels.
    /// </summary>
    private async Task DrawProduct(XGraphics graphics, ProductModel product, XRect area)
    {
        _errorMessages.AddRange(product.ErrorMessages);
        var imageArea = area;
        if (product.ShowHeader)
        {
            DrawText(graphics, product.Name, "Segoe UI", 14, true, false, XColors.Black,
                new XRect(area.X, area.Y, area.Width, HeaderHeight));
            imageArea = new XRect(imageArea.X, imageArea.Y + HeaderHeight, imageArea.Width, imageArea.Height - HeaderHeight);
        }
        if (product.ShowFooter)
        {
            DrawText(graphics, product.TimeDescription, "Segoe UI", 11, false, true, XColors.Black,
                new XRect(area.X, area.Bottom - HeaderHeight, area.Width, HeaderHeight));
            imageArea = new XRect(imageArea.X, imageArea.Y, imageArea.Width, imageArea.Height - HeaderHeight);
        }

        // The image area is turned back into pixels for the renderer; for example, 150 pt becomes
        // 200 px. When NeedRefresh is false, no render happens and the placeholder is drawn.
        var bitmap = product.NeedRefresh()
            ? await ProductRenderer.RenderAsync(product, imageArea.Width / PointsPerPixel, imageArea.Height / PointsPerPixel, RunAsServer)
            : null;
        if (bitmap == null)
        {
            // A gray outline marks where the product would be, and a message is added; the report
            // still completes.
            _errorMessages.Add($"The product {product.Name} could not be shown.");
            graphics.DrawRectangle(XPens.Gray, imageArea);
            return;
        }
        DrawImage(graphics, bitmap, imageArea);
    }

    /// <summary>
    /// Empty text draws nothing. Font size is given in pixels and converted, so 16 px becomes 12
    /// pt; a missing family falls back to Segoe UI.
    /// </summary>
    private static void DrawText(XGraphics graphics, string text, string fontFamily, int fontSize, bool isBold,
        bool isItalic, XColor color, XRect area)
    {
        if (string.IsNullOrEmpty(text)) return;
        // Bold and italic combine into one style flag set.
        var style = (isBold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (isItalic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
        var font = new XFont(string.IsNullOrEmpty(fontFamily) ? "Segoe UI" : fontFamily, fontSize * PointsPerPixel, style);
        // XTextFormatter wraps the text inside the area, starting at its top-left.
        new XTextFormatter(graphics).DrawString(text, font, new XSolidBrush(color), area, XStringFormats.TopLeft);
    }

    /// <summary>
    /// Decodes PNG, JPEG or other image bytes and scales them to fill the area; the stream stays
    /// open until drawing ends.
    /// </summary>
    private static void DrawImage(XGraphics graphics, byte[] data, XRect area)
    {
        using var stream = new MemoryStream(data);
        using var image = XImage.FromStream(stream);
        graphics.DrawImage(image, area);
    }

    /// <summary>
    /// Keeps alpha, so transparent WPF colours stay transparent in the PDF.
    /// </summary>
    private static XColor ToXColor(System.Windows.Media.Color color)
    {
        return XColor.FromArgb(color.A, color.R, color.G, color.B);
    }
}
