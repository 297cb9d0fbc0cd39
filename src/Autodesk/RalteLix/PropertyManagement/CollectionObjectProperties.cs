using System;
using System.Collections;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// A <c>CollectionObjectProperties</c> object collects information about the properties of a .NET Object which implements the <c>IEnumerable</c> interface (collection object)
    /// </summary>
    public class CollectionObjectProperties : PropertiesBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CollectionObjectProperties () : base ()
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="obj"> The <c>Object</c> to collect properties information from</param>
        public CollectionObjectProperties (Object obj) : base ()
        {
            // A non-enumerable object is ignored, so an instance built this way can end up with a
            // null target.
            setTargetObject(obj);
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="obj"> The <c>Object</c> to collect properties information from</param>
        /// <param name="parent"> The parent properties object</param>
        public CollectionObjectProperties (Object obj, IObjectProperties parent) : base(parent)
        {
            setTargetObject(obj);
        }

        /// <summary>
        /// Collects the types of the <c>Object</c> for all classes in the heritage hierarchy
        /// </summary>
        /// <remarks>Types are collected for classes in the .NET Framework, Interfaces and the IEnumerator interface</remarks>
        public override void getTypes()
        {          
            getTypes(m_obj, ref m_types);
        }

        /// <summary>
        /// Collects and stores property descriptors for the target collection object. 
        /// </summary>
        /// <remarks>
        /// Property descriptors are stored in an <c>ArrayList</c>, one for each item of the collection
        /// </remarks>
        public override void collectPropertyDescriptors()
        {
            if (m_properties != null)
            {
                return;
            }
            // A null target still leaves an empty list, so later calls return early instead of
            // rebuilding.
            m_properties = new ArrayList();
            if (m_obj == null)
            {
                return;
            }
            IEnumerable enumerator = m_obj as IEnumerable;
            IEnumerator iter = enumerator.GetEnumerator();
            int items = 0;
            // ICollection gives the count without enumerating. Any other IEnumerable is walked
            // once to count it, so iter is spent afterwards and is not reused.
            if (enumerator is ICollection)
            {
                 ICollection coll = enumerator as ICollection;
                 items = coll.Count;
            }
            else
            {
                while (iter.MoveNext())
                {
                    items++;
                }
            }
            PropertyDescriptor propDesc = locatePropertyDescriptor();
            if (propDesc != null)
            {
                // When the filter excludes the item descriptor, the collection gets no descriptors
                // at all, whatever its size.
                if (!ComparablePropertiesOnly || propDesc.UsedInCompare)
                {                                        
                    for (int index = 0; index < items; index++)
                    {
                        CollectionPropertyDescriptor pdesc = new CollectionPropertyDescriptor(index, m_obj, propDesc);
                        m_properties.Add(pdesc);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the target collection object property values. 
        /// </summary>
        /// <returns><c>true</c> if all the property values were successfully collected, <c>false</c> otherwise.</returns>
        /// <remarks>
        /// The current element of the collection enumerator is used to collect property values
        /// </remarks>
        public override bool collectValues()
        {
            bool ret = true;
            m_propValues.Clear();
            IEnumerator iter = null;
            IEnumerable enumerator;
            if (m_obj != null)
            {
                enumerator = m_obj as IEnumerable;
                iter = enumerator.GetEnumerator();
            }
            // A null target yields an empty value table and counts as success.
            if (iter == null)
            {
                return true;
            }
            Object val;
            // Each descriptor takes the next element of one fresh enumerator, so values pair with
            // descriptors by position. This relies on m_properties being non-null and in index
            // order, which collectProperties ensures by collecting descriptors first.
            foreach (IPropertyDescriptor pdesc in m_properties)
            {
                if (!ComparablePropertiesOnly || pdesc.UsedInCompare)
                {
                    val = null;
                    try
                    {
                        // If the collection now holds fewer elements than there are descriptors,
                        // reading Current may throw. The catch then stores null for that
                        // descriptor and the method returns false.
                        iter.MoveNext();
                        val = iter.Current;
                        if (isValueComplex(val))
                        {
                            val = getSubproperties(val, pdesc.DisplayName);
                        }
                    }
                    catch
                    {
                        ret = false;
                    }
                    m_propValues.Add(pdesc, val);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns <c>true</c> if the target <c>Object</c> is <c>null</c> and <c>false</c> otherwise
        /// </summary>
        public override bool isObjectNull() 
        {
            return m_obj == null;
        }

        /// <summary>
        /// Gets the <c>Object</c> currently targeted
        /// </summary>
        /// <returns>the <c>Object</c> associated with the <c>CollectionObjectProperties</c> instance</returns>
        protected override Object getTargetObject() 
        {
            return m_obj;
        }

        /// <summary>
        /// Sets the target <c>Object</c> 
        /// </summary>
        /// <param name="obj">the <c>Object</c> associated with the <c>CollectionObjectProperties</c> instance</param>
        protected override void setTargetObject(Object obj) 
        {
            // A non-null object that is not IEnumerable is ignored, and the previous target stays
            // in place.
            if (obj != null && CollectionPropertyDescriptor.getEnumerable(obj) == null)
            {
                return;
            }
            // Cached types, descriptors and values belong to the old target. They are dropped only
            // when the target actually changes.
            if (m_obj != obj)
            {
                m_types = null;
                m_properties = null;
                m_propValues.Clear();
            }
            m_obj = obj;
        }

        /// <summary>
        /// Returns the <c>IPropertyDescriptor</c> for the collection items 
        /// </summary>
        /// <remarks>
        /// The collection items are child of properties as the collection object itself
        /// </remarks>       
        protected virtual PropertyDescriptor locatePropertyDescriptor()
        {            
            PropertyDescriptor propDesc = null;
            ClassDescriptor classDesc = null;
            // Lookup order is the first class descriptor up the hierarchy of CommonType, then the
            // parent's target type, then IEnumerator. CommonType is null when no types were
            // collected, and this loop is then skipped.
            Type itemType = CommonType;
            while (itemType != null)
            {
                classDesc = PropertyUtilities.loadClassDescriptor(itemType);
                if (classDesc != null)
                {
                    break;
                }
                itemType = itemType.BaseType;
            }            
            if (classDesc == null && m_obj != null)
            {
                Object parentObj = Parent.TargetObject;
                if (parentObj != null)
                {
                    classDesc = PropertyUtilities.loadClassDescriptor(parentObj.GetType());
                }
            }
            if (classDesc == null)
            {
                classDesc = PropertyUtilities.loadClassDescriptor(typeof(IEnumerator));
            }
            if (classDesc != null)
            {
                ClassDescriptors.Add(classDesc);
                // A member named after this collection's Name is preferred; otherwise the
                // "Current" member describes each item.
                int ind = classDesc.findLocalizableMember(Name);
                if (ind < 0)
                {
                    ind = classDesc.findLocalizableMember("Current");
                }
                if (ind >= 0)
                {
                    propDesc = classDesc.LocalizableProperties[ind] as PropertyDescriptor;
                    // An internal-only item property is promoted to Include so that the
                    // comparable-only filter in collectPropertyDescriptors keeps the items.
                    if (propDesc.CompareType == PropertyManagement.CompareType.InternalUseOnly)
                    {
                        propDesc.CompareType = PropertyManagement.CompareType.Include;
                    }
                    
                }
            }
            if (propDesc == null)
            {
                propDesc = new PropertyDescriptor();
                // The name has one format item, so each item descriptor fills it with its 1-based
                // position; index 2 gives "*Item 3".
                propDesc.Name = "*Item {0}";
                propDesc.LocalName = new LocalizableString(propDesc.Name);
            }
            return propDesc;
        }


        /// <summary>
        /// Creates a <c>CollectionObjectProperties</c> instance for the specified <c>Object</c>
        /// </summary>
        /// <param name="subObject"> the <c>Object</c> to create the instance for </param>
        /// <returns>A <c>CollectionObjectProperties</c> instance containing information on the properties for the specified object.</returns>
        /// <param name="strName">The name of the object.</param>
        /// <param name="parent">The parent <c>PropertiesBase</c> object.</param>
        internal static CollectionObjectProperties createProperties(object subObject, string strName, PropertiesBase parent)
        {
            // Null and non-enumerable objects get no instance, so getSubproperties can fall
            // through to the generic wrapper.
            if (subObject == null || !(subObject is IEnumerable))
            {
                return null;
            }
            CollectionObjectProperties properties = new CollectionObjectProperties(subObject, parent);
            // Name is kept non-null.
            properties.Name = strName == null ? string.Empty : strName;
            properties.collectProperties();
            return properties; 
        }

        private Object m_obj;
    }
}
