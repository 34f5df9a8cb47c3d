/*
 * Keeps the settings of an image view product in an ImageViewSerializableProps object and converts
 * them to and from an XML state string through SerializableProperties. InitialiseFromStateString
 * restores the settings from XML. It then asks the IProductCatalogueService, found through the
 * ServiceLocator, for a live ProductSummary for the stored ProductId, and raises ModelUpdated when
 * the summary arrives. BuildDefaultNewState produces the starting XML for a new view.
 */
using System;
using System.Xml.Serialization;

using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;

using Microsoft.Practices.ServiceLocation;
using System.Collections.Generic;

namespace DALVENO.EcoConnect2.Module.Image.Model
{
    public class ImageViewProductModel:IProductModel
    {

        #region IProductModel

        public ProductSummary ProductSummary { get; private set; }

        /// <summary>
        /// Starts as an empty instance, so StateString can serialize before any state string has
        /// been loaded.
        /// </summary>
        public ImageViewSerializableProps Properties { get; private set; } = new ImageViewSerializableProps();

        private string _stateString = "";
        private void BuildStateString()
        {
            string str = SerializableProperties<ImageViewSerializableProps>.ToXml(Properties);
            _stateString = str;
        }

        /// <summary>
        /// Serializes Properties afresh on every read, so the string matches the current property
        /// values; _stateString only keeps the latest result.
        /// </summary>
        public string StateString
        {
            get
            {
                BuildStateString();
                return _stateString;
            }
        }

        public void InitialiseFromStateString(string state)
        {
            _stateString = state;
            // Properties must be replaced before RefreshSummary runs, because the summary request
            // reads Properties.ProductId.
            Properties = SerializableProperties<ImageViewSerializableProps>.FromXmlString(state);

            RefreshSummary();

        }

        /// <summary>
        /// Being async void, it cannot be awaited: InitialiseFromStateString returns before the
        /// summary is fetched, and ModelUpdated is the only sign that ProductSummary has been set.
        /// With no catalogue service, nothing changes and no event is raised.
        /// </summary>
        public async void RefreshSummary()
        {
            IProductCatalogueService catalogue =
                    ServiceLocator.Current.GetInstance<IProductCatalogueService>();

            if (catalogue == null)
                return;

            ProductSummary = await catalogue.GetLiveProductSummary(Properties.ProductId);
            ModelUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void ResetProductSummary()
        {
            ProductSummary = null;
        }

        public TimeSpan RefreshInterval { get; }
        public bool AutoRefreshEnabled { get; set; }
        public List<IProductViewer> Views { get; }
        #endregion

        #region Events

        public event EventHandler ModelUpdated;

        #endregion

        #region Helper functions

        /// <summary>
        /// Copies the product id, the action's hint and the temporal info into a fresh props object
        /// and returns its XML, the same form that InitialiseFromStateString reads back.
        /// </summary>
        public static string BuildDefaultNewState(ProductActionItem productActionItem)
        {
            return SerializableProperties<ImageViewSerializableProps>.ToXml(new ImageViewSerializableProps()
            {
                ProductId = productActionItem.ProductId,
                Hint = productActionItem.Action.Hint,
                TemporalInfo = productActionItem.TemporalInfo
            });
        }
        #endregion
    }

    [Serializable]
    [XmlRoot("ImageViewSerializableProps")]
    public class ImageViewSerializableProps : SerializableProperties<ImageViewSerializableProps>
    {
        [XmlElement] 
        public long ProductId { get; set; }

        [XmlElement] 
        public string Hint { get; set;  }

        [XmlElement] 
        public TemporalAction TemporalInfo { get; set;  }
    }

}
