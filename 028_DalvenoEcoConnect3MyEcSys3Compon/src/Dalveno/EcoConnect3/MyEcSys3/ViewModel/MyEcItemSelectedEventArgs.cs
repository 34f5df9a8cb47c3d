/*
 * An EventArgs type that adds no data of its own.
 */
using System;

namespace Dalveno.EcoConnect3.MyEcSys3.ViewModel
{
    public class MyEcItemSelectedEventArgs : EventArgs
    {
    }
}
