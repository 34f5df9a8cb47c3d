/*
 * Builds a read-only string DataTable for a product-by-hour grid: a "Product Name" column plus one
 * column per Headers entry, whose key is an hour offset from ValidityDate. InitialDataTable adds
 * the columns, then a bad-weather advisory row from CreateDailyData, then one row per non-index
 * product ordered by OrderIndex. Every cell holds a DisplayCell string for the converters.
 * Headers, ValidityDate, CurrentRawData and DefaultSettings must be set before InitialDataTable
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EcoConnectProductSvc.Models;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.Module.CompositeTableSys.Model;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Model
{
    public class TableVisualModel : NotifyPropertyChanged   
    {
        public DateTime ValidityDate { get; set; }

        /// <summary>
        /// Gets or sets the "Data" table property.
        /// </summary>
        public DataTable Data { get; set; }

        /// <summary>
        /// Gets or sets the "Headers" property.
        /// </summary>
        public Dictionary<double, string> Headers { get; set; }


        /// <summary>
        /// Gets or sets the "ColumnHeaders" property.
        /// </summary>
        public List<string> ColumnHeaders { get; set; }


        /// <summary>
        /// Gets or sets the "DataSource" table property.
        /// </summary>
        public List<CompositeTableDataSource> DataSources { get; set; }



        public List<DisplayData> CurrentRawData { get; set; }



        public Settings DefaultSettings { get; set; }

        /// <summary>
        /// Data is assigned only at the end, so an exception partway through leaves the previous
        /// table in place.
        /// </summary>
        public void InitialDataTable()
        {
            var validityTimeList = new List<DateTime>();
            ColumnHeaders = new List<string>();
            var result = new DataTable();
            result.Columns.Add(new DataColumn
            {
                Caption = "Product Name",
                ColumnName = "Product Name",
                DataType = typeof(string),
                ReadOnly = true
            });

            ColumnHeaders.Add("Product Name");
            foreach (var hour in Headers.Keys)
            {
                // Header keys are hour offsets: key 6 with ValidityDate at midnight gives 06:00
                // that day. Data points are later matched to these times exactly.
                validityTimeList.Add(ValidityDate.Add(TimeSpan.FromHours(hour)));
                var col = new DataColumn
                {
                    Caption = Headers[hour],
                    ColumnName = Headers[hour],
                    DataType = typeof(string),
                    ReadOnly = true
                };

                ColumnHeaders.Add(Headers[hour]);
                result.Columns.Add(col);
            }

            // ColumnHeaders must already be filled here, because CreateDailyData parses its
            // entries as times.
            var productDataTask = CreateDailyData();
            if (productDataTask != null)
            {
                result.Rows.Add(productDataTask.ToArray());
            }

            foreach (var productData in CurrentRawData.Where(d => !d.IsIndices).OrderBy(d => d.OrderIndex))
            {
                var converter = productData.DefaultUnit.GetConverterTo(productData.DisplayUnit);
                // Index series that share this product's OrderIndex provide its risk colouring.
                var indices = CurrentRawData.Where(r => r.IsIndices && r.OrderIndex == productData.OrderIndex)
                    .ToList();
                // First cell shows the name with the display unit symbol, at risk level 0.
                var nameData = new DisplayCell
                {
                    DisplayValue = $"{productData.DisplayName} ({productData.DisplayUnit.Symbol})"
                };

                var DisplayDataList = new List<string> { nameData.ToString() };
                foreach (var validityTime in validityTimeList)
                {
                    // SingleOrDefault throws if two points share a time; if there is no point, the
                    // cell shows " - ".
                    var data = productData.Data.SingleOrDefault(d => d.ValidityTime == validityTime);
                    DisplayData indicesData = null;
                    ProductTupleData indicesDatum = null;
                    var threshold = double.MinValue;
                    // Keeps the index with the highest value at this time. Starting from
                    // double.MinValue lets any present value win, and on a tie the earlier index
                    // is kept.
                    foreach (var indice in indices)
                    {
                        var indiceValue = indice.Data.SingleOrDefault(d => d.ValidityTime == validityTime);
                        if (indiceValue == null || indiceValue.DataValue <= threshold) continue;
                        indicesData = indice;
                        indicesDatum = indiceValue;
                        threshold = indiceValue.DataValue;
                    }

                    // Settings hours are applied to this column's date. For example, start 6 and
                    // end 18 give a window of 06:00–18:00, both ends inclusive.
                    var checkingStartTime = validityTime.Date.Add(TimeSpan.FromHours(DefaultSettings.CheckingStartTime));
                    var checkingEndTime = validityTime.Date.Add(TimeSpan.FromHours(DefaultSettings.CheckingEndTime));

                    // Colouring applies only when a datum and a winning index exist, the time lies
                    // inside the window, and the index has a positive MinColorValue.
                    var underAlert =
                        indicesDatum != null && data != null && data.ValidityTime >= checkingStartTime &&
                        data.ValidityTime <= checkingEndTime && indicesData.MinColorValue > 0;

                    // Without a unit converter the raw value is used. Risk level is 3 when the
                    // truncated index value reaches MinColorValue: with MinColorValue 2, a value
                    // of 2.7 truncates to 2 and gives 3, while 1.9 truncates to 1 and gives 0.
                    var value = data != null
                        ? new DisplayCell
                        {
                            DisplayValue = productData.ExternalProductId.Contains("visibility_in_air")
                             ? GetVisibilityValue(converter?.Convert(data.DataValue) ?? data.DataValue, productData.ValueFormat)
                             : (converter?.Convert(data.DataValue) ?? data.DataValue).ToString(productData.ValueFormat),
                            RiskLevel = !underAlert ? 0 : indicesData.MinColorValue <= (int)indicesDatum.DataValue ? 3 : 0
                        }
                        : new DisplayCell { DisplayValue = " - ", RiskLevel = 0 };

                    DisplayDataList.Add(value.ToString());
                }

                result.Rows.Add(DisplayDataList.ToArray());
            }

            Data = result;
        }

        /// <summary>
        /// Values above 5000 show "&gt;5000". Values above 100 are rounded to the nearest ten: 1234
        /// becomes 123.4, then 123, then 1230. Math.Round rounds halves to even, so 125 gives 120.
        /// A null value gives "0".
        /// </summary>
        private string GetVisibilityValue(double? data, string valueFormat)
        {
            if (!data.HasValue) return "0";
            var value = data.Value;
            switch (value)
            {
                case > 5000:
                    return ">5000";
                case > 100:
                    return ((int)Math.Round(value / 10) * 10).ToString();
                default:
                    return value.ToString(valueFormat);
            }
        }

        /// <summary>
        /// Builds the advisory row from the single daily-data record. If that record is missing or
        /// does not hold exactly one point, the row shows "Unknown" at level -1. A truncated value
        /// of 0 gives level 4 and any other value gives level 3. The wording depends on whether the
        /// point's date is today.
        /// </summary>
        private List<string> CreateDailyData()
        {
            var riskLevel = 0;
            var badWeatherData = new DisplayCell();
            // SingleOrDefault throws if more than one daily-data record exists.
            var result = CurrentRawData.SingleOrDefault(p => p.IsDailyData);
            if (result == null || result.Data.Count != 1)
            {
                badWeatherData.DisplayValue = "Unknown";
                riskLevel = -1;
            }
            else
            {
                var data = result.Data[0];
                if ((int)data.DataValue == 0)
                {
                    badWeatherData.DisplayValue = data.ValidityTime.Date == DateTime.Today.Date
                        ? "Not Applied"
                        : "Unlikely";
                    riskLevel = 4;
                }
                else
                {
                    badWeatherData.DisplayValue = data.ValidityTime.Date == DateTime.Today.Date
                        ? "Applied"
                        : "Possible";
                    riskLevel = 3;
                }
            }
            badWeatherData.RiskLevel = riskLevel;
            var valueString = new DisplayCell
            {
                DisplayValue = "Bad Weather Advisory"
            };

            var result2 = new List<string>
            {
                valueString.ToString()
            };

            // Starts at 1 to skip Product Name, and every other header must parse with
            // DateTime.Parse. The centre-hour column gets the advisory text even outside the
            // window. Other in-window hours get an empty cell carrying the level, so the colour
            // spans the window. All remaining cells stay at level 0, which is transparent.
            for (var i = 1; i < ColumnHeaders.Count; i++)
            {
                var hourString = DateTime.Parse(ColumnHeaders[i]).TimeOfDay.Hours;
                if (hourString == DefaultSettings.CheckingCenterHour)
                {
                    result2.Add(badWeatherData.ToString());
                }
                else if (hourString >= DefaultSettings.CheckingStartTime &&
                         hourString <= DefaultSettings.CheckingEndTime)
                {
                    var cellData = new DisplayCell { RiskLevel = riskLevel };
                    result2.Add(cellData.ToString());
                }
                else
                {
                    var cellData = new DisplayCell();
                    result2.Add(cellData.ToString());
                }
            }

            return result2;
        }
    }
}
