using System;
using System.Collections;
using System.Globalization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{

    /// <summary>
    /// A <c>CollectionPropertyDescriptor</c> is a read-only entity that stores information about a property of a collection items (<c>IEnumerable</c> object), such as the property name, type, and access methods.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A CollectionPropertyDescriptor instance is a proxy of the <c>PropertyDescriptor</c> instance associated with the collection object. A proxy is use since a collection object may be of variable length.    
    /// </para>
    /// <para>
    /// A <c>CollectionPropertyDescriptor</c> does not store the value of the property it describes. Instead, the value of the property must be obtained from the collection indexer (index of collection item).
    /// </para>
    /// <para>
    /// A <c>CollectionPropertyDescriptor</c> is used internally by the Property Managment layer and is not intended for use in a .NET application. 
    /// </para>
    /// </remarks>
    public class CollectionPropertyDescriptor : PropertyProxy, IPropertyDescriptor
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CollectionPropertyDescriptor() : base()
        {
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index">The index of the collection item described by this instance.</param>
        /// <param name="parentCollection">The parent collection object which this collection item is a part.</param>
        /// <param name="nameFormat">String to use to format the property name by replacing the format item {0} with the index of the collection iten.</param>
        /// <param name="descFormat">String to use to format the property description by replacing the format item {0} with the index of the collection iten.</param>
        public CollectionPropertyDescriptor (int index, object parentCollection, string nameFormat, string descFormat)
            : base()
        {
            // m_index and m_parentCollection must be set before DisplayName and Description,
            // because those setters format with the index and the collection's type name.
            m_index = index;
            m_parentCollection = parentCollection;
            DisplayName = nameFormat;
            Description = descFormat;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index">The index of the collection item described by this instance.</param>
        /// <param name="parentCollection">The parent collection object which this collection item is a part.</param>
        /// <param name="propDesc">The <c>PropertyDescriptor</c> information to be added to the descriptor</param>
        public CollectionPropertyDescriptor (int index, object parentCollection, PropertyDescriptor propDesc)
            : base()
        {
            m_index = index;
            m_parentCollection = parentCollection;
            DisplayName = propDesc.DisplayName;
            Description = propDesc.Description;
            // ReturnType, UnitType, EditorType and ExplicitReturnTypes all read and write through
            // this MethodDescriptor.
            InternalMethodInformation = propDesc.InternalMethodInformation;
        }
               
        /// <summary>
        /// The name is the 0-based index as a string. Assignments are ignored, which keeps equality
        /// tied to the position.
        /// </summary>
        public string Name 
        { 
            get 
            {
                return Convert.ToString(m_index); 
            } 
            set
            {
               
            }
        }
        
        public string DisplayName 
        { 
            get 
            { 
                // This is the fallback when no name was set, and it is 1-based: index 0 of an
                // ArrayList gives "*ArrayList 1".
                if (m_localName.Length == 0)
                {
                    m_localName = string.Format("*{0} {1}", m_parentCollection.GetType().Name, (m_index + 1));
                }
                return m_localName; 
            } 
            set 
            { 
                formatWithIndex(value, ref m_localName);
            } 
        }

        public string Description 
        { 
            get 
            { 
                if (m_localDescription.Length == 0)
                {
                    // The default description prefixes the display name, e.g. "**ArrayList 1".
                    m_localDescription = "*" + DisplayName;
                }
                return m_localDescription; 
            } 
            set 
            { 
                formatWithIndex(value, ref m_localDescription);
            } 
        }

        public string ReturnType 
        { 
            get 
            { 
                return InternalMethodInformation.ReturnType; 
            } 
            set
            {
                InternalMethodInformation.ReturnType = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItem(typeof(string))]
        public ArrayList ExplicitReturnTypes
        {
            get
            {
                return InternalMethodInformation.ExplicitReturnTypes;
            }
            set
            {
                InternalMethodInformation.ExplicitReturnTypes = value;
            }
        }
             
        public BuiltinType UnitType 
        { 
            get 
            { 
                return InternalMethodInformation.UnitType; 
            } 
            set
            {
                InternalMethodInformation.UnitType = value;
            }
        }
               
        public string EditorType 
        {
            get
            {
                return InternalMethodInformation.EditorType;
            }
            set
            {
                InternalMethodInformation.EditorType = value;
            }
        }
        
        public CompareType CompareType
        {
            get
            {
                return ProxyCompareType;
            }
            set
            {
                ProxyCompareType = value;
            }
        }

        /// <summary>
        /// Returns <c>true</c> if this property is used in comparing the properties of two entities and <c>false</c> otherwise.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool UsedInCompare
        {
            get
            {
                return PropertyUtilities.usedInCompare(CompareType);
            }
        }
               
        /// <summary>
        /// Returns the property value for the given <c>Object</c>. 
        /// </summary>
        /// <param name="obj"> The <c>Object</c> whose value is returned by this function.</param>
        /// <returns>The property value for the given <c>Object</c>.</returns>
        public override object getValue(object obj)
        {
            // A negative index, including the -1 left by the default constructor, always yields
            // null.
            if (obj != null && m_index >= 0)
            {
                // An IList is read directly by index. An out-of-range index gives null, which
                // cannot be told apart from a null element.
                if (obj is IList)
                {
                    IList list = obj as IList;
                    if (m_index < list.Count)
                    {
                        return list[m_index];
                    }
                }
                else if (obj is IEnumerable)
                {
                    // Other enumerables are walked from the start on every call, taking m_index +
                    // 1 steps.
                    IEnumerable enumerator = obj as IEnumerable;
                    IEnumerator iter = enumerator.GetEnumerator();
                    int item = 0;
                    bool found = false;
                    while (iter.MoveNext())
                    {
                        if (item == m_index)
                        {       
                            found = true;
                            break;
                        }
                        item++;
                    }
                    if (found)
                    {
                        return iter.Current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Check for equivalence between <c>PropertyDescriptor</c>.
        /// </summary>
        /// <param name="other"> The <c>Object</c> to be compared to the <c>PropertyDescriptor</c>.</param>
        /// <returns>true if they are equivalent; otherwise, false.</returns>
        public override bool Equals (Object other)
        {
            if (other is IPropertyDescriptor)
            {
                IPropertyDescriptor otherDesc = other as IPropertyDescriptor;
                // Equality and the hash depend only on the index. Descriptors of different
                // collections at the same position are therefore equal, and each also equals any
                // IPropertyDescriptor whose Name is that number; value tables keyed by descriptor
                // rely on this.
                return otherDesc.Name == Name;
            }
            return false;
        }

        /// <summary>
        /// Calculates a hash for the given instance. 
        /// </summary>
        /// <returns>A hash value for use in hash tables (and associative arrays).</returns>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }


        /// <summary>
        /// Returns and sets the method information associated with this property.
        /// </summary>
        public MethodDescriptor InternalMethodInformation
        {
            get
            {
                return m_internalInfo;
            }
            set
            {
                m_internalInfo = value;
            }
        }

        public bool isBoolean()
        {
            return PropertyUtilities.isBoolean(InternalMethodInformation.ReturnType);
        }

        public static IEnumerable getEnumerable(object obj)
        {
            // Returns null both for a null object and for a non-enumerable one, so callers that
            // need to tell these apart check for null first.
            if (obj == null || obj is IEnumerable)
            {
                return obj as IEnumerable;
            }
            return null;
        }

        protected void formatWithIndex(string format, ref string result)
        {            
            // The number of format items decides the result. For index 2, "Point" becomes "Point
            // 3", or "3 Point" in a right-to-left product culture, and "Item {0}" becomes "Item
            // 3". Two or more items discard the format and give "*ArrayList 3" or "3 ArrayList*"
            // for an ArrayList.
            switch (LocalizableString.getCompositeItemCount(format))
            {
            case 0:
                {
                    string format2 = isCultureRightToLeft() ? "{0} " + format : format + " {0}";
                    result = string.Format(format2, m_index + 1);
                    break;
                }
            case 1:
                result = string.Format(format, m_index + 1);
                break;
            default:
                {
                    string format2 = isCultureRightToLeft() ? "{1} {0}*" : "*{0} {1}";
                    result = string.Format(format2, m_parentCollection.GetType().Name, m_index + 1);
                    break;
                }
            }
        }

        private bool isCultureRightToLeft()
        {
            // The culture direction is cached in static fields on first use and shared by all
            // instances, so a later change of the product LCID is not picked up.
            if (!m_bIsCultureRightToLeftInitialized)
            {
                CultureInfo culture = new System.Globalization.CultureInfo(SystemObjects.DynamicLinker.ProductLcid, true);
                m_bIsCultureRightToLeft = culture.TextInfo.IsRightToLeft;
                m_bIsCultureRightToLeftInitialized = true;
            }
            return m_bIsCultureRightToLeft;
        }

        private int m_index = -1;
        private object m_parentCollection;
        private string m_localName = string.Empty;
        private string m_localDescription = string.Empty;
        private static bool m_bIsCultureRightToLeftInitialized;
        private static bool m_bIsCultureRightToLeft = false;
    }
}
