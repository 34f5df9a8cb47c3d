/*
 * Error view code-behind that raises CloseView when OnClose runs, so the hosting code can dismiss
 * the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.View{
   /// <summary>
   /// Interaction logic for FatalErrorView.xaml
   /// </summary>
   public partial class FatalErrorView : UserControl{
      public FatalErrorView(){
         InitializeComponent();
      }

      public event EventHandler CloseView;

      private void NotifyCloseView(){
         // Skips raising when nothing has subscribed.
         if (CloseView != null){
            CloseView(this, new EventArgs());
         }
      }

      private void OnClose(object sender,RoutedEventArgs e){
         NotifyCloseView();
      }

   }
}
