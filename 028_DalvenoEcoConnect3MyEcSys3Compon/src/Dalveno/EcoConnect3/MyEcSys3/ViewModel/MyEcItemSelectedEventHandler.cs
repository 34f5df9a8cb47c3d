/*
 * Declares the handler signature for events carrying MyEcItemSelectedEventArgs.
 */
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.MyEcSys3.ViewModel
{
    public delegate void MyEcItemSelectedEventHandler(object sender, MyEcItemSelectedEventArgs e);

}
