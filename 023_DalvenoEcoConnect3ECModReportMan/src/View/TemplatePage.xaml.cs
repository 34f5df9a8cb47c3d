/*
 * Code-behind for a page whose constructor only loads its XAML-defined layout.
 */
namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    /// <summary>
    /// TemplatePage.xaml 的交互逻辑
    /// </summary>
    public partial class TemplatePage
    {
        public TemplatePage()
        {
            InitializeComponent();
        }
    }
}
