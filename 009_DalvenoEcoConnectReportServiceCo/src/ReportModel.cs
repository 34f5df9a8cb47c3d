/*
 * Holds a report's template id, template name, report text and error messages as a serializable
 * data contract, and round-trips them through one comma-separated line: ToString writes the four
 * fields in that order plus an <EOF> marker, and Parser reads them back by position.
 */
using System;
using System.Runtime.Serialization;

namespace Dalveno.EcoConnect.ReportServiceCommon
{
    /// <summary>
    /// ReportModel
    /// </summary>
    [Serializable]
    [DataContract()]
    public class ReportModel
    {
        /// <summary>
        /// TemplateId
        /// </summary>
        [DataMember()]
        public long TemplateId { get; set; }

        /// <summary>
        /// Report
        /// </summary>
        [DataMember()]
        public string ReportInString { get; set; }

        /// <summary>
        /// TemplateName
        /// </summary>
        [DataMember()]
        public string TemplateName { get; set; }

        /// <summary>
        /// ErrorMessages
        /// </summary>
        [DataMember()]
        public string ErrorMessages { get; set; }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},<EOF>", TemplateId, TemplateName, ReportInString, ErrorMessages);
        }

        /// <summary>
        /// Parser
        /// </summary>
        /// <param name="modelString">modelString</param>
        public void Parser(string modelString)
        {
            // Fields come back by position; ToString output such as "7,Name,Body,,<EOF>" splits
            // into five parts, and the fifth (<EOF>) is ignored.
            string[] rs = modelString.Split(',');
            // With fewer than three parts the model is left unchanged.
            if (rs.Length > 2)
            {
                this.TemplateId = Convert.ToInt64(rs[0]);
                this.TemplateName = rs[1];
                this.ReportInString = rs[2];
                // ToString output always has this fourth part, so a null ErrorMessages is read
                // back as an empty string.
                this.ErrorMessages = rs.Length > 3 ? rs[3] : null;
            }
        }
    }
}
