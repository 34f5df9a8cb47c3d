/*
 * Report element that holds an image as a string in ImageData, saved to XML but hidden from the
 * property grid; a new one is 200 by 200 with a 30 by 30 minimum.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Xml.Serialization;

#endregion

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    [Serializable]
    [DisplayName("Image")]
    [XmlRoot(ElementName = "ImageModel")]
    public sealed class ImageModel : BaseModel
    {
        //pixel
        public ImageModel()
        {
            Width = 200;
            Height = 200;
            MinWidth = 30;
            MinHeight = 30;
        }

        [Browsable(false)]
        [XmlElement(Order = 8)]
        public string ImageData { get; set; }
    }
}
