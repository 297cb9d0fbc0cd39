using System;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// A <c>DisposableCollectionPropertyProvider</c> is based on a <c>CollectionPropertyProvider</c> object and has the added capability to dispose of its property values.  
    /// </summary>
    /// <remarks>
    /// This type of <c>CollectionPropertyProvider</c> object is typically found in the innermost nested grid control on the Properties palette. A <c>DisposableCollectionPropertyProvider</c> contains information on properties that have been dyanmically obtained from entities. Since this property information is non-persistent, when the palette detects that it is no longer focused, the <c>Dispose</c> method is called. This results
    /// in the release of the resources associated with the property values referenced by this provider.
    /// </remarks>
    public class DisposableCollectionPropertyProvider : CollectionPropertyProvider, IDisposable
    {
        /// <summary>
        /// Default constructor. This method should not be used to create an instance in the normal course of events.
        /// </summary>
        public DisposableCollectionPropertyProvider () : base ()
        {
        }

        /// <summary>
        /// Constructor specifying if the matching algorithm between the properties of two objects is a exact equivalence test or not.
        /// </summary>
        /// <param name="exactEquivalence">Specifies if the matching algorithm between the properties of two objects is a exact equivalence test or not.</param>
        public DisposableCollectionPropertyProvider(bool exactEquivalence) : base(exactEquivalence)
        {
            // The base constructor has already built plain CollectionObjectProperties holders.
            // This call replaces them with disposable ones.
            initializeObjects(null, null);
        }

        /// <summary>
        /// Constructor using the specified objects
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        public DisposableCollectionPropertyProvider(object obj1, object obj2) : base()
        {
            // base() leaves the base holders unset, and the disposable holders are built here.
            initializeObjects(obj1, obj2);
        }

        /// <summary>
        /// Constructor specifying the objects to collect properties from and whether the matching algorithm between the properties of the two objects is a exact equivalence test or not.
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        /// <param name="exactEquivalence">Specifies if the matching algorithm between the properties of two objects is a exact equivalence test or not.</param>
        public DisposableCollectionPropertyProvider(object obj1, object obj2, bool exactEquivalence) : base(exactEquivalence)
        {
            initializeObjects(obj1, obj2);
        }
               
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj1">An .NET <c>Object</c>.</param>
        /// <param name="obj2">An .NET <c>Object</c>.</param>
        /// <param name="parentProvider">The parent provider.</param>
        public DisposableCollectionPropertyProvider(object obj1, object obj2, IPropertyProvider parentProvider) : base(null, null, parentProvider)
        {
            // The base is given null objects so its holders stay empty. The real objects are
            // wrapped here in disposable holders linked to the same parent.
            initializeObjects(obj1, obj2);
        }

        private void initializeObjects(object obj1, object obj2)
        {
            if (ParentProvider != null)
            {
                // Each side is linked to the parent's holder at the same index, 0 and 1, as in the
                // base class. Common properties are transferred only at the root.
                m_objProps1 = new DisposableCollectionObjectProperties(obj1, ParentProvider.objectPropertiesAt(0));
                m_objProps2 = new DisposableCollectionObjectProperties(obj2, ParentProvider.objectPropertiesAt(1));
            }
            else
            {
                m_objProps1 = new DisposableCollectionObjectProperties(obj1);
                m_objProps2 = new DisposableCollectionObjectProperties(obj2);
                transferCommonProperties();
            }
        }

        ~DisposableCollectionPropertyProvider()
        {
            // Finalization routes to Dispose. Nothing suppresses it, so this can run after an
            // explicit Dispose.
            Dispose();
        }

        /// <summary>
        /// Release the resources associated with the <c>DisposableCollectionPropertyProvider</c> instance. This will release the resources associated with any subordinate provider (in a nested grid) and its associated property values.
        /// </summary>
        public void Dispose()
        {
            // The second holder is released before the first. Afterwards both fields are null, so
            // members that read TargetObject through them cannot be used on this instance.
            PropertyUtilities.disposeOfObject(m_objProps2);
            PropertyUtilities.disposeOfObject(m_objProps1);
            m_objProps2 = null;
            m_objProps1 = null;
        }
    }
}
