/*
 * Writes each image's raw bytes to its own .png file in the output folder. Of the ExportHelper
 * step loop it uses only AddImagePage, since there is nothing to set up or save.
 */
using System;
using System.IO;
using DALVENO.EcoConnect2.Module.Image.Model2;
using PdfSharp.Pdf;

namespace DALVENO.EcoConnect2.Module.Image.Download
{
    public class PNGExportHelper : ExportHelper
    {
        private PdfDocument s_document;

        protected override void InitaliseDocument()
        {
            // not used
        }

        /// <summary>
        /// Converts the time to local time, formats it as yyyy-MM-dd_HHmm, and adds a zone suffix
        /// only for the two zone names tested below; DateTime.MinValue gives "-".
        /// </summary>
        private string FormatDateTime(DateTime utcDateTime)
        {
            if (utcDateTime == DateTime.MinValue)
                return "-";
            DateTime time1 = utcDateTime.ToLocalTime();
            TimeZoneInfo info1 = TimeZoneInfo.Local;
            String tzLoc = info1.IsDaylightSavingTime(time1)
                ? info1.DaylightName
                : info1.StandardName;
            String zoneTxt = "";
            if (tzLoc.Equals("New Zealand Standard Time"))
                zoneTxt = "-NZST";
            else if (tzLoc.Equals("New Zealand Daylight Time"))
                zoneTxt = "-NZDT";
            return time1.ToString("yyyy-MM-dd_HHmm") + zoneTxt;
        }

        protected override void AddImagePage(ImageItemModel itemModel, string epid)
        {
            // the filename format required by the PNG option is:
            // {productname}_{YYYY}-{MM}-{DD}_{HH}{mm}-{Local TZ}.png

            // which would suggest the following format
            var dt = FormatDateTime(itemModel.ValidityDateTime);
            // Spaces become underscores, and ':', ';' and '+' become hyphens, so the product id
            // fits in a file name. Filename must end with a separator, which SelectedDirectory
            // ensures.
            var epid_frmt = epid.Replace(" ", "_").Replace(":", "-").Replace(";", "-").Replace("+", "-");
            string fname = Filename + epid_frmt + "_" + dt + ".png";

            byte[] imageData = itemModel.ImageData;
            if (imageData == null)
                throw new Exception("Image entry not found");

            // An existing file with the same name is overwritten.
            System.IO.File.WriteAllBytes(fname, imageData);

            LastPageDesc = itemModel.FormattedValidityDateTime;
        }

        protected override void WriteDocument()
        {
        }
    }
}
