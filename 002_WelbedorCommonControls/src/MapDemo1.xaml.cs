/*
 * Reacts to a city picked in a combo box: each city case stores that city's latitude and longitude
 * in the shared fields lat and lon, and the handler then calls MoveDot. The first entry instead
 * resets the red marker to the canvas origin.
 */
namespace Welbedor.CommonControls
{
    using System.Windows.Controls;
    using System.Windows;

    public partial class MapDemo1 : UserControl
    {
        private double lat;
        private double lon;

        /// <summary>
        /// Sets both shared coordinates; Nelson and Tauranga assign the fields directly to the same
        /// effect.
        /// </summary>
        private void LL(double latIn, double lonIn)
        {
            lat = latIn;
            lon = lonIn;
        }

        public MapDemo1()
        {
            InitializeComponent();
        }

        private void OnSelChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = SelectionCB.SelectedItem as ComboBoxItem;
            string caption = item.Content as string;

            // Captions must match exactly; for "Choose..." lat and lon keep their previous values.
            switch( caption )
            {
            case "Choose...":
                Marker.SetValue( Canvas.TopProperty, 0.0 );
                Marker.SetValue( Canvas.LeftProperty, 0.0 );
                break;
            case "Wellington":
                LL(-41.333,174.817);
                break;
            case "Taupo":
                LL(-38.744, 176.081);
                break;
            case "Christchurch":
                LL(-43.493, 172.537);
                break;
            case "Dunedin":
                LL(-45.929, 170.197);
                break;
            case "Nelson":
                lat = -41.302;
                lon = 173.219;
                break;
            case "Tauranga":
                lat = -37.673;
                lon = 176.196;
                break;
            }

            MoveDot();
        }

        private void MoveDot()
        {
        }
    }
}
