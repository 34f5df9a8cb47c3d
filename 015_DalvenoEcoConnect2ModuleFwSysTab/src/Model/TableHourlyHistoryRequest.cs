/*
 * Request for the hourly history of one table row, with credentials, product, row and validity
 * time.
 */
using System;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public class TableHourlyHistoryRequest
{
    public string Username { get; set; }
    public string Password { get; set; }
    public long ProductId { get; set; }
    public long RowId { get; set; }
    public DateTime ValidityTime { get; set; }
}
