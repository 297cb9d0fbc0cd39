using System;
using System.Collections.Generic;

namespace Autodesk.RalteLix.PropertyManagement.CustomPropertyProviders.NestedGrid
{
    /// <summary>
    /// Property to collect type information.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This custom built-in property can be included in a PropertyDefinition object class definition to provide default capabilities associated with the type property, except for the ability to modify and persist the value of this property for an entity using an INI file.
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
    public class TypePropertyDescriptor : SimplePropertyDescriptor, IPropertyValueProvider
    {
        /// <summary>
        /// Resource identifier for the default localized display name. It must match the AutoCAD
        /// common resource DLL.
        /// </summary>
        private enum Constants
        {
            IDS_OPM_TYPE = 264
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Calls the <c>initialize()</c> method to create the <c>TypePropertyDescriptor</c> object with
        /// <list type = "bullet">
        /// <item>the default Name as "Type".</item>
        /// <item>the default Display Name as "Type" (localized).</item>     
        /// </list>
        /// Use this constructor to create a TypePropertyDescriptor only when you want to go with the default <c>DisplayName</c> available in its corresponding resoource file.
        /// </para>          
        /// </remarks>
        public TypePropertyDescriptor() : base()
        {
            // The display name comes from the product's own resources rather than from a caller.
            LocalizableString strType = new LocalizableString(LocalizableString.CommonResourceDll.AutoCAD, (uint)Constants.IDS_OPM_TYPE);
            initialize(strType.LocalText);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="displayName">an instance of <c>string</c>.</param>
        /// <exception cref="System.ArgumentNullException"> TypePropertyDescriptor constructor displayName parameter is null.</exception>
        /// <exception cref="System.ArgumentException"> TypePropertyDescriptor constructor displayName parameter is empty.</exception>
        /// <remarks>
        /// <para>
        /// Calls the <c>initialize()</c> method with the Display Name as specified by the <c>displayName</c> parameter to create the <c>TypePropertyDescriptor</c> object with
        /// <list type = "bullet">
        /// <item>the default Name as "Type".</item>
        /// <item>the specified Display Name in the parameter.</item>     
        /// </list>
        /// Use this constructor to create an instance of <c>TypePropertyDescriptor</c> when you need the control to specify the <c>DisplayName</c> instead of taking it from the default resource file.       
        /// </para>          
        /// </remarks>
        public TypePropertyDescriptor(string displayName) : base()
        {
            initialize(displayName);
        }

        /// <summary>
        /// Shared by both constructors. Name is always "Type", and a null or empty display name
        /// aborts construction.
        /// </summary>
        private void initialize(string displayName)
        {
            Name = "Type";
            if (displayName == null)
            {
                throw new ArgumentNullException ("Display Name cannot be null");
            }
            if (displayName.Length == 0)
            {
                throw new ArgumentException("Display Name length must be > 0.");
            }
            DisplayName = displayName;   
            Description = DisplayName;
            // This property takes part in comparisons between objects.
            CompareType = CompareType.Include;
            UnitType = BuiltinType.Unitless;
            // A combo list lets the user pick among the display names registered through Add.
            EditorType = System.Enum.GetName(typeof(UserInterfaceEditorType), UserInterfaceEditorType.ComboList);
            ValueProvider = this;
        }

        /// <summary>
        /// Returns value in string representing the type of the component.
        /// </summary>
        /// <param name="obj">The component whose type name is returned.</param>
        /// <remarks>
        /// <para> 
        /// If the passed object, i.e. obj is not <c>null</c> then call the method <c>GetTypeName</c> to obtain and return the type of the component.
        /// </para>        
        /// </remarks>                
        public virtual object getPropertyValue(object obj)
        {
            // A null object gives null. Otherwise the lookup uses the exact runtime type, so a
            // subclass of a registered type is not matched.
            string typeName = null;
            if (obj != null)
            {
                typeName = GetTypeName(obj.GetType());
            }
            return typeName;
        }

        /// <summary>
        /// Provides the user with the list which maps the type and string value of the component.
        /// </summary>
        /// <param name="type">The type of the component</param>
        /// <param name="typeDisplayName">The string value of the component type.</param>
        /// <exception cref="System.ArgumentNullException"> TypePropertyDescriptor Add method type parameter is null.</exception>
        /// <exception cref="System.ArgumentNullException"> TypePropertyDescriptor Add method typedisplayname parameter is null.</exception>
        /// <exception cref="System.ArgumentException"> TypePropertyDescriptor Add method typedisplayname paramater is empty.</exception>
        /// <remarks>
        /// Use this method to provide with the list containing the type and string value of the component so that the <c>TypePropertyDescriptor</c> class can have about the component as specified by the <c>typeDisplayName</c> and <c>type</c>  paramaters.
        /// </remarks>
        public void Add (System.Type type, string typeDisplayName)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (typeDisplayName == null)
            {
                throw new ArgumentNullException("typeDisplayName");
            }

            if (typeDisplayName.Length == 0)
            {
                throw new ArgumentException("typeDisplayName length must be > 0.");
            }

            // Dictionary.Add throws ArgumentException if the type is already registered. Call
            // Remove first to change a type's display name.
            m_types.Add(type, typeDisplayName);
        }
        
        /// <summary>
        /// Removes the type and string value information from the list.
        /// </summary>
        /// <param name="type">The type of the component</param>
        /// <exception cref="System.ArgumentNullException"> TypePropertyDescriptor Remove method type parameter is null.</exception>        
        /// <remarks>
        /// Use this method to remove the type and string value eof the component so that the <c>TypePropertyDescriptor</c> class no more has information about the component as specified by the  <c>type</c>  paramater.
        /// </remarks>
        public void Remove(System.Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Removing a type that was never registered does nothing.
            if (m_types.ContainsKey(type))
            {
                m_types.Remove(type);
            }
        }
        
        /// <summary>
        /// Returns the type, in string representations.
        /// </summary>
        /// <param name="type">The type of the corresponding class.</param>
        /// <remarks>
        /// 1) If type is null then return null
        /// 2) If type is not an item of m_types then return the localized UnknownType text
        /// 3) Else return the display name registered for the type
        /// </remarks>        
        public string GetTypeName(Type type)
        {
            // A null type returns null. Registered keys match only the exact type, with no
            // base-class fallback.
            string typeName = null;
            if (type != null)
            {
                m_types.TryGetValue(type, out typeName);
                // Add rejects null and empty names, so a null result here can only mean the type
                // is not registered.
                if (typeName == null)
                {
                    return StringResourceManager.GetString("UnknownType");
                }
            }
            return typeName;
        }

        /// <summary>
        /// Maps exact types to their non-empty display names.
        /// </summary>
        private Dictionary<Type, string> m_types = new Dictionary<Type, string>();

    }
}
