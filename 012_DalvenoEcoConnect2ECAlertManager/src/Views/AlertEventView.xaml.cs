/*
 * Shows one alert event's details through a view model and handles leaving it. Setting ViewModel
 * also sets DataContext, so bindings follow the current model. Enter key-up and the Back button
 * click both go through DoReturn, which acts only while CallingView is set, resolves the workspace
 * manager and then clears CallingView.
 */
using CommonElements;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECAlertManager.ViewModel;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalveno.EcoConnect2.ECAlertManager.Views
{
    /// <summary>
    /// Interaction logic for AlertEventView.xaml
    /// </summary>
    public partial class AlertEventView : UserControl
    {
        private AlertEventViewModel _viewModel;

        /// <summary>
        /// DoReturn does nothing while this is null, and it sets this to null after a successful
        /// lookup, so a second return does nothing.
        /// </summary>
        public UIElement CallingView { get; set; }

        /// <summary>
        /// Gets/Sets the view model and uses it as the data context.
        /// </summary>
        public AlertEventViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }
            set
            {
                this._viewModel = value;
                // Bindings follow this assignment, so assigning null also empties the bound
                // details.
                this.DataContext = this._viewModel;
            }
        }

        /// <summary>
        /// Initializes a new instance of the AlertEventView class.
        /// </summary>
        public AlertEventView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns when the Enter key is released.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // The handler is attached to the whole control, so key-ups bubbling from child
            // elements arrive here too; other keys stay unhandled.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                DoReturn();
            }
        }

        /// <summary>
        /// Leave the view and clear the calling view.
        /// </summary>
        private void DoReturn()
        {
            if (this.CallingView != null)
            {
                IWorkspaceManager workspaceManager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();

                if (workspaceManager == null)
                {
                    // Throwing here leaves CallingView set.
                    throw new Exception("Cannot find workspace manager.");
                }
                else
                {
                    this.CallingView = null;
                }
            }
        }

        private void OnClickBack(object sender, System.Windows.RoutedEventArgs e)
        {
            // Back shares the Enter path.
            DoReturn();
        }
    }
}
