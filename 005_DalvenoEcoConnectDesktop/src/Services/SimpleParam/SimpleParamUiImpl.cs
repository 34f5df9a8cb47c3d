/*
 * Shows modal dialogs for entering text, picking one string from a list and answering yes, no or
 * cancel, and hands the answer to a caller-supplied callback. Each method blocks in ShowDialog and
 * then invokes the callback on the same thread, passing the initial value back when the dialog is
 * not confirmed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Services.SimpleParam
{
    public class SimpleParamUiImpl : ISimpleParameterUi
    {
        /// <summary>
        /// OK passes the edited text; Cancel or closing the dialog passes initialValue unchanged. A
        /// null callback is skipped.
        /// </summary>
        public void RequestString(string header, string prompt, string initialValue, GetInputStringResultCallback callback)
        {
            SimpleTextPrompt simpleTextPrompt = new SimpleTextPrompt();
            simpleTextPrompt.Prompt.Text = prompt;
            simpleTextPrompt.EntryField.Text = initialValue;
            var dialog = new ModernDialog();
            dialog.Title = header;
            dialog.Content = simpleTextPrompt;
            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            var res = dialog.ShowDialog();

            if (res.HasValue && res.Value)
            {
                callback?.Invoke(MessageBoxResult.OK, simpleTextPrompt.EntryField.Text);
            }
            else
            {
                callback?.Invoke(MessageBoxResult.Cancel, initialValue);
            }
        }

        public void SelectStringFromList(string header, string prompt, IEnumerable<string> itemsList, string initialSelection, SelectStringResultCallback callback)
        {
            SimpleListPrompt slp = new SimpleListPrompt();
            slp.Prompt.Text = prompt;

            // Looks for the entry equal to initialSelection; when none matches, including when
            // initialSelection is null, the first entry is preselected.
            string selectedItem = null;
            foreach (string str in itemsList)
            {
                slp.EntryField.Items.Add(str);
                if (str.Equals(initialSelection))
                {
                    selectedItem = str;
                }
            }

            if (selectedItem != null)
            {
                slp.EntryField.SelectedItem = selectedItem;
            }
            else
            {
                slp.EntryField.SelectedIndex = 0;
            }

            var dialog = new ModernDialog();
            dialog.Title = header;
            dialog.Content = slp;
            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            var res = dialog.ShowDialog();

            if (res.HasValue && res.Value)
            {
                // SelectedItem is read as a string, so the callback receives null when nothing is
                // selected.
                callback?.Invoke(MessageBoxResult.OK, slp.EntryField.SelectedItem as string);
            }
            else
            {
                callback?.Invoke(MessageBoxResult.Cancel, initialSelection);
            }
        }

        public void QueryYesNoCancel(string header, string prompt, MessageBoxResultResultCallback callback)
        {
            // The dialog's result is passed straight to the callback.
            var result = ModernDialog.ShowMessage(prompt, header, MessageBoxButton.YesNoCancel);
            callback?.Invoke(result);
        }
    }
}
