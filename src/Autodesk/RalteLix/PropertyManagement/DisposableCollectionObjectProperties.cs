using System;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// A <c>DisposableCollectionObjectProperties</c> is based on a <c>CollectionObjectProperties</c> object and has the added capability to dispose of its property values.  
    /// </summary>
    /// <remarks>
    /// This type of <c>CollectionObjectProperties</c> object is typically found in the innermost nested grid control on the Properties palette. A <c>DisposableCollectionObjectProperties</c> contains information on properties that have been dyanmically obtained from entities. Since this property information is non-persistent, when the palette detects that it is no longer focused, the <c>Dispose</c> method is called. This results
    /// in the release of the resources associated with the property values contained in this object.
    /// </remarks>
    public class DisposableCollectionObjectProperties : CollectionObjectProperties, IDisposable
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DisposableCollectionObjectProperties() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">The .NET <c>Object</c> to collect properties for.</param>
        public DisposableCollectionObjectProperties(Object obj) : base(obj)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">The .NET <c>Object</c> to collect properties for.</param>
        /// <param name="parent">The parent collection of .NET <c>Object</c> values.</param>
        public DisposableCollectionObjectProperties(Object obj, IObjectProperties parent) : base(obj, parent)
        {
        }
        
        /// <summary>
        /// Destructor
        /// </summary>
        ~DisposableCollectionObjectProperties()
        {
            // Nothing suppresses finalization, so this can run after an explicit Dispose, when
            // TargetObject is already null.
            Dispose();
        }

        /// <summary>
        /// Release the resources associated with the <c>DisposableCollectionObjectProperties</c> instance.
        /// </summary>
        public void Dispose()
        {
            // Cached values are cleared first. The target is then disposed and its reference
            // dropped, so this instance holds nothing that refers to the released object.
            PropertyValues.Clear();           
            PropertyUtilities.disposeOfObject(TargetObject);
            TargetObject = null;
        }
    }

}
