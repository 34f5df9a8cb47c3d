/*
 * Loads the empty Grid from its markup in the constructor and adds no behaviour of its own.
 */
using System.Windows.Controls;
using System.Windows;

namespace Dalveno.EcoConnect2.Module.MapViewer.view
{
    /// <summary>
    /// Interaction logic for SearchResult.xaml
    /// </summary>
    public partial class SearchResult : UserControl
    {
        public SearchResult()
        {
            InitializeComponent();
        }

    }
}
