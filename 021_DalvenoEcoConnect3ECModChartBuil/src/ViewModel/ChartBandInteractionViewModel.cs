/*
 * Backs the hover and click overlay of one chart band in the editor. The constructor turns on the
 * tool button, hover and click through the base class. It wires delete and move up/down commands
 * to EditorVM calls, each passing Definition cast to PlotBand. Move commands are enabled only when
 * EditorVM says the band can move that way. The class can also report whether a given axis overlay
 * sits in one of its BandLayoutGrid's four axis slots.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EcChartDefinition.Band;
using GalaSoft.MvvmLight.Command;
using Dalveno.EcoConnect3.ECModChartBuilder.Components;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class ChartBandInteractionViewModel : InteractionPaneViewModel
    {
        public ChartBandInteractionViewModel()
        {
            ShowToolButton = true;
            IsHoverEnabled = true;
            IsClickEnabled = true;
            DeleteCommand = new RelayCommand(OnDelete);
            // RelayCommand asks CanMoveUp/CanMoveDown for enablement, and both return false until
            // EditorVM and Definition have been assigned.
            MoveUpCommand = new RelayCommand(OnMoveUp, CanMoveUp);
            MoveDownCommand = new RelayCommand(OnMoveDown, CanMoveDown);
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

        /// <summary>
        /// Returns the runtime type of the band's first axis; a band whose Axes list is empty gives
        /// null instead of indexing into it.
        /// </summary>
        public Type GetDefaultAxisType()
        {
            var def = Definition as PlotBand;
            if (def.Axes.Count == 0)
            {
                return null;
            }

            return def.Axes[0].GetType();
        }

        /// <summary>
        /// Returns true if the specified axis model proxy is being used by this band model.
        /// </summary>
        /// <param name="axisIVM"></param>
        /// <returns></returns>
        public bool ContainsAxisProxy(DependentAxisInteractionViewModel axisIVM)
        {
            try
            {
                // The match is by reference against the left/right inner/outer slots. An element
                // of the wrong type on either side, or any exception while reading them, gives
                // false.
                var thisBand = ProxyElement as BandLayoutGrid;
                var thisAxis = axisIVM.ProxyElement as DependentAxisProxy;

                if (thisBand == null || thisAxis == null)
                {
                    return false;
                }

                if ((thisBand.LInnerAxisProxy == thisAxis) || (thisBand.LOuterAxisProxy == thisAxis) ||
                    (thisBand.RInnerAxisProxy == thisAxis) || (thisBand.ROuterAxisProxy == thisAxis))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public RelayCommand DeleteCommand { get; set; }
        private void OnDelete()
        {
            // Going through the base selection logic first resets opacity to 0 and raises the
            // deselect or target event before EditorVM removes the band.
            SetSelection(false);
            
            EditorVM?.DeleteBand(Definition as PlotBand);
        }

        public RelayCommand MoveUpCommand { get; set; }
        private void OnMoveUp()
        {
            EditorVM?.MoveBandUp(Definition as PlotBand);
        }

        private bool CanMoveUp()
        {
            if (EditorVM == null || Definition == null)
            {
                return false;
            }

            return EditorVM.CanBandMoveUp(Definition as PlotBand);
        }

        public RelayCommand MoveDownCommand { get; set; }
        private void OnMoveDown()
        {
            EditorVM?.MoveBandDown(Definition as PlotBand);
        }

        private bool CanMoveDown()
        {
            if (EditorVM == null || Definition == null)
            {
                return false;
            }

            return EditorVM.CanBandMoveDown(Definition as PlotBand);
        }
    }
}
