/*
 * Hosts a chart editor that shows one of three views inside EditorFrame (a visual editor, a
 * preview, or an XML text view) and adds bands and plots to the view model's chart definition.
 * Setting Model binds the DataContext, subscribes to ModelUpdated and opens the visual editor.
 * Each view switch first calls CheckForXmlSave, so unsaved XML edits can be kept, dropped, or the
 * switch cancelled. While the control is loaded, it listens for Escape key-up on its window and
 * passes it to the model. Plot buttons give this control and the model to generator objects, which
 * place the plot.
 */
using EcChartDefinition.Band;
using EcChartDefinition.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Dalveno.EcoConnect3.ECModChartBuilder.EditorView
{
    /// <summary>
    /// Interaction logic for EditorHome.xaml
    /// </summary>
    public partial class EditorHome : UserControl
    {
        /// <summary>
        /// Backing field for Model. The handlers below use it without a null check, so Model must
        /// be assigned before any button or Escape key is used.
        /// </summary>
        EditorViewModel _model;

        public EditorHome()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// The window the key-up handler is attached to. A non-null value means the handler is
        /// attached.
        /// </summary>
        Window _hostWindow;

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, for example after the control is re-parented. This guard
            // stops a second handler from being added to the same window.
            if (_hostWindow != null)
            {
                return;
            }
            _hostWindow = Window.GetWindow(this);
            if (_hostWindow != null)
            {
                // Passing true for handledEventsToo means Escape still reaches keyUp when a child
                // control, such as a text box, has already marked the key event handled.
                _hostWindow.AddHandler(Keyboard.KeyUpEvent, new KeyEventHandler(keyUp), true);
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_hostWindow != null)
            {
                // A new delegate instance still removes the original one, because delegates
                // compare equal by target and method. Clearing the field lets a later Loaded
                // attach the handler again.
                _hostWindow.RemoveHandler(Keyboard.KeyUpEvent, new KeyEventHandler(keyUp));
                _hostWindow = null;
            }
        }

        void keyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Model.HandleEscapeKey();
            }
        }

        public EditorViewModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                DataContext = Model;

                Model.ModelUpdated += HandleModelUpdated;
                // Calling the handler with null arguments makes the visual editor the first view
                // shown whenever a model is assigned.
                OnEditorMasterViewClicked(null, null);
            }
        }

        void OnEditorMasterViewClicked(object sender, RoutedEventArgs e)
        {
            if (!CheckForXmlSave())
            {
                return;
            }

            // The active view's button takes the Accent resource and the other two take
            // ButtonBackground. SetResourceReference keeps the brush following later resource
            // changes.
            mvEditorBtn.SetResourceReference(Control.BackgroundProperty, "Accent");
            mvPreviewBtn.SetResourceReference(Control.BackgroundProperty, "ButtonBackground");
            mvXmlBtn.SetResourceReference(Control.BackgroundProperty, "ButtonBackground");

            // The visual editor shows tools and properties but not the text editor tools. The
            // other views set a different pair of these flags.
            Model.ShowToolsAndProperties = true;
            Model.ShowTextEditorTools = false;

            // Clearing before adding keeps at most one child in EditorFrame. CheckForXmlSave
            // depends on this because it inspects only Children[0].
            EditorFrame.Children.Clear();
            var visualEditor = new VisualEditor();
            visualEditor.Model = Model;
            EditorFrame.Children.Add(visualEditor);
        }

        void OnPreviewMasterViewClicked(object sender, RoutedEventArgs e)
        {
            if (!CheckForXmlSave())
            {
                return;
            }

            mvEditorBtn.SetResourceReference(Control.BackgroundProperty, "ButtonBackground");
            mvPreviewBtn.SetResourceReference(Control.BackgroundProperty, "Accent");
            mvXmlBtn.SetResourceReference(Control.BackgroundProperty, "ButtonBackground");

            Model.ShowToolsAndProperties = false;
            Model.ShowTextEditorTools = false;

            EditorFrame.Children.Clear();
            var previewEditor = new PreviewFrame();
            previewEditor.Model = Model;
            EditorFrame.Children.Add(previewEditor);
        }

        void OnXmlMasterViewClicked(object sender, RoutedEventArgs e)
        {
            if (!CheckForXmlSave())
            {
                return;
            }

            mvEditorBtn.SetResourceReference(Control.BackgroundProperty, "ButtonBackground");
            mvPreviewBtn.SetResourceReference(Control.BackgroundProperty, "ButtonBackground");
            mvXmlBtn.SetResourceReference(Control.BackgroundProperty, "Accent");

            Model.ShowToolsAndProperties = false;
            Model.ShowTextEditorTools = true;

            EditorFrame.Children.Clear();
            XmlView xmlEditor = new XmlView();
            xmlEditor.Model = Model;
            EditorFrame.Children.Add(xmlEditor);
        }

        /// <summary>
        /// Returns true when the view may change. Outside the XML view, with an empty frame, or
        /// with unchanged text, it returns true without asking. Otherwise Cancel returns false, No
        /// returns true and the edits are dropped with the replaced view, and Yes returns the
        /// result of ApplyChanges, so the user stays in the XML view if the apply fails.
        /// </summary>
        public bool CheckForXmlSave()
        {
            if (!Model.ShowTextEditorTools)
            {
                return true;
            }

            if (EditorFrame.Children.Count == 0)
            {
                return true;
            }

            XmlView xmlView = EditorFrame.Children[0] as XmlView;
            if (xmlView == null || !xmlView.TextChanged)
            {
                return true;
            }

            string savePrompt = "Xml has changed.  Do you wish to keep the changes";
            System.Windows.MessageBoxResult result = ModernDialog.ShowMessage(savePrompt, "Change view", System.Windows.MessageBoxButton.YesNoCancel);

            if (result == System.Windows.MessageBoxResult.Cancel)
            {
                return false;
            }

            if (result == System.Windows.MessageBoxResult.No)
            {
                return true;
            }

            // Yes
            return xmlView.ApplyChanges();

        }

        void HandleModelUpdated(object sender, EventArgs e)
        {

        }

        void OnNewBand(object sender, RoutedEventArgs e)
        {
            // A new band gets weight 1 and is appended to PlotBands. The update is raised before
            // the band is selected, so selection happens against the redrawn editor.
            PlotBand newBand = new PlotBand();
            newBand.Weight = 1;
            Model.ChartDefinition.PlotBands.Add(newBand);

            Model.TriggerUpdatedEvent();
            Model.SelectItemByDefinitionItem(newBand);
        }

        void OnLinePlot(object sender, RoutedEventArgs e)
        {
            // Each plot generator receives this control and the model, and PlacePlot does the
            // placing.
            LinePlotGenerator generator = new LinePlotGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnBarPlot(object sender, RoutedEventArgs e)
        {
            BarPlotGenerator generator = new BarPlotGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnScatterPlot(object sender, RoutedEventArgs e)
        {
            ScatterPlotGenerator generator = new ScatterPlotGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnSwatchPlot(object sender, RoutedEventArgs e)
        {
            // Colour and opacity swatches share SwatchPlotGenerator and differ only in the
            // SwatchPlotType they pass to it.
            CreateSwatchGenerator(SwatchPlotType.Colour);
        }

        void CreateSwatchGenerator(SwatchPlotType swatchPlotType)
        {
            SwatchPlotGenerator generator = new SwatchPlotGenerator(this, Model);
            generator.SwatchPlotType = swatchPlotType;
            generator.PlacePlot();
        }

        void OnOpacityPlot(object sender, RoutedEventArgs e)
        {
            CreateSwatchGenerator(SwatchPlotType.Opacity);
        }

        void OnVectorPlot(object sender, RoutedEventArgs e)
        {
            VectorPlotGenerator generator = new VectorPlotGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnSpreadPlot(object sender, RoutedEventArgs e)
        {
            SpreadPlotGenerator generator = new SpreadPlotGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnBoxPlot(object sender, RoutedEventArgs e)
        {
            BoxPlotGenerator generator = new BoxPlotGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnMarker(object sender, RoutedEventArgs e)
        {
            MarkerGenerator generator = new MarkerGenerator(this, Model);
            generator.PlacePlot();
        }
        void OnNewBandSpacer(object sender, RoutedEventArgs e)
        {
            // A spacer band takes a fixed height of 5 instead of a weight, and it is added and
            // selected the same way as a normal band.
            PlotBand newBand = new PlotBand();
            newBand.IsSpacer = true;
            newBand.IsFixedHeight = true;
            newBand.FixedHeight = 5;

            Model.ChartDefinition.PlotBands.Add(newBand);

            Model.TriggerUpdatedEvent();
            Model.SelectItemByDefinitionItem(newBand);

        }
        void OnSelectExistingPlot(object sender, RoutedEventArgs e)
        {
            // Builds the new plot from an existing template rather than from a plot type chosen
            // here.
            CreatePlotFromExitingTemplate generator = new CreatePlotFromExitingTemplate(this, Model);
            generator.PlacePlot();
        }

        void PropertyGrid_OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Redraw the editor with the edited item, and keep it selected.
            var selected = Model.SelectedItem;
            Model.TriggerUpdatedEvent();
            Model.SelectItemByDefinitionItem(selected);
        }


    }
}
