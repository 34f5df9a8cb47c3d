/*
 * Data contracts for forecast tables: a GroupedForecastProductTable holds one analysis time and a
 * list of GroupedTable entries, each GroupedTable holds the DataTableSet grids for one validity
 * time, and each grid is sent as flat lists of column headers, row headers and cells. Cells are
 * not nested under rows; each cell carries its own RowIndex and ColumnIndex, and each header
 * carries its own Index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    [DataContract]
    public class GroupedForecastProductTable
    {
        [DataMember(Name = "productId")]
        public long ProductId { get; set; }

        [DataMember(Name = "analysisTime")]
        public DateTime AnalysisTime { get; set; }

        [DataMember(Name = "tables")]
        public List<GroupedTable> GroupedTables { get; set; } = new List<GroupedTable>();
    }

    [DataContract]
    public class ColumnHeader
    {
        [DataMember(Name = "header")]
        public string Header { get; set; }
    
        [DataMember(Name = "index")]
        public int Index { get; set; }

    }
    [DataContract]
    public class RowHeader
    {
        [DataMember(Name = "header")]
        public string Header { get; set; }

        [DataMember(Name = "index")]
        public int Index { get; set; }

    }

    public enum DataCellType
    {
        TextCell,
        NumCell,
        NullCell,
        /// <summary>
        /// The aliases reuse the three base values, which are 0, 1 and 2 in declaration order:
        /// String equals TextCell, Number and Int equal NumCell, and Empty and Blank equal
        /// NullCell, so a default DataCellType is TextCell.
        /// </summary>
        String = TextCell,
        Number = NumCell,
        Int = NumCell,
        Empty = NullCell,
        Blank = NullCell,
    }

    [DataContract]
    public class DataCell
    {
        [DataMember(Name = "rowIndex")]
        public int RowIndex { get; set; }

        [DataMember(Name = "columnIndex")]
        public int ColumnIndex { get; set; }

        [DataMember(Name = "cellType")]
        public DataCellType CellType { get; set; }

        /// <summary>
        /// Stored as text for every cell type, so a NumCell still carries its number as a string.
        /// </summary>
        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
   

    [DataContract(Name = "tables")]
    public class DataTableSet
    {
        [DataMember(Name = "tableId")]
        public long? TableId { get; set; }

        [DataMember(Name = "groupHeader")]
        public string GroupHeader { get; set; }

        [DataMember(Name = "columnHeaders")]
        public List<ColumnHeader> ColumnHeaders { get; set; } = new List<ColumnHeader>();
        
        [DataMember(Name = "rowHeaders")]
        public List<RowHeader> RowHeaders { get; set; } = new List<RowHeader>();

        [DataMember(Name = "cells")]
        public List<DataCell> Cells { get; set; } = new List<DataCell>();
       
    }

   

    [DataContract]
    public class GroupedTable
    {
        [DataMember(Name = "productId")]
        public long ProductId { get; set; }

        [DataMember(Name = "validityTime")]
        public DateTime ValidityTime { get; set; }

        [DataMember(Name = "tables")]
        public List<DataTableSet> Tables { get; set; } = new List<DataTableSet>();
    }
}
