using System;
using System.Windows;
using System.Windows.Controls;
using ChartViewer.Components.DependentAxis;
using EcChartDefinition.Axis;
using FirstFloor.ModernUI.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class DependentAxisInteractionViewModel : InteractionPaneViewModel
    {
        public ChartBandInteractionViewModel OwningBandIVM { get; set; }

        public DependentAxisInteractionViewModel()
        {
            ShowToolButton = true;
            IsHoverEnabled = true;
            IsClickEnabled = true;
            DeleteCommand = new RelayCommand(OnDelete, CanMove);
            MoveCommand = new RelayCommand(OnMove, CanMove);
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

        public BaseDependentAxisCtrl AxisImplementation { get; set; }

        /// <summary>
        /// Direct pointer to the axis definition owned by this dependent axis.
        /// Shortcut used to avoid casting from the more abstract 'Definition'. 
        /// </summary>
       public DependentAxis AxisDefinition { get; set; }

        /// <summary>
        /// I.e. Does this proxy define an actual axis (not null) or does it exist
        /// only as a placeholder for later specification?
        /// </summary>
       public Type AxisCtrlType => AxisImplementation?.GetType();

       public RelayCommand DeleteCommand { get; set; }
       private void OnDelete()
       {
           MessageBoxResult res = ModernDialog.ShowMessage("Are you sure?", "Delete axis and contained plots", MessageBoxButton.YesNo, null);
           if (res != MessageBoxResult.Yes)
           {
               return;
           }

           SetSelection(false);

           EditorVM?.DeleteAxis(AxisDefinition);
       }

       public RelayCommand MoveCommand { get; set; }

       public bool IsOccupied => (AxisDefinition != null);
       private void OnMove()
       {
           EditorVM.BeginMoveAxis(this);
       }

       private bool CanMove()
       {
           if ( AxisDefinition != null )
           {
               return true;
           }

           return false;
       }
    }
}
