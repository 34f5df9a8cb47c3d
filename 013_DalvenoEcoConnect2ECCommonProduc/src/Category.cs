/*
 * Holds a catalogue category with DataContract wire names, an optional parent id that links
 * categories into a tree, and a sort index. Each setter stores its value and raises a change
 * notification. Equality is based on the values of all five fields. The hash code, both Equals
 * overloads and the == and != operators all use that same set of fields.
 */
using System.Runtime.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    /// <summary>
    /// Category to which a specific dataset from a source belongs. Examples are flood, rainfall, gauge etc.
    /// </summary>
    [DataContract]
    public class Category : NotifyPropertyChanged
    {
        /// <summary>
        /// Name of the category, could be flood, rainfall, etc.
        /// </summary>
        private string _name;

        /// <summary>
        /// Catalogue Id of the catalogue the category belongs to
        /// </summary>
        private long _catalogueId;

        /// <summary>
        /// Unique Id of the category
        /// </summary>
        private long _categoryId;

        /// <summary>
        /// Category Id of the parent
        /// </summary>
        private long? _parentCategoryId;

        /// <summary>
        /// Sort index of the category
        /// </summary>
        private int _sortIndex;

         #region Implementation of IEquatable<Category>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(Category other)
        {
            // A null argument is never equal to an existing instance, and this check also keeps
            // the field reads below from dereferencing null.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Name is compared with the static object.Equals, so two null names count as equal and
            // strings compare case-sensitively; the nullable parent ids are equal when both are
            // null.
            return Equals(other._name, _name) && other._catalogueId == _catalogueId &&
                    other._categoryId == _categoryId && other._parentCategoryId == _parentCategoryId && other._sortIndex == _sortIndex;
        }

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }
            //if the object is pointing to the same location, they are equivalent
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The type check is exact, so an instance of a class derived from Category never
            // equals a plain Category through this overload.
            return obj.GetType() == typeof(Category) && Equals((Category)obj);
        }

        /// <summary>
        /// Serves as the default hash function. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing. Each
            // step folds in one of the same fields that Equals compares, so equal categories
            // always hash alike.
            unchecked
            {
                int result = (Name != null ? Name.GetHashCode() : 0);
                result = (result * 397) ^ CatalogueId.GetHashCode();
                result = (result * 397) ^ CategoryId.GetHashCode();
                // A null parent id hashes to 0, the same value an unset name contributes.
                result = (result * 397) ^ ParentCategoryId.GetHashCode();
                result = (result * 397) ^ SortIndex;
                
                return result;
            }
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Category left, Category right)
        {
            // Static object.Equals returns true when both sides are null and false when only one
            // is; otherwise it calls the Equals(object) override, so comparing with null never
            // throws.
            return Equals(left, right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Category left, Category right)
        {
            return !Equals(left, right);
        }
        [DataMember(Name = "categoryId")]
        public long CategoryId
        {
            get => _categoryId;
            set
            {
                _categoryId = value;
                OnPropertyChanged("CategoryId");
            }
        }

        /// <summary>
        /// Serialized under the name parentId rather than the property name; the value may be null.
        /// </summary>
        [DataMember(Name = "parentId")]
        public long? ParentCategoryId
        {
            get => _parentCategoryId;
            set
            {
                _parentCategoryId = value;
                OnPropertyChanged("ParentCategoryId");
            }
        }

        [DataMember(Name = "name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember(Name = "catalogueId")]
        public long CatalogueId
        {
            get => _catalogueId;
            set
            {
                _catalogueId = value;
                OnPropertyChanged("CatalogueId");
            }
        }

        /// <summary>
        /// SortIndex is part of equality, so two otherwise identical categories at different
        /// positions are unequal.
        /// </summary>
        [DataMember(Name = "sortIndex")]
        public int SortIndex
        {
            get => _sortIndex;
            set
            {
                _sortIndex = value;
                OnPropertyChanged("SortIndex");
            }
        }
    }
}
