/*
 * Dialog code-behind that binds the OK button's IsEnabled to the view model's EnableOkButton.
 * Model and OkBtn may be assigned in either order, and each setter retries the binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.View{
   /// <summary>
   /// Interaction logic for NewChartDlg.xaml
   /// </summary>
   public partial class NewChartDlg : UserControl{
      private NewChartDlgViewModel _model;
      private Button _okBtn;
      public NewChartDlg(){
         InitializeComponent();
      }

      public NewChartDlgViewModel Model{
         get => _model;
         set{
            _model = value;
            DataContext = _model;
            TryBindOkButton();
         }
      }

      // This is the binding of the :Ok" button to the NewChartViewModel's EnableOkButton property.
      private void TryBindOkButton(){ 
         // Whichever of the two is set first returns here, and the later setter completes the
         // binding.
         if (_model == null || OkBtn == null) return;

         var bind = new Binding("EnableOkButton");
         OkBtn.SetBinding(IsEnabledProperty, bind);
         // The button's own DataContext makes the path resolve against the model rather than any
         // inherited context.
         OkBtn.DataContext = _model;
      }

      public Button OkBtn{
         get => _okBtn;
         set{ 
            _okBtn = value;
              TryBindOkButton();
         }
      }
   }
}
