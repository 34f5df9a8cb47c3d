/*
 * Backs the hover and click overlay of one plot. Deleting asks the user to confirm, clears the
 * selection and then calls EditorVM.DeletePlot. Two further commands ask EditorVM to move the plot
 * to or from its plimsoll-line form. Each of those two is enabled only by the runtime type of
 * PlotDefinition.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ChartViewer.Components.Plot;
using EcChartDefinition.Plot;
using FirstFloor.ModernUI.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using Dalveno.EcoConnect3.ECModChartBuilder.Components.Plot;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class PlotInteractionViewModel : InteractionPaneViewModel
    {
        public PlotInteractionViewModel()
        {
            ShowToolButton = true;
            IsHoverEnabled = true;
            IsClickEnabled = true;
            DeleteCommand = new RelayCommand(OnDelete);
            MoveCommand = new RelayCommand(OnMove, CanMove);
            // The command parameter is ignored. SendTo needs PlotDefinition to be a LinePlot and
            // SendFrom needs a PlimsolLine, and a null PlotDefinition disables both because 'is'
            // is false for null.
            SendToPlimsollCommand = new Command(parm => SendToPlimsolLine(), parm => CanSend());
            SendFromPlimsollCommand = new Command(param => SendFromPlimsollLine(), param => CanSendBack());
        }

        /// <summary>
        /// Direct pointer to the plot definition owned by this plot view model.
        /// Shortcut used to avoid casting from the more abstract 'Definition'. 
        /// </summary>
        public Plot PlotDefinition { get; set; }

        public IPlot PlotCtrl { get; set; }

        public DependentAxisProxy OwningAxisProxy { get; set; }

        /// <summary>
        /// Reads through OwningAxisProxy on every access, so OwningAxisProxy must be set before
        /// this is used or a NullReferenceException follows.
        /// </summary>
        public DependentAxisInteractionViewModel OwningAxisModel { get { return OwningAxisProxy.LocalModel; } }

        /// <summary>
        /// A typed view of the base ProxyElement: setting it replaces ProxyElement, and reading
        /// gives null when ProxyElement holds another element type.
        /// </summary>
        public PlotProxy LocalProxy
        {
            get { return ProxyElement as PlotProxy; }
            set { ProxyElement = value; }
        }

        public override void HandleMouseEnterActions()
        {
        }

        public override void HandleMouseLeaveActions()
        {
        }

        public override void HandleMouseClickActions()
        {
        }

        public RelayCommand DeleteCommand { get; set; }
        private void OnDelete()
        {
            MessageBoxResult res = ModernDialog.ShowMessage("Are you sure?", "Delete plot", MessageBoxButton.YesNo, null);
            // Any answer other than Yes, including closing the dialog, leaves the plot and its
            // selection unchanged.
            if (res != MessageBoxResult.Yes)
            {
                return;
            }

            SetSelection(false);
            
            // PlotDefinition, not the base Definition, is what identifies the plot to the editor
            // here and in both send commands.
            EditorVM?.DeletePlot(PlotDefinition);
        }


        public RelayCommand MoveCommand { get; set; }

        private void OnMove()
        {
        }

        private bool CanMove()
        {
            return false;
        }

        public ICommand SendToPlimsollCommand { get; set; }
        private void SendToPlimsolLine()
        {
            EditorVM?.SelectToPlimsolLine(PlotDefinition);
        }

        private bool CanSend()
        {
            if (!(PlotDefinition is LinePlot))
            {
                return false;
            }

            return true;
        }

        public ICommand SendFromPlimsollCommand { get; set; }
        private bool CanSendBack()
        {
            if (!(PlotDefinition is PlimsolLine))
            {
                return false;
            }

            return true;
        }


        private void SendFromPlimsollLine()
        {
            EditorVM?.SelectFromPlimosoLine(PlotDefinition);
        }

        


    }
}
