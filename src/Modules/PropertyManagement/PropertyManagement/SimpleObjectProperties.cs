using System;
using System.Collections;
using System.Collections.Specialized;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    //
    // SimpleObjectProperties
    //

    /// <summary>
    /// This is an abstract class for representing the properties of a
    /// single object.  In most cases <see cref="_GSimpleObjectProperties"/> can be used 
    /// as a base class rather than directly deriving from this class.
    /// <see cref="_GSimpleObjectProperties"/> is far easier to work with.
    /// </summary>
    /// <seealso cref="SimplePropertyProvider"/>
    /// <seealso cref="_GSimplePropertyProvider"/>
    /// <seealso cref="SimpleObjectProperties"/>
    /// <seealso cref="_GSimpleObjectProperties"/>
    /// <seealso cref="SimplePropertyDescriptor"/>
    /// <seealso cref="_GSimplePropertyDescriptor"/>
    /// <seealso cref="ConditionalPropertyDescriptor"/>
    /// <seealso cref="_GConditionalPropertyDescriptor"/>
    /// <seealso cref="_GCOMPropertyDescriptor"/>
    public abstract class SimpleObjectProperties : IObjectProperties
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        protected SimpleObjectProperties()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">an object properties parent</param>
		public SimpleObjectProperties(IObjectProperties parent)
		{
            // The parent's AllowNullObjects and ComparablePropertiesOnly are copied once; later
            // changes on the parent do not reach this instance.
            initialize(parent);
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">an object</param>
		public SimpleObjectProperties(object obj)
		{
            initialize(obj);
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">an object</param>
        /// <param name="parent">an object properties parent</param>
        public SimpleObjectProperties(object obj, IObjectProperties parent)
        {
            initialize(obj, parent);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize this object properties with an object
        /// </summary>
        /// <param name="obj">an object</param>
        public void initialize(object obj)
        {
            TargetObject = obj;
        }

        /// <summary>
        /// Initialize this object properties with another object properties
        /// </summary>
        /// <param name="parent">an object properties parent</param>
        public void initialize(IObjectProperties parent)
        {
            // The parent reference is replaced even when null. Only a non-null parent overwrites
            // the two flags; with a null parent they keep their current values, which by default
            // are true and false.
            m_parent = parent;

            if (m_parent != null)
            {
                m_allowNullObjects         = m_parent.AllowNullObjects;
                m_comparablePropertiesOnly = m_parent.ComparablePropertiesOnly;
            }
        }

        /// <summary>
        /// Initialize this object properties with both another object properties and
        /// an object.
        /// </summary>
        /// <param name="obj">an object</param>
        /// <param name="parent">an object properties parent</param>
        public void initialize(object obj, IObjectProperties parent)
        {
            // The target is set first and the parent second. The parent step touches only the
            // parent reference and the two flags, so it never changes the target.
            initialize(obj);
            initialize(parent);
        }

        #endregion

        #region Member variables

        /// <summary>
        /// instance variable - name
        /// </summary>
        string m_name          = String.Empty;

        /// <summary>
        /// instance variable - display name
        /// </summary>
        LocalizableString m_localName               = new LocalizableString();
        
        /// <summary>
        /// instance variable - description
        /// </summary>
        LocalizableString m_localDescription        = new LocalizableString();

        /// <summary>
        /// instance variable - class type display name
        /// </summary>
        LocalizableString m_localClassTypeName      = new LocalizableString();

        /// <summary>
        /// instance variable - allow null objects
        /// </summary>
        bool m_allowNullObjects = true;

        /// <summary>
        /// instance variable - comparable properties only
        /// </summary>
        bool m_comparablePropertiesOnly;

        /// <summary>
        /// instance variable - parent
        /// </summary>
        IObjectProperties m_parent;

        /// <summary>
        /// instance variable - class type
        /// </summary>
        Type m_classType;

        /// <summary>
        /// instance variable - target object
        /// </summary>
        object m_obj;

        /// <summary>
        /// instance variable - the dictionary of property values
        /// </summary>
        protected HybridDictionary m_propValues = new HybridDictionary();

        /// <summary>
        /// instance variable - the collection of property descriptors
        /// </summary>
        protected ArrayList m_properties;
        #endregion

        #region Access Name

        /// <summary>
        /// property - the name that defines this instance
        /// </summary>
        public virtual string Name
        {
            get {return m_name;}
            set {m_name = value;}
        }

        #endregion

        #region Access Display Name

        /// <summary>
        /// property - the display name that defines this instance
        /// </summary>
        public virtual string DisplayName
        {
            get 
            {
                // The fallback is written back into the localizable string. With Name "Line" and
                // no display name set, the first read stores and returns "*Line". That text then
                // stays even if Name changes, until a setter replaces it. Setting an empty string
                // brings the fallback back on the next read.
                if (m_localName.LocalText.Length == 0) 
                    m_localName.LocalText = "*" + Name; 

                return m_localName.LocalText;
            }

            set {m_localName.LocalText = value;}
        }
        #endregion

        #region Access Allow Null Objects

        /// <summary>
        /// property - allow null objects
        /// </summary>
        public virtual bool AllowNullObjects
        {
            get {return m_allowNullObjects;}
            set {m_allowNullObjects = value;}
        }
        #endregion

        #region Access Comparable Properties Only

        /// <summary>
        /// property - compare comparable properties only
        /// </summary>
        public virtual bool ComparablePropertiesOnly
        {
            get {return m_comparablePropertiesOnly;}
            set {m_comparablePropertiesOnly = value;}
        }
        #endregion

        #region Access Class Type Name
        
        /// <summary>
        /// property - class type name
        /// </summary>
        public string ClassTypeName
        {
            // Throws NullReferenceException while ClassType is unset. _GSimpleObjectProperties
            // sets it in its constructor.
            get {return ClassType.FullName;}
        }
        #endregion

        #region Access Class Type Display Name
        
        /// <summary>
        /// property - class type display name
        /// </summary>
        public virtual string ClassTypeDisplayName
        {
            get 
            {
                // The fallback is built from Name, not from ClassType. With Name "Line" this also
                // yields "*Line".
                if (m_localClassTypeName.LocalText.Length == 0) 
                    m_localClassTypeName.LocalText = "*" + Name; 

                return m_localClassTypeName.LocalText;
            }
			set	{	m_localClassTypeName.LocalText = value;	}
        }
        #endregion

        #region Access Class Type Description

        /// <summary>
        /// property - class type description
        /// </summary>
        public virtual string ClassTypeDescription
        {
            get
            {
                // The fallback chains through ClassTypeDisplayName. With Name "Line" and neither
                // text set, the result is "**Line", and both fallbacks are stored.
                if (m_localDescription.LocalText.Length == 0)
                    m_localDescription.LocalText = "*" + ClassTypeDisplayName;
        
                return m_localDescription.LocalText;
            }
            set {m_localDescription.LocalText = value;}
        }
        #endregion

        #region Access Class Type

        /// <summary>
        /// property - class type
        /// </summary>
        public virtual Type ClassType
        {
            get {return m_classType;}
            set {m_classType = value;}
        }
        #endregion

        #region Access Target Object

        /// <summary>
        /// property - target object
        /// </summary>
        public virtual object TargetObject
        {
            get {return m_obj;}
            set {m_obj = value;}
        }
        #endregion

        #region Access Parent
        /// <summary>
        /// Read-only; it changes only through initialize(parent) or the constructors that call it.
        /// </summary>
        public IObjectProperties Parent
        {
            get {return m_parent;}
        }
        #endregion

        #region Access Property Descriptors

        /// <summary>
        /// Accessor for the list of IPropertyDescriptors associated with this
        /// instance
        /// </summary>
        public ArrayList PropertyDescriptors
        {
            // The list is shared by reference. SimplePropertyProvider assigns one ArrayList to
            // both of its object properties, so changing it through one affects the other.
            get {return m_properties;}
            set {m_properties = value;}
        }
        #endregion

        #region Collect Operations

        /// <summary>
        /// Collects the property descriptors and values associated with this
        /// instance of this class
        /// </summary>
        /// <returns>true</returns>
        public virtual bool collectProperties()
        {
            // The descriptor step returns nothing, so the result reflects value collection only.
            collectPropertyDescriptors();
            return this.collectValues();
        }

        /// <summary>
        /// Collects the values this object possesses for the properties
        /// defined by the IPropertyDescriptors that are in our collection of
        /// IPropertyDescriptors
        /// </summary>
        /// <returns>bool - indicating complete success or failure</returns>
        public virtual bool collectValues()
        {
            bool rc = true;
            
            // Clearing first keeps values from an earlier collection from surviving. Descriptors
            // must already be collected: a null m_properties throws in the loop below.
            m_propValues.Clear();

            object propValue;
            foreach (IPropertyDescriptor pd in m_properties)
            {
                try
                {
                    propValue = pd.getValue(TargetObject);
                    // A descriptor whose getValue throws gets no entry, and a later getRawValue
                    // returns null for it, the same as a real null value. A descriptor listed
                    // twice makes the second Add throw ArgumentException; that is caught and
                    // returns false, and the first value is kept.
                    m_propValues.Add(pd, propValue);
                }
                catch (Exception)
                {
                    rc = false;
                }
            }

            return rc;
        }
        #endregion

       #region Property Descriptor/Value Access

        #region Access Property Value

        /// <summary>
        /// Gets the property value for a given IPropertyDescriptor
        /// </summary>
        /// <param name="propDesc">The IPropertyDescriptor associated with the requested property value</param>
        /// <returns>An object representing the property value.  If the value is null, null is returned</returns>
        public virtual object getValue(IPropertyDescriptor propDesc)
        {
            return PropertyUtilities.getConvertedValue(getRawValue(propDesc));
        }
 
        public virtual object getRawValue(IPropertyDescriptor propDesc)
        {
            // HybridDictionary returns null for a missing key rather than throwing, so an
            // uncollected descriptor reads as null.
            return m_propValues[propDesc];
        }
        #endregion

        #region Access Formatted Property Value

        /// <summary>
        /// Gets the formatted property value for a given IPropertyDescriptor
        /// </summary>
        /// <param name="propDesc">The IPropertyDescriptor associated with the requested property value</param>
        /// <returns>A formatted string representing the property value</returns>
        public virtual string getFormattedValue(IPropertyDescriptor propDesc)
        {
            object value = getValue(propDesc);
            // A null value formats as an empty string, never as text such as "null".
            return value != null ? value.ToString() : string.Empty;
        }


        /// <summary>
        /// Answers if the object represented by this instance is NULL
        /// </summary>
        /// <returns>bool - true if the target object is null, false otherwise</returns>
        public virtual bool isObjectNull()
        {
            return m_obj == null;
        }
        #endregion

        #region Access Property Values

        /// <summary>
        /// Accessor for the values of the properties we possess.
        /// </summary>
        /// <returns>A dictionary of stored properties and their values</returns>
        public virtual HybridDictionary PropertyValues
        {
            get {return m_propValues;}
        }
        #endregion

        #region Property Value Analysis

        /// <summary>
        /// Determines if a value is NULL, an enum, a system type, or an
        /// object with an addition member - used to determine if the value
        /// associated with a property is requires complex handling
        /// </summary>
        /// <returns>bool - true if the value is neither null, an enum nor a system type, false otherwise</returns>
        public static bool isValueComplex(object value)
        {
            // Null, enums and the types PropertyUtilities.isSystemType accepts count as simple.
            // Every other runtime type is complex. For example, a boxed int is simple if
            // isSystemType accepts System types, while a user class is complex.
            if (value != null)
            {
                Type valueType = value.GetType();
                if (!valueType.IsEnum && !PropertyUtilities.isSystemType(valueType))
                    return true;
            }

            return false;
        }
        #endregion

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Implementations fill m_properties; collectValues then iterates that list.
        /// </summary>
        public abstract void collectPropertyDescriptors();
        #endregion
    }

    //
    // _GSimpleObjectProperties
    //

    /// <summary>
    /// This is the base class for representing the properties of a
    /// single object.  The name and description of the target object
    /// are based on the name of the class this object properties instance
    /// is going to manage as well as provide the description of the set
    /// of properties collected.  Most implementations of <see cref="SimpleObjectProperties"/>
    /// should derived from this class rather that derive from the parent
    /// class.
    /// </summary>
    /// <typeparam name="TTYPE">The type this object properties instance is going to describe</typeparam>
    /// <seealso cref="SimpleObjectProperties"/>
    /// <seealso cref="SimplePropertyProvider"/>
    /// <seealso cref="_GSimplePropertyProvider"/>
    /// <seealso cref="_GSimpleObjectProperties"/>
    /// <seealso cref="SimplePropertyDescriptor"/>
    /// <seealso cref="_GSimplePropertyDescriptor"/>
    /// <seealso cref="ConditionalPropertyDescriptor"/>
    /// <seealso cref="_GConditionalPropertyDescriptor"/>
    /// <seealso cref="_GCOMPropertyDescriptor"/>
    public abstract class _GSimpleObjectProperties<TTYPE> : SimpleObjectProperties
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
		public _GSimpleObjectProperties()
		{
            // Called after the base constructor. Because this constructor has no parent,
            // useParentName has no effect on this path. The virtual calls inside initialize run
            // before the derived constructor body.
            initialize();
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">An object</param>
        public _GSimpleObjectProperties(object obj) : base(obj)
        {
            initialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj">An object</param>
        /// <param name="parent">An object properties parent</param>
        public _GSimpleObjectProperties(object obj, IObjectProperties parent) : base(obj, parent)
        {
            // The base constructor has already stored the parent, so useParentName can take the
            // parent's display name here.
            initialize();
        }
        #endregion

        /// <summary>
        /// This provides an alternative to providing the display name in the
        /// derived class.  If the derived class overrides this so that the return
        /// value is true then the parent object properties instance's display name
        /// is used if it is non-null. 
        /// </summary>
        /// <returns>bool - false (default behaviour)</returns>
        protected virtual bool useParentName()
        {
            return false;
        }
    
        #region Initialize
        /// <summary>
        /// Initialize this instance's description components from the derived class
        /// </summary>
        private void initialize()
        {
            // This overwrites any Name set earlier with the short type name, without its
            // namespace. For TTYPE Line, Name becomes "Line".
            ClassType = typeof(TTYPE);

            Name = ClassType.Name;

            // Objects created through a parameterless constructor and initialized later, as
            // _GSimplePropertyProvider does, have no Parent at this point, so this branch is not
            // taken for them.
            if (useParentName() && Parent != null)
            {
                DisplayName = Parent.DisplayName;
            }
            else
            {
                // If getLocalString returns an empty string, the DisplayName getter later falls
                // back to "*" + Name.
                DisplayName = getLocalString();
            }
        }
        #endregion

        /// <summary>
        /// Collects all of the <see cref="IPropertyDescriptor"/>s associated
        /// with the type defined by this instance.
        /// </summary>
        public override void collectPropertyDescriptors()
        {
            // Descriptors are built at most once. A later change of TargetObject does not rebuild
            // them; setting PropertyDescriptors to null does.
            if (m_properties != null)
                return;

            m_properties = new System.Collections.ArrayList();

            // With no target the list stays empty but non-null, so the check above stops any
            // rebuild once a target is assigned.
            if (TargetObject == null)
                return;

            addPropertyDescriptors();
        }

        #region Abstract
        /// <summary>
        /// Answers the string to use for the name of the target object 
        /// represented by an instance of the derived class
        /// </summary>
        protected abstract string getLocalString();

        /// <summary>
        /// Adds all of the <see cref="IPropertyDescriptor"/>s associated
        /// with the type defined by this instance.  This is done from the
        /// derived class.
        /// </summary>
        protected abstract void addPropertyDescriptors();
        #endregion
    }
}
