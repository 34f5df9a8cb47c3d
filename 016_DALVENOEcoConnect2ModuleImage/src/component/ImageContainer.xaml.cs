/*
 * Builds the image container view and sets its DataContext to a new ImageViewModel wrapping the
 * given ImageProductModel.
 */
using DALVENO.EcoConnect2.Module.Image.Model2;
using DALVENO.EcoConnect2.Module.Image.ViewModels;

namespace DALVENO.EcoConnect2.Module.Image.component;

/// <summary>
/// ImageContainer.xaml 的互動邏輯
/// </summary>
public partial class ImageContainer
{
    public ImageContainer(ImageProductModel model)
    {
        InitializeComponent();
        DataContext = new ImageViewModel(model);
    }
}
