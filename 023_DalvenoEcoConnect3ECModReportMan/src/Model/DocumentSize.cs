namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    public class DocumentSize
    {
        /// <summary>
        /// the long side size (in pixel).
        /// </summary>
        public float DefaultLongSize { get; set; }

        /// <summary>
        /// the short side size (in pixel).
        /// </summary>
        public float DefaultShortSize { get; set; }

        public DocumentSizeSelection Name { get; set; }

        public override string ToString()
        {
            return Name.ToString();
        }
    }
}
