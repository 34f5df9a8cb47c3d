/*
 * Builds a PDF with one page per image, driven by the ExportHelper step loop. InitaliseDocument
 * creates the document and sets its title and subject from the model. Each AddImagePage call draws
 * one scaled image with caption lines below it, and WriteDocument saves everything to Filename.
 * The document is kept in a field between steps, so all steps must run on the same helper and in
 * order.
 */
using System;
using DALVENO.EcoConnect2.Module.Image.Model2;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;
using System.IO;
namespace DALVENO.EcoConnect2.Module.Image.Download
{
    public class PDFExportHelper : ExportHelper
    {
        private PdfDocument s_document;

        static PDFExportHelper()
        {
            // The core build of PDFsharp finds no font by itself: Windows fonts on Windows, its
            // built-in fallback font elsewhere.
            if (OperatingSystem.IsWindows())
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            else
                GlobalFontSettings.FontResolver ??= new FailsafeFontResolver();
        }

        protected override void InitaliseDocument()
        {
            s_document = new PdfDocument();
            s_document.Info.Title = this.Model.Name;
            s_document.Info.Author = "DALVENO Ltd.";
            s_document.Info.Subject = this.Model.Description;
        }

        protected override void AddImagePage(ImageItemModel itemModel, string epid)
        {
            PdfPage page = s_document.AddPage();
            XGraphics gfx = XGraphics.FromPdfPage(page);

            byte[] imageData = itemModel.ImageData;
            if (imageData == null)
                throw new Exception("Image entry not found");

            MemoryStream stream = new MemoryStream(imageData);
            XImage img = XImage.FromStream(stream);
            // Images wider than the page less a 20-point margin on each side are scaled down in
            // proportion; narrower images keep their size. For example, on a 595-point page
            // maxWidth is 555, so an image 1110 points wide scales by 0.5 and is drawn 555 wide at
            // x = 20. A 300-point image keeps scale 1 and is centred at x = 20 + 127.5 = 147.5.
            double nominalWidth = img.PointWidth;
            double maxWidth =  page.Width.Point - 40;
            double scale = maxWidth / nominalWidth;
            if (scale > 1.0)
                scale = 1.0;
            double wd = img.PointWidth * scale;
            double ht = img.PointHeight * scale;
            double x = 20 + (maxWidth - wd) / 2;
            gfx.DrawImage(img, x, 20, wd, ht);

            // The image top sits at 20, so the captions start 30 points below its bottom edge, and
            // each further line moves down 30 points within the same page-wide box.
            XRect rect = new XRect(20, ht + 50, maxWidth, 50);

            XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);
            gfx.DrawString(this.Model.Name, font, XBrushes.Navy, rect, XStringFormats.TopCenter);
            rect.Offset(0, 30);
            string extdt = itemModel.FormattedValidityDateTime;

            gfx.DrawString("Validity time: " + extdt, font, XBrushes.Navy, rect, XStringFormats.TopCenter);
            // Only forecast models get the extra analysis-time line, drawn in a smaller font.
            if(this.Model is ForecastImageProductModel)
            {
                XFont subfont = new XFont("Verdana", 8, XFontStyleEx.Regular);
                extdt = (this.Model as ForecastImageProductModel).CurrentForecast.FormattedAnalysisDateTime;
                rect.Offset(0, 30);
                gfx.DrawString("Analysis time: " + extdt, subfont, XBrushes.Navy, rect, XStringFormats.TopCenter);
            }

            LastPageDesc = itemModel.FormattedValidityDateTime;
        }

        protected override void WriteDocument()
        {
            s_document.Save(this.Filename);
        }
    }
}
