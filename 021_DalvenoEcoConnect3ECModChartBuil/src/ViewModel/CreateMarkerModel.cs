/*
 * Models a marker line that sits either at a constant value or on a chosen data product, with a
 * shading choice taken from a fixed list of three labelled PlimsolLineShadingType options. The
 * constructor copies the three static lookups into the bindable ShadingTypes collection and
 * preselects the first, so ShadingType starts at None. UseConstant starts true, and
 * UpdateDataProductSelected treats either constant mode or a selected product as enough for
 * placement.
 */
using System.Collections.ObjectModel;
using EcChartDefinition.Resources;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class CreateMarkerModel : CreatePlotModel
    {
        #region Private Static Fields

        /// <summary>
        /// Shared by all instances. The constructor preselects index 0, so reordering this array
        /// changes the default shading.
        /// </summary>
        private static readonly ShadingTypeLookup[] ShadingTypeLabels =
        {
            new ShadingTypeLookup{Label="None", ShadingType = PlimsolLineShadingType.None},
            new ShadingTypeLookup{Label="Above marker line", ShadingType = PlimsolLineShadingType.ShadeAboveLine},
            new ShadingTypeLookup{Label="Below marker line", ShadingType = PlimsolLineShadingType.ShadeBelowLine},
        };
        #endregion


        #region Private Fields

        private double _constantValue;
        private bool _useConstant = true;
        private ShadingTypeLookup _shadingType;
        private ObservableCollection<ShadingTypeLookup> _shadingTypes = new ObservableCollection<ShadingTypeLookup>();
        #endregion



        #region Constructors

        public CreateMarkerModel()
        {
            ShadingTypes.Add(ShadingTypeLabels[0]);
            ShadingTypes.Add(ShadingTypeLabels[1]);
            ShadingTypes.Add(ShadingTypeLabels[2]);
            ShadingType = ShadingTypeLabels[0];
        }
        #endregion


        #region Public Properties

        public bool UseConstant
        {
            get
            {
                return _useConstant;
            }
            // Also notifies ShowDataProductSelector because that value is computed from this
            // field. This setter does not recompute ValidForPlacement; that waits for the next
            // UpdateDataProductSelected call, such as the one made when SelectedProductSummary is
            // set.
            set
            {
                _useConstant = value;
                OnPropertyChanged("UseConstant");
                OnPropertyChanged("ShowDataProductSelector");
            }
        }

        public double ConstantValue
        {
            get
            {
                return _constantValue;
            }
            set
            {
                _constantValue = value;
                OnPropertyChanged("ConstantValue");
            }
        }

        /// <summary>
        /// Has no field of its own; it is always the inverse of UseConstant.
        /// </summary>
        public bool ShowDataProductSelector
        {
            get
            {
                return !_useConstant;
            }
        }

        public ShadingTypeLookup ShadingType
        {
            get
            {
                return _shadingType;
            }
            set
            {
                _shadingType = value;
                OnPropertyChanged("ShadingType");
            }
        }

        public ObservableCollection<ShadingTypeLookup> ShadingTypes
        {
            get { return _shadingTypes; }
            set
            {
                _shadingTypes = value;
                OnPropertyChanged("ShadingTypes");
            }
        }
        #endregion


        #region Public Overrides

        /// <summary>
        /// Valid when a product is selected or constant mode is on. Example: UseConstant false and
        /// no product gives false for both flags.
        /// </summary>
        public override void UpdateDataProductSelected()
        {
            DataProductSelected = ValidForPlacement = (SelectedProductSummary != null || UseConstant);
        }
        #endregion
    }
}
