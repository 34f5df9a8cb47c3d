/*
 * Hosts a grid whose background is the named gradient brush AniTran.
 */
namespace Welbedor.CommonControls
{
    using System.Windows.Controls;
    using System.Windows;

    public partial class LoadingDotsUC : UserControl
    {
        public LoadingDotsUC()
        {
            InitializeComponent();
        }
    }
}
