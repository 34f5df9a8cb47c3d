/*
 * Builds the concrete model for a product summary: the observation and forecast stream classes get
 * their own model types, and any other class throws. The summary's fields are copied across, and a
 * missing DataStart or DataEnd becomes DateTime.MinValue. A new data provider is then attached and
 * handed the product, so each can reach the other.
 */
namespace DALVENO.EcoConnect2.Module.Image.Model2
{
  using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
  using Dalveno.EcoConnect2.ECCommonProduct.Model;
  using System;

  public class ImageProductModelFactory
  {
    public static ImageProductModel BuildImageProduct(ProductSummary productSummary)
    {
        ImageProductModel product;

        // A null ProductClass throws here, because Equals is called on it.
        if (productSummary.ProductClass.Equals("ArealObservationImageStream"))
        {
            product = new ObservationImageProductModel();
        }
        else if (productSummary.ProductClass.Equals("ArealForecastImageStream"))
        {
            product = new ForecastImageProductModel();
        }
        else
        {
            throw new Exception("Unsupported product class.");
        }

      product.ProductId = productSummary.ProductId;
      product.ProductClass = productSummary.ProductClass;
      product.ExternalProductId = productSummary.ExternalProductId;
      product.Name = productSummary.Name;
      product.Description = productSummary.Description;
      product.DataStart = productSummary.DataStart.GetValueOrDefault();
      product.DataEnd = productSummary.DataEnd.GetValueOrDefault();
      product.InitialExtentSeconds = productSummary.InitialExtentSeconds;
      product.RefreshIntervalSeconds = productSummary.RefreshIntervalSeconds;
      product.ScrollIncrementSeconds = productSummary.ScrollIncrementSeconds;
      product.IngestFrequencySeconds = productSummary.IngestFrequencySeconds;
      
      product.DataProvider = new ImageProductDataProvider();
      
      // This call must follow the DataProvider assignment; it hands the new provider this product.
      product.DataProvider.SetModel(product);

      return product;
    }
  }
}
