/*
 * A content control that builds its product view once it is loaded. It asks the workspace manager,
 * found through the service locator, to build a product viewer from ContentClass and ContentState,
 * then hands the viewer's product model to the bound ManagedContentModel and shows the viewer
 * control as its content. It subscribes to the model's CloseContentModel event, so closing the
 * pane turns off auto-refresh and disposes the viewer. Any failure during setup replaces the
 * content with an error panel that shows the exception message. ContentClass, ContentState and
 * ContentModel are read only once, so they must have their values by the time Loaded fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.Workspace.Model;

namespace Dalveno.EcoConnectDesktop.Workspace.View
{
    public class ManagedContentLoader : ContentControl
    {
        public ManagedContentLoader()
        {
            // Setup waits for Loaded so that the bound ContentClass, ContentState and ContentModel
            // values are in place before they are read.
            Loaded += HandleInitialisation;
        }

        /// <summary>
        /// Passed as the first argument to BuildProductView; it defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty ContentClassProperty = DependencyProperty.Register("ContentClass", typeof(string), typeof(ManagedContentLoader), new UIPropertyMetadata(""));
        public string ContentClass
        {
            get => (string)GetValue(ContentClassProperty);
            set => SetValue(ContentClassProperty, value);
        }

        /// <summary>
        /// Passed with ContentClass to BuildProductView so the view can be rebuilt in a saved
        /// state.
        /// </summary>
        public static readonly DependencyProperty ContentStateProperty = DependencyProperty.Register("ContentState", typeof(string), typeof(ManagedContentLoader), new UIPropertyMetadata(""));
        public string ContentState
        {
            get => (string)GetValue(ContentStateProperty);
            set => SetValue(ContentStateProperty, value);
        }

        public static readonly DependencyProperty ContentIdProperty = DependencyProperty.Register("ContentId", typeof(string), typeof(ManagedContentLoader), new UIPropertyMetadata(""));
        public string ContentId
        {
            get => (string)GetValue(ContentIdProperty);
            set => SetValue(ContentIdProperty, value);
        }

        /// <summary>
        /// Receives the built product model, and its CloseContentModel event drives teardown; a
        /// null value at load time is reported as an error.
        /// </summary>
        public static readonly DependencyProperty ContentModelProperty = DependencyProperty.Register(
            "ContentModel", typeof(ManagedContentModel), typeof(ManagedContentLoader), new UIPropertyMetadata(null));

        public const string ContentClassPropertyName = "ContentClass";
        public const string ContentStatePropertyName = "ContentState";
        public const string ContentIdPropertyName = "ContentId";
        public const string ContentModelPropertyName = "ContentModel";
        public ManagedContentModel ContentModel
        {
            get => (ManagedContentModel)GetValue(ContentModelProperty);
            set => SetValue(ContentModelProperty, value);
        }
        
        /// <summary>
        /// Set only in HandleInitialisation, so it is null before load or when BuildProductView
        /// throws.
        /// </summary>
        public IProductViewer ProductViewer { get; private set; }
        /// <summary>
        /// The null-conditional access yields null whenever no viewer was built; the close handler
        /// relies on this to skip teardown.
        /// </summary>
        public IProductModel ProductModel => ProductViewer?.ProductModel;

        private void HandleInitialisation(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler detaches itself first, before anything can throw, so setup runs at
                // most once even if the control is loaded again.
                Loaded -= HandleInitialisation;
                var workspaceManager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
                if (workspaceManager == null)
                    throw new Exception("Cannot find workspace manager.");

                // If this returns null, reading ProductModel on the next line throws
                // NullReferenceException, which the catch turns into the error panel.
                ProductViewer = workspaceManager.BuildProductView(ContentClass, ContentState);

                var productModel = ProductViewer.ProductModel;

                // This check comes after the viewer is built, so a missing model still ends in the
                // error panel rather than an unhandled exception.
                if (ContentModel == null)
                {
                    ProductViewer.Dispose();
                    ProductViewer = null;
                    throw new Exception("ContentModel not set.");
                }
                ContentModel.ProductModel = productModel;
                // This subscription is the only route by which closing the pane reaches the viewer
                // held here.
                ContentModel.CloseContentModel += ContentModel_CloseContentModel;

                var productViewerControl = ProductViewer.Viewer;
                // A null viewer control leaves the existing content in place and shows no error.
                if (productViewerControl != null)
                    Content = productViewerControl;
            }
            catch (Exception ex)
            {
                // Only the message is shown; the inner exception and the stack trace are not
                // displayed.
                ShowException(ex.Message);
            }
        }
        
        // When the CloseContentModel event arrives.
        private void ContentModel_CloseContentModel(object sender, EventArgs e)
        {
            // Returns when setup never produced a product model, for example after a failed load.
            if (ProductModel == null)
                return;
            
            // Auto-refresh is switched off and the model reference is cleared before the viewer is
            // disposed.
            ProductModel.AutoRefreshEnabled = false;
            ContentModel = null;
            ProductViewer.Dispose();
        }

        // This is used when the product cannot be loaded.
        private void ShowException(string message)
        {
            // The error panel is built in code as a bordered two-row grid, with a bold heading in
            // row 0 and the message in row 1; assigning Content replaces any viewer already shown.
            Border border = new Border { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Margin = new Thickness(1) };
            Grid grid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Background = Brushes.LightCoral };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            TextBlock tb1 = new TextBlock { Text = "An error occurred: ", FontWeight = FontWeights.Bold, Margin = new Thickness(10) };
            tb1.SetValue(Grid.RowProperty, 0);
            TextBlock tb2 = new TextBlock { Text = message, Margin = new Thickness(10) };
            tb2.SetValue(Grid.RowProperty, 1);
            grid.Children.Add(tb1);
            grid.Children.Add(tb2);
            border.Child = grid;
            Content = border;
        }
    }
}
