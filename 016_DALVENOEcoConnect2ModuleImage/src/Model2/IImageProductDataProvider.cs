using System;
using DALVENO.EcoConnect2.Module.Image.Model2;

namespace DALVENO.EcoConnect2.Module.Image.Model2;

public interface IImageProductDataProvider
{
    /// <summary>
    /// Set the current image product model
    /// </summary>
    void SetModel(ImageProductModel model);

    /// <summary>
    /// Retrieve the product outlines for the given date range
    /// </summary>
    void RetrieveProductOutlineAsync(DateTime dataStart, DateTime dataEnd);

    /// <summary>
    /// Retrieve the next image
    /// </summary>
    void RetrieveNextImageAsync(long imageId);
}
