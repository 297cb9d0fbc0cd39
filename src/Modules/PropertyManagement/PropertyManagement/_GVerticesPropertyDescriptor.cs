using System;
using Autodesk.AutoCAD.Geometry;                // for Point3dCollection

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// <para>
    /// SimpleVerticesPropertyDescriptor describes property whose value 
    /// is a point collection.
    /// </para>
    /// </summary>
    /// <seealso cref="_GCOMPropertyDescriptor"/>
    public abstract class _GVerticesPropertyDescriptor<TTYPE> : SimplePropertyDescriptor, IPropertyValueProvider
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name for this provider</param>
        /// <param name="locName">The localized name for this provider</param>
        /// <param name="type">The underlying value type this instance represents</param>
        /// <param name="editor">The type of editor this instance provides for rendering its value</param>
        public _GVerticesPropertyDescriptor(string name, LocalizableString locName, BuiltinType type, UserInterfaceEditorType editor)
        {
            // The descriptor supplies its own values through getPropertyValue.
            ValueProvider       = this;
            Name                = name;
            DisplayName         = locName.LocalText;
            Description         = DisplayName;
            UnitType            = type;
            EditorType          = Enum.GetName(typeof(UserInterfaceEditorType), editor);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name for this provider</param>
        /// <param name="locName">The localized name for this provider</param>
        public _GVerticesPropertyDescriptor(string name, LocalizableString locName) : this(name, locName, BuiltinType.Unitless, UserInterfaceEditorType.Unspecified)
        {
        }
        #endregion

        #region Access Property Value

        /// <summary>
        /// This method retrieves a point collection from an object
        /// </summary>
        /// <param name="obj">Object being asked for a value</param>
        /// <returns>A point collection that refers to the vertices of a geomertical
        /// object</returns>
        public virtual object getPropertyValue(object obj)
        {
            // Null and objects of other types return null. "is" is false for null.
            if (obj is TTYPE == false)
                return null;

            TTYPE tObj = (TTYPE)obj;
            if (tObj == null)
                return null;

            return getVertices(tObj);
        }
        #endregion

        /// <summary>
        /// This method answers what class type this instance supports.
        /// </summary>
        /// <returns>The <code>System.Type</code> object for this instance's supported type</returns>
        public Type supportedClassType()
        {
            return typeof(TTYPE);
        }

        #region Abstract
        /// <summary>
        /// Derived classes return the points for one object of the supported type.
        /// </summary>
        protected abstract Point3dCollection getVertices(TTYPE tObj);
        #endregion
    }
}
