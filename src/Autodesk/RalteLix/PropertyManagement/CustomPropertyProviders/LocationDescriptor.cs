using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.RalteLix.PropertyManagement.CustomPropertyProviders
{
    /// <summary>
    /// Property to collect curve location information.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This custom built-in property can be included in a PropertyDefinition object class definition to provide default capabilities associated with the location of an entity, except for the ability to modify and persist the value of this property for an entity using an INI file.
    /// </para>
    /// <para>
    /// The type of this class is a System Component, Format 2 variation with:
    /// <list type = "bullet">
    /// <item>+ PCB</item>
    /// <item>+ CI</item>    
    /// <item>- PPC</item>
    /// <item>- INI</item>
    /// </list>
    /// </para>
    /// </remarks>
    public class LocationDescriptor : SimplePropertyDescriptor, IPropertyValueProvider
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>
        /// The default name of the <c>LocationDescriptor</c>, its display name and its description are "EntityLocation", "Location" (localized) and "Location" (localized) respectively.
        /// </remarks>
        public LocationDescriptor() : base()
        {
            Name = "EntityLocation";
            DisplayName = defaultName();
            Description = DisplayName;
            ValueProvider = this;
        }

        /// <summary>
        /// Returns the location of the given object.
        /// </summary>
        /// <param name="obj">The object of which location is returned.</param>
        /// <remarks>
        /// <para> 
        /// In this method,<br/>
        /// 1)If the given object is an <c>ObjectId</c> then, <br/>
        /// 2)The location of the object is called by passing the <c>ObjectId</c> as a parameter to the <c>getLocationFromObjectId</c> method<br/>
        /// else If the given <c>Object</c> is a <c>PMObjectId</c> then,<br/>
        /// 3)the call to <c>getLocationFromObjectId</c> method is made with the <c>ObjectId</c> of the <c>PMObjectId</c> as the parameter.
        /// </para>        
        /// </remarks>
        /// <returns> The location of the entity as a <c>Point3d</c> value, or <c>null</c> if it cannot be determined</returns> 
        public virtual object getPropertyValue(object obj)
        {
            // An ObjectId is tested first. It is a struct, so the cast unboxes it and the entity
            // must be opened before it can be measured.
            if (PropertyUtilities.isObjectId(obj))
            {
                return getLocationFromObjectId((ObjectId) obj);
            }
            else if (PropertyUtilities.isAecObjectId(obj))
            {
                // A PMObjectId is opened through the ObjectId it carries.
                PMObjectId pmObjId = obj as PMObjectId;
                return getLocationFromObjectId(pmObjId.Id);
            }
            // Any other input is treated as an already-open object.
            return getLocation(obj);
        }

        /// <summary>
        /// Returns the <c>Type</c> of the corresponding <c>Entity</c> class as a generic class.
        /// </summary>
        /// <returns>the <c>Type</c> of the <c>Entity</c> class.</returns>
        public virtual System.Type supportedClassType()
        {
            return typeof (Entity);
        }
                
        /// <summary> 
        /// Returns the localized name of the property.
        /// </summary>
        public static string defaultName()
        {
            return StringResourceManager.GetString("Location");
        }

        protected virtual System.Object getLocation(object obj)
        {
            if (!ClassValidator.isDerivedFrom(obj, supportedClassType()))
            {
                return null;
            }
            Entity ent = obj as Entity;
            // The location is the centre of the bounding box. For example, Min (0,0,0) and Max
            // (10,4,2) give (5,2,1).
            Point3d pt = ent.GeometricExtents.MinPoint;
            Point3d pt1 = ent.GeometricExtents.MaxPoint;
            return (pt + pt1.GetAsVector()) / 2.0;
        }

        /// <summary>
        /// A null id returns null without starting a transaction.
        /// </summary>
        protected System.Object getLocationFromObjectId (ObjectId objId)
        {
            System.Object obj = null;
            if (!objId.IsNull)
            {
                TransactionManager tm = PropertyUtilities.getTransactionManager(objId);
                Transaction trans = PropertyUtilities.startTransaction(tm);
                DBObject dbObj = null;
                try
                {
                    dbObj = PropertyUtilities.getObject(objId, tm);                    
                    obj = getLocation(dbObj);
                    // The transaction is committed only after the location is computed. Any
                    // exception aborts it and is swallowed, so obj keeps whatever it held when the
                    // failure happened. It is null if opening or measuring failed.
                    PropertyUtilities.commit(trans);
                }
                catch 
                {
                    PropertyUtilities.abort(trans);
                }
                finally
                {
                    // Runs on both success and failure. The opened object is disposed before the
                    // transaction that opened it.
                    PropertyUtilities.disposeOfObject(dbObj);
                    PropertyUtilities.dispose(trans);
                }                
            }
            return obj;
        }


    }
}
