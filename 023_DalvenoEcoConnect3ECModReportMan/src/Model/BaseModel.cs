/*
 * Keeps an element's position and size inside layout bounds and tracks validation errors for each
 * property through INotifyDataErrorInfo. The X, Y, Width and Height setters clamp their values
 * against the MinX/MinY/MaxX/MaxY bounds. Changing a bound pulls the current position or size back
 * inside it by going through those same setters, so every adjustment also raises PropertyChanged.
 * Errors live in a dictionary keyed by property name; AddError and RemoveError keep it free of
 * duplicates and empty lists and raise ErrorsChanged only when the contents actually change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect3.ECModReportManager.Model
{
    /// <summary>
    /// Base model class for INotifyDataErrorInfo
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "BaseModel")]
    public class BaseModel : NotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Error list
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        private string _id;

        // Binding properties

        private float _x;

        private float _y;

        private float _width;

        private float _height;

        /// <summary>
        /// The bounds are left out of both binary and XML serialization, so after loading they stay
        /// at zero until they are set again.
        /// </summary>
        [NonSerialized]
        private float _minX;

        [NonSerialized]
        private float _minY;

        [NonSerialized]
        private float _maxX;

        [NonSerialized]
        private float _maxY;
        [Browsable(false)]
        [XmlElement(ElementName = "Id", Order = 1)]
        public string Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Only the lower bound is applied here; the right edge is held through Width, which
        /// ValidateWidth trims against MaxX.
        /// </summary>
        [Category("Layout")]
        [XmlElement(ElementName = "X", Order = 2)]
        public float X
        {
            get => _x;
            set
            {
                // Because the equality check runs before clamping, assigning the current value
                // returns without raising any notification.
                if (_x.Equals(value))
                    return;

                if (value < MinX)
                    value = MinX;

                _x = value;
                OnPropertyChanged("X");
            }
        }

        [Category("Layout")]
        [XmlElement(ElementName = "Y", Order = 3)]
        public float Y
        {
            get => _y;
            set
            {
                if (_y.Equals(value))
                    return;

                if (value < MinY)
                    value = MinY;

                _y = value;
                OnPropertyChanged("Y");
            }
        }

        /// <summary>
        /// The width is trimmed by ValidateWidth and then raised to at least MinWidth. For example,
        /// with MinX 0, MaxX 100, X 30 and MinWidth 10, setting 90 gives 70.
        /// </summary>
        [Category("Layout")]
        [XmlElement(ElementName = "Width", Order = 4)]
        public virtual float Width
        {
            get => _width;
            set
            {
                if (_width.Equals(value))
                    return;

                // validation value
                value = Math.Max(ValidateWidth(value), MinWidth);

                _width = value;
                OnPropertyChanged("Width");
            }
        }

        [Category("Layout")]
        [XmlElement(ElementName = "Height", Order = 5)]
        public virtual float Height
        {
            get => _height;
            set
            {
                if (_height.Equals(value))
                    return;

                // validation value
                value = Math.Max(ValidateHeight(value), MinHeight);

                _height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Raising MinX above the current X moves X up through its setter, which raises its own
        /// change notification.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public float MinX
        {
            get => _minX;
            set
            {
                if (_minX.Equals(value))
                    return;

                _minX = value;
                OnPropertyChanged("MinX");

                if (_minX > X)
                    X = MinX;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public float MinY
        {
            get => _minY;
            set
            {
                if (_minY.Equals(value))
                    return;

                _minY = value;
                OnPropertyChanged("MinY");

                if (_minY > Y)
                    Y = _minY;
            }
        }

        /// <summary>
        /// Lowering MaxX trims Width so that X + Width fits. With X 30 and Width 90, setting MaxX
        /// to 100 sets Width to 70, and that value then passes through ValidateWidth again.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public float MaxX
        {
            get => _maxX;
            set
            {
                if (_maxX.Equals(value))
                    return;

                _maxX = value;
                OnPropertyChanged("MaxX");

                if (X + Width > _maxX)
                    Width = _maxX - X;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public float MaxY
        {
            get => _maxY;
            set
            {
                if (_maxY.Equals(value))
                    return;

                _maxY = value;
                OnPropertyChanged("MaxY");

                // adjust the height
                if (Y + Height > _maxY)
                    Height = _maxY - Y;
            }
        }

        /// <summary>
        /// MinWidth is a plain auto-property with no notification, and changing it does not
        /// re-clamp the current Width.
        /// </summary>
        [Browsable(false)]
        [XmlElement(ElementName = "MinWidth", Order = 6)]
        public float MinWidth { get; set; }

        [Browsable(false)]
        [XmlElement(ElementName = "MinHeight", Order = 7)]
        public float MinHeight { get; set; }

        /// <summary>
        /// Error occur events(interface implementation)
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public void OnErrorsChangeds([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            var errorHandler = ErrorsChanged;
            errorHandler?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>List of errors collection of this model</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name returns one new flattened list holding the errors of every
            // property.
            if (string.IsNullOrEmpty(propertyName))
                return _errors.Values.SelectMany(e => e).ToList();

            List<string> errors;
            // For a property with no errors this returns null, not an empty list.
            _errors.TryGetValue(propertyName, out errors);
            return errors;
        }

        /// <summary>
        /// Adds the error.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="error">The error.</param>
        public void AddError(string propertyName, string error)
        {
            List<string> errorList;

            if (!_errors.TryGetValue(propertyName, out errorList))
            {
                errorList = new List<string>();
                _errors.Add(propertyName, errorList);
            }

            // A duplicate message is ignored and raises no event, although the empty list created
            // above stays in the dictionary.
            if (errorList.Contains(error)) return;

            errorList.Add(error);
            OnErrorsChangeds(propertyName);
        }

        /// <summary>
        /// Removes the error.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="error">The error.</param>
        public void RemoveError(string propertyName, string error)
        {
            if (!_errors.TryGetValue(propertyName, out var errorList)) return;
            if (!errorList.Remove(error)) return;
            // An emptied list is removed so that HasErrors, which counts only keys, becomes false.
            if (!errorList.Any())
                _errors.Remove(propertyName);
            OnErrorsChangeds(propertyName);
        }

        //Validate methods

        protected float ValidateWidth(float widthValue)
        {
            // The clamp runs only when MaxX > MinX, so while both bounds are zero the width is not
            // limited.
            if (MaxX > MinX)
                if (X + widthValue > MaxX)
                    widthValue = MaxX - X;

            // don't extend the left boundary
            if (widthValue < 0)
            {
                // A negative width means X already lies past MaxX. For example, with MaxX 100, X
                // 120 and a requested width of 50, the width becomes -20, so it is replaced by
                // MinWidth and X is moved to 100 - MinWidth.
                widthValue = MinWidth;
                X = MaxX - widthValue;
            }

            return widthValue;
        }

        protected float ValidateHeight(float heightValue)
        {
            // The height mirrors ValidateWidth, using Y, MinY and MaxY.
            if (MaxY > MinY)
                if (Y + heightValue > MaxY)
                    heightValue = MaxY - Y;

            // don't adjust the upper boundary
            if (heightValue < 0)
            {
                heightValue = MinHeight;
                Y = MaxY - heightValue;
            }

            return heightValue;
        }

        /// <summary>
        /// This is true while any property holds at least one error, relying on RemoveError to drop
        /// emptied entries.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool HasErrors => _errors.Any();
    }
}
