using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement.CustomPropertyProviders
{
    /// <summary>
    /// Property to collect curve length information.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This custom built-in property can be included in a PropertyDefinition object class definition to provide default capabilities associated with a curve length property, except for the ability to modify and persist the values of this property for an entity using an INI file.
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
    public class CurveLengthDescriptor : SimplePropertyDescriptor, IPropertyValueProvider
    {
        /// <summary>
        /// Resource identifier passed to LocalizableString. It must match the entry in the AutoCAD
        /// common resource DLL.
        /// </summary>
        private enum Constants
        {
            IDS_OPM_LENGTH = 265
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>
        /// The default name of the <c>CurveLengthDescriptor</c>, its display name and its description are "CurveLength", "Length" (localized) and "Length" (localized) respectively.
        /// </remarks>
        public CurveLengthDescriptor() : base()
        {
            Name = "CurveLength";
            // The description mirrors the localized display name.
            DisplayName = defaultName();
            Description = DisplayName;
            UnitType = BuiltinType.Length;
            // EditorType holds the enum member's name as a string, not its numeric value.
            EditorType = System.Enum.GetName(typeof(UserInterfaceEditorType), UserInterfaceEditorType.Length);
            // The descriptor is its own value provider, so getPropertyValue below supplies the
            // values.
            ValueProvider = this;
        }

        /// <summary>
        /// Returns the length of the curve.
        /// </summary>
        /// <param name="obj">The curve whose length is returned.</param>
        /// <remarks>
        /// To obtain the length of the curve, the curve passed in is casted to a <c>Curve</c> first, and then <c>GetDistanceAtParameter</c> method is called providing the EndParam of the curve.
        /// </remarks>
        public virtual object getPropertyValue(object obj)
        {
            return getCurveLength(obj);
        }
        
        /// <summary>
        /// Returns the <c>Type</c> of the corresponding <c>Curve</c> class as a generic class.
        /// </summary>
        /// <returns>the <c>Type</c> of the <c>Curve</c> class.</returns>
        public virtual System.Type supportedClassType()
        {
            return typeof (Curve);
        }
        
        /// <summary>
        /// Returns the localized name of the property.
        /// </summary>
        public static string defaultName()
        {
            LocalizableString strlen = new LocalizableString(LocalizableString.CommonResourceDll.AutoCAD, (uint)Constants.IDS_OPM_LENGTH);
            return strlen.LocalText;
        }

        /// <summary>
        /// Returns the length of the instance.
        /// </summary>
        /// <param name="obj">The instance of which length is to be returned.</param>
        /// <returns> The length of the instance.</returns>
        protected virtual System.Object getCurveLength(object obj)
        {
            // Anything that is not a Curve, including null if ClassValidator rejects it, yields
            // null instead of throwing.
            if (!ClassValidator.isDerivedFrom(obj, supportedClassType()))
            {
                return null;
            }
            Curve curve = obj as Curve;
            // The distance from the start to EndParam is the full arc length along the curve, not
            // the straight-line span.
            return curve.GetDistanceAtParameter(curve.EndParam);
        }
    }
}
