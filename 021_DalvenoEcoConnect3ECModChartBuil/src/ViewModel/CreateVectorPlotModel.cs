/*
 * Extends the general plot creation model with a direction product and a colouration product for
 * vector plots. Each command raises its own event, leaving the host to show a picker and set the
 * matching property. The plot is valid only when both the main SelectedProductSummary and the
 * direction summary are set. The colouration summary is optional and does not change validity.
 */
using System;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    using Dalveno.EcoConnect.EcoConnectFoundation.Command;
    using System.Windows.Input;

    public class CreateVectorPlotModel : CreatePlotModel
    {
        private ProductSummary _selectedDirectionProductSummary;
        private ProductSummary _selectedColourationProductSummary;

        public CreateVectorPlotModel()
        {
            SelectDirectionProductCommand = new Command(pram => { this.OnSelectDirectionProduct(); });
            SelectColourationProductCommand = new Command(pram => { this.OnSelectColourationProduct(); });
        }


        public ProductSummary SelectedDirectionProductSummary
        {
            get => _selectedDirectionProductSummary;
            set
            {
                _selectedDirectionProductSummary = value;
                OnPropertyChanged("SelectedDirectionProductSummary");
                // Only the direction choice re-evaluates validity. The colouration setter below
                // does not.
                UpdateDataProductSelected();
            }
        }

        public ProductSummary SelectedColourationProductSummary
        {
            get => _selectedColourationProductSummary;
            set
            {
                _selectedColourationProductSummary = value;
                OnPropertyChanged("SelectedColourationProductSummary");
            }
        }

        public override void UpdateDataProductSelected()
        {
            // Uses the inherited main product together with direction. For example, a main product
            // with no direction gives false.
            DataProductSelected = ValidForPlacement = SelectedProductSummary != null && SelectedDirectionProductSummary != null;
        }

        public ICommand SelectDirectionProductCommand { get; set; }


        public ICommand SelectColourationProductCommand { get; set; }

        private void OnSelectDirectionProduct()
        {
            NotifyOnSelectDirectionDataSource();
        }

        private void OnSelectColourationProduct()
        {
            NotifyOnSelectColourationDataSource();
        }

        public event EventHandler OnSelectDirectionDataSource;

        public event EventHandler OnSelectColourationDataSource;

        private void NotifyOnSelectDirectionDataSource()
        {
            // The null-conditional invoke makes the command a no-op when nothing is listening.
            OnSelectDirectionDataSource?.Invoke(this, new EventArgs());
        }

        private void NotifyOnSelectColourationDataSource()
        {
            OnSelectColourationDataSource?.Invoke(this, new EventArgs());
        }
    }
}
