/*
 * Builds one fixed preview element in the constructor: a 100 by 50 beige grid, centred in its
 * container, holding the centred text Previewer, which RootElement returns on every read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalveno.EcoConnect2.ECCommonServices.Product.Placeholder
{
    public class PlaceholderPreviewer : IProductPreviewer
    {
        public UIElement RootElement { get; private set; }

        public PlaceholderPreviewer()
        {
            BuildElement();
        }

        private void BuildElement()
        {
            var grid = new Grid
            {
                Width = 100.0,
                Height = 50.0,
                Background = Brushes.Beige,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            grid.Children.Add(new TextBlock()
                {
                    Text = @"Previewer",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                });


            // RootElement has a private setter and is assigned only here, so its value never
            // changes after construction.
            RootElement = grid;
        }
    }
}
