/*
 * Declares a contract for pushing property updates to a shared report component, either one name
 * and value at a time or in batches.
 */
using ReportComponent = Dalveno.EcoConnect3.ECModReportManager.Common.ReportComponent;

namespace Dalveno.EcoConnect3.ECModReportManager.Common
{
    public interface IShareProperty
    {
        void UpdateReportParam(string propertyName, int value);
        void UpdateReportParams(params PropertyManager[] properties);
        void UpdateReportParams(string propertyName, object value);
        ReportComponent ComponentParam { get; }
        void Update();
    }

    /// <summary>
    /// Pairs a property name with its value so that several updates fit into one params call.
    /// </summary>
    public struct PropertyManager
    {
        /// <summary>
        ///  propertyName 属性名
        /// </summary>
        public string PropertyName;

        /// <summary>
        /// value 属性值
        /// </summary>
        public object PropertyValue;

    }
}
