using System;
using System.Collections;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// Compares two objects treated as enumerables. Each side is wrapped in a
    /// CollectionObjectProperties holder, and the side with more items is used as the property
    /// template.
    /// </summary>
    public class CollectionPropertyProvider : ProviderBase
    {
        /// <summary>
        /// Default constructor. This method should not be used to create an instance in the normal course of events.
        /// </summary>
        public CollectionPropertyProvider()
            : base ()
        {
        }

        /// <summary>
        /// Constructor specifying if the matching algorithm between the properties of two objects is a exact equivalence test or not.
        /// </summary>
        /// <param name="exactEquivalence">Specifies if the matching algorithm between the properties of two objects is a exact equivalence test or not.</param>
        public CollectionPropertyProvider (bool exactEquivalence)
            : base(exactEquivalence)
        {
            // Both holders are created even around null targets, because later members read
            // TargetObject through m_objProps1 and m_objProps2 without checking them.
            initializeObjects(null, null);
        }

        /// <summary>
        /// Constructor using the specified objects
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        public CollectionPropertyProvider (object obj1, object obj2)
        {
            // Uses the base default for exact equivalence, since no base constructor is named.
            initializeObjects(obj1, obj2);
        }

        /// <summary>
        /// Constructor specifying the objects to collect properties from and whether the matching algorithm between the properties of the two objects is a exact equivalence test or not.
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        /// <param name="exactEquivalence">Specifies if the matching algorithm between the properties of two objects is a exact equivalence test or not.</param>
        public CollectionPropertyProvider (object obj1, object obj2, bool exactEquivalence)
            : base (exactEquivalence)
        {
            initializeObjects(obj1, obj2);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        /// <param name="parentProvider">The parent provider.</param>
        protected CollectionPropertyProvider (object obj1, object obj2, IPropertyProvider parentProvider)
            : base(parentProvider)
        {
            initializeObjects(obj1, obj2);
        }

        /// <summary>
        /// Determines if the properties of two objects are equivalent.
        /// </summary>
        /// <returns><c>true</c> if the properties of the two objects are equivalent, <c>false</c> otherwise.</returns>
        public override bool arePropertiesEquivalent()
        {
            return impArePropertiesEquivalent (m_objProps1.TargetObject, m_objProps2.TargetObject);
        }

        /// <summary>
        /// Collects the value of all properties for both objects.
        /// </summary>
        /// <returns><c>true</c> if the value of all common properties of the two objects is successfully collected, <c>false</c> otherwise.</returns>
        public override bool collectValues()
        {
            return collectValues (m_objProps1.TargetObject, m_objProps2.TargetObject);
        }

        /// <summary>
        /// Returns a <c>CollectionObjectProperties</c> object or its derivative which contains information about the properties of the object that contains the most properties between the two objects.
        /// </summary>
        /// <returns> A <c>CollectionObjectProperties</c> object or its derivative or null.</returns>
        /// <remarks>Null is returned when null objects are not allowed and the objects are null.</remarks>
        protected override PropertiesBase objectPropertiesAsInstance()
        {
            // Returns null only when null objects are disallowed and areObjectsNull reports true.
            // Otherwise a holder is always returned, even one whose target is null.
            if (!this.AllowNullObjects && areObjectsNull())
            {
                return null;
            }
            if (!m_objProps1.isObjectNull() && !m_objProps2.isObjectNull())
            {
                IEnumerable enumerator1 = m_objProps1.TargetObject as IEnumerable;
                IEnumerable enumerator2 = m_objProps2.TargetObject as IEnumerable;
                // Counts are taken once, the first time both targets are non-null, and cached.
                // Later changes to either collection are not reflected.
                if (m_countObj1 < 0 && m_countObj2 < 0)
                {
                    m_countObj1 = enumeratorSize(enumerator1);
                    m_countObj2 = enumeratorSize(enumerator2);
                }
                // A tie goes to the first object. For example, counts 3 and 3 return m_objProps1,
                // and counts 2 and 5 return m_objProps2.
                if (m_countObj1 >= m_countObj2)
                {
                    return m_objProps1;
                }
                return m_objProps2;
            }
            // With one side null, the non-null side wins. With both null, m_objProps2 is returned
            // with a null target.
            if (!m_objProps1.isObjectNull()) 
            {
                return m_objProps1;
            }
            return m_objProps2;
        }

        /// <summary>
        /// Under a parent provider, each side is linked to the parent's holder at the same index, 0
        /// and 1. Common properties are transferred only at the root.
        /// </summary>
        private void initializeObjects(object obj1, object obj2)
        {
            if (ParentProvider != null)
            {
                m_objProps1 = new CollectionObjectProperties(obj1, ParentProvider.objectPropertiesAt(0));
                m_objProps2 = new CollectionObjectProperties(obj2, ParentProvider.objectPropertiesAt(1));
            }
            else
            {
                m_objProps1 = new CollectionObjectProperties(obj1);
                m_objProps2 = new CollectionObjectProperties(obj2);
                transferCommonProperties();
            }
        }

        /// <summary>
        /// A null input counts as 0. An ICollection reports Count directly, while any other
        /// enumerable is walked to the end once.
        /// </summary>
        private int enumeratorSize(IEnumerable enumerator)
        {
            int count = 0;
            if (enumerator != null)
            {
                if (enumerator is ICollection)
                {
                    ICollection coll = enumerator as ICollection;
                    count = coll.Count;
                }
                else
                {
                    IEnumerator iter = enumerator.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// At least one side must be a non-string enumerable. The other side may be anything,
        /// including null.
        /// </summary>
        internal static CollectionPropertyProvider createProvider(Object subObject1, Object subObject2, IPropertyProvider parent)
        {
            if (isValid(subObject1) || isValid(subObject2))
            {
                CollectionPropertyProvider provider = new CollectionPropertyProvider(subObject1, subObject2, parent);
                return provider;
            }
            return null;
        }

        internal static bool isValid(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Strings implement IEnumerable over their characters, so they are excluded to avoid
            // treating text as a collection.
            if (obj is string || (obj.GetType().IsSubclassOf(typeof (string))))
            {
                return false;
            }
            return (obj is IEnumerable);
        }

        /// <summary>
        /// -1 marks "not yet counted". A real count is never negative.
        /// </summary>
        private int m_countObj1 = -1;
        private int m_countObj2 = -1;
    }
}
