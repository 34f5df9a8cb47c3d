/*
 * Builds one horizontal row per identify result inside ActionPanel, holding a black, 100-wide text
 * with the result's value and a light gray, 30-wide "Launch" text. Init must run after
 * construction, because ActionPanel exists only once InitializeComponent has loaded the markup.
 */
using ESRI.ArcGIS.Client.Tasks;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Dalveno.EcoConnect2.Module.MapViewer.view
{
    /// <summary>
    /// Interaction logic for Activator.xaml
    /// </summary>
    public partial class Activator : UserControl
    {
        public Activator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows are appended to any rows already present, so calling Init twice with the same list
        /// shows each result twice; an empty list adds nothing.
        /// </summary>
        public void Init(List<IdentifyResult> results)
        {
            foreach (IdentifyResult result in results)
            {
                StackPanel singleresult = new StackPanel();
                singleresult.Orientation = Orientation.Horizontal;

                TextBlock label = new TextBlock();
                // A result whose Value is null throws here, because ToString is called on it.
                label.Text = result.Value.ToString();
                label.Foreground = Brushes.Black;
                label.Width = 100;

                TextBlock url = new TextBlock();
                url.Text = "Launch";
                url.Foreground = Brushes.LightGray;
                url.Width = 30;

                singleresult.Children.Add(label);
                singleresult.Children.Add(url);

                ActionPanel.Children.Add(singleresult);
            }
        }
    }
}
