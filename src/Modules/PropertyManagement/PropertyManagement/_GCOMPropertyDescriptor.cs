/*
 * Reads property values of AutoCAD database objects through their COM automation objects, compares
 * two objects through reflection, and creates providers for one target type. The descriptor
 * registers itself as its own value provider. A value request casts the object to TTYPE, takes its
 * AcadObject and reads the named property by late binding. The generic provider decides
 * equivalence from null state and type first, then from op_Equality, then from Equals. The factory
 * returns null unless at least one object has exactly the target type, and otherwise builds the
 * provider from the two objects and the parent.
 */
using System;
using System.Reflection;

using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.RalteLix.PropertyManagement
{
    #region Interop Based Property Descriptors

    //
    // _GCOMPropertyDescriptor
    //
    public class _GCOMPropertyDescriptor<TTYPE, TINTEROPTYPE> : SimplePropertyDescriptor, IPropertyValueProvider
        where TTYPE : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        /// <summary>
        /// Name of the COM property read by late binding; it also becomes the descriptor's Name.
        /// </summary>
        private string m_prop;
        /// <summary>
        /// When true, getPropertyValue returns null instead of rethrowing a failure; it stays false
        /// unless a constructor taking ignoreExceptions sets it.
        /// </summary>
        private bool   m_ignoreExceptions;

        /// <summary>
        /// Chains to the two-argument constructor for the names, then adds units and editor, so
        /// exceptions are rethrown by default.
        /// </summary>
        public _GCOMPropertyDescriptor(string                    property, 
                                       LocalizableString         locName, 
                                       BuiltinType               units, 
                                       UserInterfaceEditorType   editor) : this(property, locName)
        {
            UnitType = units;
            // The editor is stored as the enum member's name string, not as its numeric value.
            EditorType = Enum.GetName(typeof(UserInterfaceEditorType), editor);
        }

        public _GCOMPropertyDescriptor(string                    property, 
                                       LocalizableString         locName, 
                                       BuiltinType               units, 
                                       UserInterfaceEditorType   editor,
                                       bool                      ignoreExceptions) : this(property, locName)
        {
            UnitType = units;
            EditorType = Enum.GetName(typeof(UserInterfaceEditorType), editor);

            m_ignoreExceptions = ignoreExceptions;
        }

        public _GCOMPropertyDescriptor(string property, LocalizableString locName)
        {
            m_prop = property;

            // Registers this instance as the value provider, which is why the class also
            // implements IPropertyValueProvider.
            ValueProvider = this;

            Name        = m_prop;
            DisplayName = locName.LocalText;
            // The description falls back to the localized display name.
            Description = DisplayName;
        }

        public _GCOMPropertyDescriptor(string property, LocalizableString locName, bool ignoreExceptions)
        {
            m_prop = property;

            ValueProvider = this;

            Name        = m_prop;
            DisplayName = locName.LocalText;
            Description = DisplayName;

            m_ignoreExceptions = ignoreExceptions;
        }

        private _GCOMPropertyDescriptor()
        {
        }

        public virtual object getPropertyValue(object obj)
        {
            // Null or any object that is not a TTYPE yields null without touching COM.
            if (obj is TTYPE == false)
                return null;

            try
            {
                TTYPE tObj = (TTYPE)obj;
                // The COM wrapper is cast to IAcadObject; a failing cast or property read lands in
                // the catch below.
                return getValueInterop((IAcadObject)tObj.AcadObject);
            }
            catch (Exception)
            {
                // Rethrown unless failures are to be ignored, in which case control falls through
                // to return null.
                if (!m_ignoreExceptions)
                    throw;
            }

            return null;
        }

        protected virtual object getValueInterop(IAcadObject acadObj)
        {       
            // The property name is not checked at construction, so a wrong name fails only when a
            // value is first read.
            return acadObj.GetType().InvokeMember(Property, 
                                                  BindingFlags.GetProperty,
                                                  null, 
                                                  acadObj, 
                                                  null);
        }

        public Type supportedClassType()
        {
            return typeof(TTYPE);
        }

        public string Property
        {
            get {return m_prop;}
        }
    }

    #endregion

    #region Interop Based Property Provider

    //
    // _GGenericPropertyProvider
    //
	public class _GGenericPropertyProvider<TOBJECT> : GenericPropertyProvider
	{
		private _GGenericPropertyProvider()
		{
		}

        public _GGenericPropertyProvider(object obj1, object obj2, IPropertyProvider parentProvider) 
                                : base(obj1, obj2, parentProvider)
        {
        }

        public override bool arePropertiesEquivalent()
        {
            object obj1 = objectAt(0);
            object obj2 = objectAt(1);

            // Both null counts as equivalent; exactly one null counts as different.
            if (obj1 == null && obj2 == null)
                return true;

            if (obj1 == null || obj2 == null)
                return false;

            // Both objects must be TOBJECT instances before the reflective comparison is
            // attempted.
            if (obj1 is TOBJECT == false)
                return false;

            if (obj2 is TOBJECT == false)
                return false;

            TOBJECT tObj1 = (TOBJECT)obj1;
            TOBJECT tObj2 = (TOBJECT)obj2;

            try
            {
                // Looks up op_Equality on the runtime type. Only MissingMethodException is caught,
                // so a type without the operator falls through to Equals, while any other
                // exception propagates.
                return (bool)tObj1.GetType().InvokeMember("op_Equality", 
                                                          BindingFlags.InvokeMethod, 
                                                          null, 
                                                          tObj1, 
                                                          new object[2]{tObj1, tObj2});
            }
            catch (MissingMethodException)
            {
            }

            try
            {
                // Equals is declared on System.Object, so this lookup normally resolves.
                return (bool)tObj1.GetType().InvokeMember("Equals", 
                                                          BindingFlags.InvokeMethod, 
                                                          null, 
                                                          tObj1, 
                                                          new object[1]{tObj2});
            }
            catch (MissingMethodException)
            {
            }

            // Reached only when neither equality member could be found.
            return false;
        }
	}

    //
    // _GPropertyProviderFactory
    //
    public abstract class _GPropertyProviderFactory<TPROVIDERTYPE, TOBJTYPE> : IPropertyProviderFactory
    {
        PropertyCollectionBehaviorType m_behavior;

        protected _GPropertyProviderFactory()
        {
            // Append is the default collection behavior.
            m_behavior = PropertyCollectionBehaviorType.Append;
        }

        protected _GPropertyProviderFactory(PropertyCollectionBehaviorType behavior)
        {
            m_behavior = behavior;
        }

        public virtual IPropertyProvider createProvider(object      object1, 
                                                        object      object2, 
                                                        IPropertyProvider parent)
        {
            // With no objects at all there is nothing to describe, so no provider is created.
            if (object1 == null && object2 == null)
                return null;

            // isValid here requires an exact type match. At least one object must pass; the other
            // may be any object or null.
            if (!isValid(object1) && !isValid(object2))
                return null;
            
            object[] args = new object[]{object1, object2, parent};

            IPropertyProvider provider = null;
            try
            {
                // The constructor is chosen by argument types. A null argument matches any
                // reference parameter. If no constructor fits, MissingMethodException, a
                // MissingMemberException, is caught and null is returned; "as" also yields null
                // for a type that is not an IPropertyProvider.
                provider = Activator.CreateInstance(typeof(TPROVIDERTYPE), args) as IPropertyProvider;
            }
            catch (MissingMemberException)
            {
            }

            return provider;
        }

        public virtual PropertyCollectionBehaviorType Behavior
        {
            get {return m_behavior;}
        }

        public virtual System.Collections.ArrayList SupportedTypes
        {
            get
            {
                // A new one-element list is built on each access, so callers may modify it without
                // affecting the factory.
                System.Collections.ArrayList types = new System.Collections.ArrayList();
                types.Add(typeof(TOBJTYPE));
                return types;
            }
        }

        protected virtual bool isValid(object obj)
        {
            // Derived factories can override this to pass true and accept subclasses of TOBJTYPE.
            return isValid(obj, false);
        }

        protected bool isValid(object obj, bool supportSubclasses)
        {
            if (obj != null)
            {
                // An exact type match passes at once; an object whose type derives from TOBJTYPE
                // passes only when supportSubclasses is true.
                if (obj.GetType() == typeof(TOBJTYPE))
                    return true;

                if (supportSubclasses)
                    return obj.GetType().IsSubclassOf(typeof(TOBJTYPE));
            }

            return false;
        }
    }
    #endregion
}
