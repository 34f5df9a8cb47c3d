using System.Net.Sockets;
using System.Text;

namespace Dalveno.EcoConnect.ReportServiceCommon
{
    /// <summary>
    /// StateObject
    /// </summary>
    public class StateObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StateObject"/> class.
        /// </summary>
        public StateObject()
        {
            this.ContentBuilder = new StringBuilder();
            this.Buffer = new byte[this.BufferSize];
            this.ReportModel = new ReportModel();
        }

        /// <summary>
        /// Gets or sets WorkSocket
        /// </summary>
        public Socket WorkSocket { get; set; }

        /// <summary>
        /// Gets BufferSize
        /// </summary>
        public int BufferSize
        {
            get { return 51200; }
        }

        /// <summary>
        /// Gets or sets Buffer
        /// </summary>
        public byte[] Buffer { get; set; }

        /// <summary>
        /// Gets or sets ContentBuilder
        /// </summary>
        public StringBuilder ContentBuilder { get; set; }

        /// <summary>
        /// Gets or sets ReportModel
        /// </summary>
        public ReportModel ReportModel { get; set; }
        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            this.ReportModel = new ReportModel();
            this.ContentBuilder = new StringBuilder();
        }
    }
}
