/*
 * Handles mouse selection on the report template design surface. Clicking an item sets the view
 * model's SelectedModel to that item's data and marks the item's inner "BaseContentControl" as
 * selected through Selector, clearing any earlier mark. Clicking the bare canvas clears both. The
 * private field remembers which control carries the mark, so only one control is marked at a time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    public partial class ReportTemplateContent
    {
        public static readonly DependencyProperty MarginOffsetProperty =
            DependencyProperty.Register("MarginOffset",
                typeof(Thickness), typeof(ReportTemplateContent),
                new FrameworkPropertyMetadata());

        public ReportTemplateContent()
        {
            InitializeComponent();
        }

        public Thickness MarginOffset
        {
            get { return (Thickness) GetValue(MarginOffsetProperty); }
            set { SetValue(MarginOffsetProperty, value); }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            var border = sender as FrameworkElement;
            if (border is null) return;
            // The view model is set only if the DataContext is a ReportTemplateViewModel;
            // otherwise the click changes nothing.
            if (DataContext is not ReportTemplateViewModel viewModel) return;

            viewModel.SelectedModel = border.DataContext as BaseModel;

            var baseContentControl = VisualElementHelper.FindChild<ContentControl>(border, "BaseContentControl");
            if (baseContentControl is null) return;

            // Unmark the earlier selection first, so at most one component shows as selected.
            if (!(_selectedComponent is null)) Selector.SetIsSelected(_selectedComponent, false);

            _selectedComponent = baseContentControl;
            Selector.SetIsSelected(_selectedComponent, true);
        }

        private FrameworkElement _selectedComponent;

        private void CanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            // Only clicks landing directly on the canvas, not bubbled up from a child item, clear
            // the selection.
            if (!(sender is CanvasAutoSize canvas) || !(e.OriginalSource is CanvasAutoSize)) return;

            var viewModel = DataContext as ReportTemplateViewModel;
            if (viewModel != null) viewModel.SelectedModel = null;

            if (_selectedComponent is null) return;
            Selector.SetIsSelected(_selectedComponent, false);
            _selectedComponent = null;
        }
    }
}
