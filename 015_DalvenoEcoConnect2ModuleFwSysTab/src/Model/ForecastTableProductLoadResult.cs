/*
 * Result of a forecast table load, holding an error flag and message, the analysis time and the
 * forecast pages built.
 */
using System;
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public class ForecastTableProductLoadResult
{
    public bool HasError { get; set; }
    public DateTime AnalysisTime { get; set; }
    public string ErrorMessage { get; set; }
    public List<ForecastGroupedTableProductModel.ForecastPage> Results { get; set; }
}
