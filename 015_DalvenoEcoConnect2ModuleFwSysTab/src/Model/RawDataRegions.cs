/*
 * The regions the grouped forecast tables are listed by: each region's table caption and the
 * region type whose heading it is shown under, in the order of the RegionType values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

/// <summary>
/// Each member's Display Name is the heading text, read through
/// GetAttribute&lt;DisplayAttribute&gt;. For example, SouthIsland gives "South Island".
/// </summary>
public enum RegionType
{
    [Display(Name = "North Island")]
    NorthIsland,

    [Display(Name = "South Island")]
    SouthIsland
}

/// <summary>
/// Pairs a region's table caption with the group it is listed under.
/// </summary>
public class RawDataRegion
{
    public string Name { get; set; }
    public RegionType RegionType { get; set; }
}

public static class RawDataRegions
{
    /// <summary>
    /// A single list created once and shared by every caller. It is a mutable List, so a change
    /// made through any caller is seen by every later reader.
    /// </summary>
    public static List<RawDataRegion> Regions { get; } =
    [
        new() { Name = "Northland", RegionType = RegionType.NorthIsland },
        new() { Name = "Auckland", RegionType = RegionType.NorthIsland },
        new() { Name = "Waikato", RegionType = RegionType.NorthIsland },
        new() { Name = "Bay of Plenty", RegionType = RegionType.NorthIsland },
        new() { Name = "Gisborne", RegionType = RegionType.NorthIsland },
        new() { Name = "Hawke's Bay", RegionType = RegionType.NorthIsland },
        new() { Name = "Taranaki", RegionType = RegionType.NorthIsland },
        new() { Name = "Manawatu-Whanganui", RegionType = RegionType.NorthIsland },
        new() { Name = "Wellington", RegionType = RegionType.NorthIsland },
        new() { Name = "Tasman", RegionType = RegionType.SouthIsland },
        new() { Name = "Nelson", RegionType = RegionType.SouthIsland },
        new() { Name = "Marlborough", RegionType = RegionType.SouthIsland },
        new() { Name = "West Coast", RegionType = RegionType.SouthIsland },
        new() { Name = "Canterbury", RegionType = RegionType.SouthIsland },
        new() { Name = "Otago", RegionType = RegionType.SouthIsland },
        new() { Name = "Southland", RegionType = RegionType.SouthIsland }
    ];
}

public static class EnumExtensions
{
    /// <summary>
    /// Looks up the enum member's field by its name and reads an attribute of type T from it. For
    /// example, RegionType.NorthIsland.GetAttribute&lt;DisplayAttribute&gt;().Name gives "North
    /// Island". It returns null when the member has no such attribute, or when the value is not a
    /// named member, such as (RegionType)5, whose ToString matches no field.
    /// </summary>
    public static T GetAttribute<T>(this Enum value) where T : Attribute
    {
        return value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
    }
}
