using System;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// Compares two arbitrary objects. Unlike the collection provider, any non-null object
    /// qualifies, and each side is wrapped in a GenericObjectProperties holder.
    /// </summary>
    public class GenericPropertyProvider : ProviderBase
    {
        /// <summary>
        /// Default constructor. This method should not be used to create an instance in the normal course of events.
        /// </summary>
        public GenericPropertyProvider ()
            : base ()
        {
        }

        /// <summary>
        /// Constructor specifying if the matching algorithm between the properties of two objects is a exact equivalence test or not.
        /// </summary>
        /// <param name="exactEquivalence">Specifies if the matching algorithm between the properties of two objects is a exact equivalence test or not.</param>
        public GenericPropertyProvider(bool exactEquivalence) : base(exactEquivalence)
        {
            // Both holders are created around null targets, because later members read
            // TargetObject through them without checking.
            initializeObjects(null, null);
        }

        /// <summary>
        /// Constructor using the specified objects
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        public GenericPropertyProvider(object obj1, object obj2)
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
        public GenericPropertyProvider (object obj1, object obj2, bool exactEquivalence) : base(exactEquivalence)
        {
            initializeObjects(obj1, obj2);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        /// <param name="parentProvider">The parent provider.</param>
        protected GenericPropertyProvider(object obj1, object obj2, IPropertyProvider parentProvider) : base(parentProvider)
        {
            initializeObjects(obj1, obj2);
        }

        /// <summary>
        /// Determines if the properties of two objects are equivalent.
        /// </summary>
        /// <returns><c>true</c> if the properties of the two objects are equivalent, <c>false</c> otherwise.</returns>
        public override bool arePropertiesEquivalent()
        {
            return impArePropertiesEquivalent(m_objProps1.TargetObject, m_objProps2.TargetObject);
        }

        /// <summary>
        /// Collects the value of all properties for both objects.
        /// </summary>
        /// <returns><c>true</c> if the value of all common properties of the two objects is successfully collected, <c>false</c> otherwise.</returns>
        public override bool collectValues()
        {
            return collectValues(m_objProps1.TargetObject, m_objProps2.TargetObject);
        }

        private void initializeObjects(object obj1, object obj2)
        {
            // Under a parent, each side is linked to the parent's holder at the same index, 0 and
            // 1. Common properties are transferred only at the root, after both holders exist.
            if (ParentProvider != null)
            {
                m_objProps1 = new GenericObjectProperties(obj1, ParentProvider.objectPropertiesAt(0));
                m_objProps2 = new GenericObjectProperties(obj2, ParentProvider.objectPropertiesAt(1));
            }
            else
            {
                m_objProps1 = new GenericObjectProperties(obj1);
                m_objProps2 = new GenericObjectProperties(obj2);
                transferCommonProperties();
            }
        }

        internal static GenericPropertyProvider createProvider(Object subObject1, Object subObject2, IPropertyProvider parent)
        {
            // One null side is accepted. Only when both are null is no provider created.
            if (subObject1 != null || subObject2 != null)
            {
                GenericPropertyProvider provider = new GenericPropertyProvider(subObject1, subObject2, parent);
                return provider;
            }
            return null;
        }
    }
}
