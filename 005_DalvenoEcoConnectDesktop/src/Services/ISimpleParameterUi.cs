/*
 * Asks the user for one value (a text, a choice from a list, or yes/no/cancel) and hands the
 * answer, with the button pressed, to a callback.
 */
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnectDesktop.Services
{
    public delegate void GetInputStringResultCallback(MessageBoxResult buttonPressed, string resultString);

    public delegate void SelectStringResultCallback(MessageBoxResult buttonPressed, string resultString);

    public delegate void MessageBoxResultResultCallback(MessageBoxResult result);

    public interface ISimpleParameterUi
    {
        void RequestString(string header, string prompt, string initialValue, GetInputStringResultCallback callback);

        void SelectStringFromList(string header, string prompt, IEnumerable<string> itemsList, string initialSelection, SelectStringResultCallback callback);

        void QueryYesNoCancel(string header, string prompt, MessageBoxResultResultCallback callback);
    }
}
