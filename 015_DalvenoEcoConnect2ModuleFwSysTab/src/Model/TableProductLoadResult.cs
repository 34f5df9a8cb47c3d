/*
 * Result of a table product load, holding an error flag, its message and the table models.
 */
using System.Collections.Generic;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public class TableProductLoadResult
{
    public bool HasError { get; set; }
    public string ErrorMessage { get; set; }
    public List<SummaryTableModel> Results { get; set; }
}
