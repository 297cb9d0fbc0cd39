using System;
using System.Collections;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// This is the abstract base class for supporting an <see cref="IPropertyProvider"/>.
    /// In this case the implementation is specialized for dealing with two objects.
    /// To provide an implementation of this class required overriding several methods,
    /// while familiarity with the other classes defining the Property Management API
    /// will be extremely helpful when implementing classes derived from this class.
    /// <seealso cref="SimplePropertyProvider"/>
    /// <seealso cref="_GSimplePropertyProvider"/>
    /// <seealso cref="SimpleObjectProperties"/>
    /// <seealso cref="_GSimpleObjectProperties"/>
    /// <seealso cref="SimplePropertyDescriptor"/>
    /// <seealso cref="_GSimplePropertyDescriptor"/>
    /// <seealso cref="ConditionalPropertyDescriptor"/>
    /// <seealso cref="_GConditionalPropertyDescriptor"/>
    /// <seealso cref="_GCOMPropertyDescriptor"/>
    /// </summary>
    public abstract class SimplePropertyProvider : IPropertyProvider
    {
        #region Object Index

        /// <summary>
        /// Enum defining the element indexes for our 2 objects members
        /// </summary>
        public enum ObjectIndex
        {
            /// <summary>The first target object</summary>
            TargetObjectIndex1,
            /// <summary>The second target object</summary>
            TargetObjectIndex2
        }
        #endregion

        #region Object Properties

        /// <summary>
        /// The object properties of the first target object
        /// </summary>
        protected SimpleObjectProperties m_objProps1;

        /// <summary>
        /// The object properties of the second target object
        /// </summary>
        protected SimpleObjectProperties m_objProps2;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor -- used when defining a COM callable wrapper.
        /// Typically, there will be no need to derived a class from
        /// <code>SimplePropertyProvider</code> when building a COM callable
        /// wrapper.
        /// </summary>
        protected SimplePropertyProvider()
        {
        }

        /// <summary>
        /// Constructor.  This sets the parent provider.
        /// </summary>
        /// <param name="parentProvider">The parent provider</param>
        protected SimplePropertyProvider(IPropertyProvider parentProvider)
        {
            // Assigning through the property also copies the parent's comparison and null-handling
            // flags into this provider.
            ParentProvider = parentProvider;
        }
        #endregion

        #region various accessors

        #region Name
        private string m_name = String.Empty;

        /// <summary>
        /// Accessor for the name of this instance.  If the internal (object)
        /// property name is empty then the value of this name is used as the
        /// name of the object.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                // Only empty names are filled in, so a name an object properties instance already
                // has is never overwritten. While the object properties fields are still null,
                // nothing is propagated.
                if (m_objProps1 != null && m_objProps1.Name == String.Empty)
                    m_objProps1.Name = value;

                if (m_objProps2 != null && m_objProps2.Name == String.Empty)
                    m_objProps2.Name = value;
            }
        }
        #endregion

        #region Display Name
        private LocalizableString m_localName = new LocalizableString();

        /// <summary>
        /// Accessor for the display name for this instance.
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                return m_localName.LocalText;
            }
            set
            {
                m_localName.LocalText = value;
                // This propagates only into object properties whose display name reads as empty;
                // others keep their own.
                if (m_objProps1 != null && m_objProps1.DisplayName == String.Empty)
                    m_objProps1.DisplayName = value;

                if (m_objProps2 != null && m_objProps2.DisplayName == String.Empty)
                    m_objProps2.DisplayName = value;
            }
        }
        #endregion

        #region Description
        private LocalizableString m_localDescription = new LocalizableString();

        /// <summary>
        /// Accessor for the description for this instance.
        /// </summary>
        public virtual string Description
        {
            get
            {
                return m_localDescription.LocalText;
            }
            set
            {
                m_localDescription.LocalText = value;
            }
        }
        #endregion

        #region ClassTypeName/ClassTypeDisplayName
        /// <summary>
        /// Accessor for the class type name for this instance.
        /// (I.E. for an entity - AcDbEntity)
        /// </summary>
        public string ClassTypeName
        {
            get
            {
                // Throws NullReferenceException until ClassType is set. _GSimplePropertyProvider
                // sets it during construction.
                return ClassType.FullName;
            }
        }

        /// <summary>
        /// Accessor for the class type display name for this instance.
        /// (I.E. for an entity - Entity)
        /// </summary>
        public string ClassTypeDisplayName
        {
            get
            {
                return ClassType.Name;
            }
        }
        #endregion

        #region Class Type
    
        System.Type m_classType;

        /// <summary>
        /// Accessor for the class type (System.Type) associated
        /// with this instance.
        /// </summary>
        public virtual Type ClassType
        {
            get { return m_classType; }
            set { m_classType = value; }
        }
        #endregion

        #region Behavior
        /// <summary>
        /// Append is the default until a derived class or caller changes it.
        /// </summary>
        PropertyCollectionBehaviorType m_behavior = PropertyCollectionBehaviorType.Append;

        /// <summary>
        /// Accessor for the behavior type associated with this instance
        /// </summary>
        public virtual PropertyCollectionBehaviorType Behavior
        {
            get {return m_behavior;}
            set {m_behavior = value;}
        }
        #endregion

        #region AllowNullObjects

        bool m_allowNullObjects = true;

        /// <summary>
        /// Accessor for to determine/specify if null objects are allowed.
        /// An example of an allowed null object would be un-cloned wblock.
        /// It's connected, but there's a new version that isn't cloned.
        /// The connection will appear as NULL.
        /// </summary>
        public virtual bool AllowNullObjects
        {
             get {return m_allowNullObjects;}
             set
             {
                 // The value is pushed to both object properties that exist. Object properties
                 // created later receive it through transferCommonProperties or from their parent.
                 m_allowNullObjects = value;
                 if ( m_objProps1 != null )
                     m_objProps1.AllowNullObjects = m_allowNullObjects;

                 if ( m_objProps2 != null )
                     m_objProps2.AllowNullObjects = m_allowNullObjects;
             }
        }
        #endregion

        #region ComparablePropertiesOnly

        private bool m_comparablePropertiesOnly;

        /// <summary>
        /// Accessor for to determine/specify the property set is 
        /// limited to comparable properties.
        /// </summary>
        public virtual bool ComparablePropertiesOnly
        {
            get {return m_comparablePropertiesOnly;}
             set
             {
                 m_comparablePropertiesOnly = value;
                 if (m_objProps1 != null)
                     m_objProps1.ComparablePropertiesOnly = m_comparablePropertiesOnly;

                 if (m_objProps2 != null)
                     m_objProps2.ComparablePropertiesOnly = m_comparablePropertiesOnly;
             }
        }
        #endregion

        #region DifferencesOnly
        
        bool m_differencesOnly;

        /// <summary>
        /// Accessor for to determine/specify whether the comparison is only interested in differences.
        /// </summary>
        public virtual bool DifferencesOnly
        {
            get {return m_differencesOnly;}
            set {m_differencesOnly = value;}
        }
        #endregion

        #region ExactClassTypeEquivalence
        bool m_exactEquivalence;

        /// <summary>
        /// Accessor for to determine/specify if the "exact" class type of two
        /// types being compared must be equivalent.  Default is set to false, so
        /// if there are two types that are not exactly the same as denoted by the
        /// system provided class type (i.e. AcDbEntity and AcDbBlockReference) but
        /// have compatible property sets the determination of an equivalent object
        /// properties set is made.  
        /// </summary>
        public virtual bool ExactClassTypeEquivalence
        {
            get {return m_exactEquivalence;}
            set {m_exactEquivalence = value;}
        }
        #endregion

        #region ObjectCount
        /// <summary>
        /// Accessor for the count of objects being managed by an
        /// instance of this class.
        /// </summary>
        public virtual int ObjectCount
        {
            // Fixed at two, matching the two values of ObjectIndex.
            get {return 2;}
        }
        #endregion

        #region PropertyDescriptors
        /// <summary>
        /// Accessor for the collection of property descriptors managed by
        /// an instance of this class.
        /// </summary>
        public virtual ArrayList PropertyDescriptors
        {
            // This needs objectProperties() to return an instance. With AllowNullObjects false and
            // either target null it returns null, and this accessor then throws
            // NullReferenceException.
            get {return objectProperties().PropertyDescriptors;}
        }
        #endregion

        #region ParentProvider

        IPropertyProvider m_parentProvider;

        /// <summary>
        /// Accessor for the parent property provider.  This allows for
        /// hierarchical representations.  When setting the value the
        /// allowNulObjects, ComparablePropertiesOnly, DifferencesOnly,
        /// and ExactClassTypeEquivalence members are set based on the
        /// values of the parent provider's properties.
        /// </summary>
        public IPropertyProvider ParentProvider
        {
            get {return m_parentProvider;}
            set
            {
                m_parentProvider = value;
                // The flags are copied once, when the parent is assigned. AllowNullObjects and
                // ComparablePropertiesOnly go through their setters, so existing object properties
                // receive them as well.
                if (m_parentProvider != null)
                {
                    ExactClassTypeEquivalence  = m_parentProvider.ExactClassTypeEquivalence;
                    DifferencesOnly            = m_parentProvider.DifferencesOnly;
                    AllowNullObjects           = m_parentProvider.AllowNullObjects;
                    ComparablePropertiesOnly   = m_parentProvider.ComparablePropertiesOnly;
                }
            }
        }
        #endregion
        #endregion

        #region Collect Operations

        /// <summary>
        /// This methods collects both the property descriptors and values for
        /// the target objects being managed by the properties this instance
        /// manages.
        /// </summary>
        /// <returns>bool - success/failure indicator</returns>
        public virtual bool collectProperties()
        {
            // Short-circuit: values are collected only if descriptor collection reports success.
            return collectPropertyDescriptors() && this.collectValues();
        }

        /// <summary>
        /// This method returns the object stored in this instance's collection
        /// at the specified index.
        /// </summary>
        /// <param name="index">The index of the element to retrieve</param>
        /// <returns>The element at the specified index</returns>
        public virtual object objectAt(int index)
        {
            // Any int can be cast to the enum. Only 0 and 1 pass; every other value throws
            // ArgumentException. m_objProps1 and m_objProps2 must exist.
            switch ((ObjectIndex)index)
            {
            case ObjectIndex.TargetObjectIndex1:
                return m_objProps1.TargetObject;

            case ObjectIndex.TargetObjectIndex2:
                return m_objProps2.TargetObject;

            default:
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// This method determines the index of a given object
        /// </summary>
        /// <param name="obj">The object to find</param>
        /// <returns>The index of the given object</returns>
        public virtual int indexOf(object obj)
        {
            // This is a reference comparison on object. The first match wins, so when both targets
            // are the same instance the result is 0. A null argument matches a null target. A
            // boxed value type matches only the very same box.
            if (obj == m_objProps1.TargetObject)
                return 0;

            if (obj == m_objProps2.TargetObject)
                return 1;

            return -1;
        }

        /// <summary>
        /// Accessor for the <see cref="IObjectProperties"/> instance stored at
        /// the specified index.
        /// </summary>
        /// <param name="index">The index of the owned <see cref="IObjectProperties"/>
        /// instance to retrieve.</param>
        /// <returns>The specified element.</returns>
        public virtual IObjectProperties objectPropertiesAt(int index)
        {
            // The int is routed to the enum overload, so the same 0/1 rule applies.
            return objectPropertiesAt((ObjectIndex)index);
        }

        /// <summary>
        /// This methods asks the object maintained by this instance for
        /// its collection of <see cref="IPropertyDescriptor"/>s.  If there
        /// are no properties returned or there are no 
        /// <see cref="IPropertyDescriptor"/>s in the collection, then a
        /// collection of default properties is fabricated and returned.
        /// </summary>
        /// <returns>Returns true if property descriptors were collected. Otherwise, false.</returns>
        public virtual bool collectPropertyDescriptors()
        {
            // Only the first side is checked. Both sides always end up holding the same list
            // instance, so a non-null list here implies the second side has it too.
            if (m_objProps1.PropertyDescriptors != null)
                return true;

            // Descriptors come from whichever side has a target, then the same ArrayList is shared
            // with the other side. When both targets are null, the second side builds the list;
            // for _GSimpleObjectProperties that list is empty.
            if (m_objProps1.TargetObject != null)
            {
                m_objProps1.collectPropertyDescriptors();
                m_objProps2.PropertyDescriptors = m_objProps1.PropertyDescriptors;
            }
            else
            {
                m_objProps2.collectPropertyDescriptors();
                m_objProps1.PropertyDescriptors = m_objProps2.PropertyDescriptors;
            }
            return true;
        }


        /// <summary>
        /// This method determines whether or not two objects have
        /// equivalent properties.
        /// </summary>
        /// <returns>If the two objects have the same property values returns true.
        /// Otherwise, false.</returns>
        public virtual bool arePropertiesEquivalent()
        {
            return impArePropertiesEquivalent(m_objProps1.TargetObject, m_objProps2.TargetObject);
        }

        /// <summary>
        /// This method collects the property values of the two objects managed 
        /// by this instance.
        /// </summary>
        /// <returns>true on success; otherwise, false.</returns>
        public virtual bool collectValues()
        {
            return collectValues(m_objProps1.TargetObject, m_objProps2.TargetObject);
        }

        /// <summary>
        /// This methods determines if the property descriptor is valid for
        /// a comparison.
        /// </summary>
        /// <param name="propDesc">Property descriptor</param>
        /// <returns>true if the property descriptor is valid for the comparison;
        /// otherwise, false.</returns>
        public virtual bool isValidForCompare(IPropertyDescriptor propDesc)
        {
            // This checks membership in the shared descriptor list, using ArrayList.Contains and
            // so Equals on the descriptors.
            return (m_objProps1.PropertyDescriptors.Contains(propDesc));
        }
        #endregion

        #region LocalName / LocalDescription

        /// <summary>
        /// Accessor for the localized name for this instance.
        /// </summary>
        public virtual LocalizableString LocalName
        {
            // Replacing this object also replaces what DisplayName reads and writes. It is not
            // pushed into the object properties.
            get {return m_localName;}
            set {m_localName = value;}
        }

        /// <summary>
        /// Accessor for the localized description for this instance
        /// </summary>
        public virtual LocalizableString LocalDescription
        {
            get {return m_localDescription;}
            set {m_localDescription = value;}
        }
        #endregion

        /// <summary>
        /// This method returns the valid <see cref="IObjectProperties"/> 
        /// instance held by this <see cref="IPropertyProvider"/> instance.
        /// The determination as to which <see cref="IObjectProperties"/> 
        /// instance "IsValidForCompare" is based on any object 
        /// not being null OR a NULL object being allowed.
        /// </summary>
        /// <returns>The <code>IObjectProperties</code> object for this 
        /// <code>IPropertyProvider</code> instance.</returns>
        public virtual IObjectProperties objectProperties()
        {
            // With null objects disallowed, a missing target on either side yields null, and
            // callers must handle that. Otherwise the first side wins whenever its target exists,
            // and the second side is returned even when its target is also null.
            if (AllowNullObjects == false && areObjectsNull() == true)
                return null;
            
            if (m_objProps1.TargetObject != null)
                return m_objProps1;

            return m_objProps2;
        }

        /// <summary>
        /// This method determines if one of the object is null and the
        /// other is not.  This is used to find the case where one of the
        /// objects being compared is being altered -- I.E. added to or
        /// merged with another object.
        /// </summary>
        /// <returns>true if one of the two objects is null while the other is not; otherwise, false.</returns>
        public virtual bool areObjectsNull()
        {
            // True when at least one target is null, including when both are.
            return m_objProps1.TargetObject == null || m_objProps2.TargetObject == null;
        }

        /// <summary>
        /// This method returns the <see cref="IObjectProperties"/> instance
        /// associated with the object at the specified index.
        /// </summary>
        /// <param name="objIndex">The index of the objects whose associated <see cref="IObjectProperties"/> instance is being requested</param>
        /// <returns>The requested <code>IObjectProperties</code> object</returns>
        public virtual IObjectProperties objectPropertiesAt(ObjectIndex objIndex)
        {
            switch (objIndex)
            {
            case ObjectIndex.TargetObjectIndex1:
                return m_objProps1;

            case ObjectIndex.TargetObjectIndex2:
                return m_objProps2;

            default:
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// This methods returns the "root" object for a given object.
        /// An object may have part of a sub-object-model stored for a property
        /// value.  It's Property Provider may have a parent object.  This method
        /// can be used to give the current object index, walk up the hierarchy to
        /// the object that has a NULL parent.
        /// </summary>
        /// <param name="index">The root index</param>
        protected virtual object getRootObject(ObjectIndex index)
        {
            // Walks to the topmost provider, the one with no parent. The start is this, so
            // provider is never null when the loop exits. The hierarchy must have no cycle, or the
            // loop never ends.
            IPropertyProvider provider = this;
            while (provider != null)
            {
                if (provider.ParentProvider == null)
                    break;
                provider = provider.ParentProvider;
            }

            // The index keeps the same meaning at every level: index 0 is the first side of the
            // root as well.
            return provider.objectAt((int)index);
        }

        /// <summary>
        /// This method transfers common properties of the owned object properties
        /// instances to be equivalent to the common properties of this instance's
        /// properties.
        /// </summary>
        protected virtual void transferCommonProperties()
        {
            // This gives both object properties this provider's flags. It is used when there is no
            // parent whose object properties could supply them.
            if (m_objProps1 != null)
            {
                m_objProps1.AllowNullObjects = AllowNullObjects;
                m_objProps1.ComparablePropertiesOnly = ComparablePropertiesOnly;
            }

            if (m_objProps2 != null)
            {
                m_objProps2.AllowNullObjects = AllowNullObjects;
                m_objProps2.ComparablePropertiesOnly = ComparablePropertiesOnly;
            }
        }

        /// <summary>
        /// This method determines whether or not two objects have
        /// equivalent properties.
        /// </summary>
        /// <param name="obj1">The first object to be compared</param>
        /// <param name="obj2">The second object to be compared</param>
        /// <returns>If the two objects have the same property values returns true.
        /// Otherwise, false.</returns>
        protected bool impArePropertiesEquivalent(object obj1, object obj2)
        {
            bool ok = true;

            // If one of the objects being compared is null and the other isn't then they're not the same!
            if (isObjectNull(m_objProps1.TargetObject) ^ isObjectNull(m_objProps2.TargetObject))
                return false;

            if (!collectPropertyDescriptors())
                return false;

            // By this point both targets are null or both are non-null.
            IObjectProperties objProps = objectProperties();
            if (objProps.PropertyDescriptors != null && objProps.PropertyDescriptors.Count > 0)
            {
                object subObject1;
                object subObject2;
                foreach (IPropertyDescriptor propDesc in objProps.PropertyDescriptors)
                {
                    subObject1 = null;
                    subObject2 = null;

                    // For descriptors not used in comparison both values stay null, so the null
                    // checks below simply continue.
                    if (propDesc.UsedInCompare)
                    {
                        ok &= PropertyUtilities.getValue(obj1, propDesc, out subObject1);
                        ok &= PropertyUtilities.getValue(obj2, propDesc, out subObject2);

                        // Special case, if subObject1 is an IPropertyProvider, we can ask if it has the same properties as the object we are comparing...
                        if (subObject1 is IPropertyProvider && subObject2 == null)
                        {
                            IPropertyProvider provider = subObject1 as IPropertyProvider;
                            if (PropertyUtilities.exceptionlessArePropertiesEquivalent(provider))
                            {
                                // If they are the same then we can still handle this, and there is no difference.
                                continue;
                            }
                            else
                                return false;
                        }
                            

                        // Complex values are compared by a child provider that has this instance
                        // as parent. When no provider exists for the type, the property is skipped
                        // and treated as equal.
                        if (PropertyUtilities.isValueComplex(subObject1) || PropertyUtilities.isValueComplex(subObject2))
                        {
                            IPropertyProvider provider = getProvider(subObject1,
                                                                    subObject2,
                                                                    propDesc);

                            if (provider == null)
                                continue;

                            try
                            {
                                if (!PropertyUtilities.exceptionlessArePropertiesEquivalent(provider))
                                    return false;

                                // The objects are equivalent, we can just continue
                                subObject1 = null;
                                subObject2 = null;
                            }
                            finally
                            {
                                // The child provider is disposed even when the method returns
                                // false from inside the try.
                                PropertyUtilities.disposeOfObject(provider);
                            }
                        }
                    }

                    // Both null means equal. Exactly one null means different.
                    if (subObject1 == null)
                    {
                        if (subObject2 == null)
                        {
                            continue;
                        }
                        else
                            return false;
                    }
                    else if (subObject2 == null)
                        return false;

                    if (!PropertyUtilities.valuesAreEqual(subObject1, subObject2, propDesc))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method collect the property values of the specified 
        /// objects.
        /// </summary>
        /// <param name="obj1">One of the two objects being managed by this instance.</param>
        /// <param name="obj2">The other object being managed by this instance.</param>
        /// <returns>true on success; otherwise, false.</returns>
        protected bool collectValues(object obj1, object obj2)
        {
            bool ok = true;

            // Both dictionaries are cleared first. If objectProperties() returns null below, they
            // stay empty and the result is false.
            m_objProps1.PropertyValues.Clear();
            m_objProps2.PropertyValues.Clear();


            bool isObject1Null = isObjectNull(m_objProps1.TargetObject);
            bool isObject2Null = isObjectNull(m_objProps2.TargetObject);

            // Root nullness refers to the top of the provider hierarchy, not this nested pair. It
            // tells whether the whole root object is being added or removed.
            bool isRootObject1Null = isRootObjectNull(SimplePropertyProvider.ObjectIndex.TargetObjectIndex1);
            bool isRootObject2Null = isRootObjectNull(SimplePropertyProvider.ObjectIndex.TargetObjectIndex2);

            bool isEqual = true;

            IObjectProperties objProps = objectProperties();
            if (objProps == null)
                return false;

            foreach (IPropertyDescriptor pd in objProps.PropertyDescriptors)
            {
                isEqual = true;

                // With ComparablePropertiesOnly set, descriptors not used in comparison get no
                // entry in either dictionary.
                if (this.ComparablePropertiesOnly && pd.UsedInCompare == false)
                    continue;

                object value1;
                object value2;
                ok &= PropertyUtilities.getValue(obj1, pd, out value1);
                ok &= PropertyUtilities.getValue(obj2, pd, out value2);

                if (PropertyUtilities.isValueComplex(value1) || PropertyUtilities.isValueComplex(value2))
                {
                    IPropertyProvider provider = getProvider(value1,
                                                             value2,
                                                             pd);

                    // No provider for the value type means no entry in either dictionary for this
                    // descriptor.
                    if (provider == null)
                        continue;

                    isEqual = PropertyUtilities.exceptionlessArePropertiesEquivalent(provider);

                    // The child provider is stored as the first side's value, with null for the
                    // second. Its own properties are collected now so that the stored provider
                    // already holds them.
                    provider.collectProperties();

                    value1 = provider;
                    value2 = null;
                }
                else
                {
                    isEqual = PropertyUtilities.valuesAreEqual(value1,
                                                               value2,
                                                               pd);
                }

                // An entry is recorded when all properties are wanted, when the values differ, or
                // when exactly one root is null. For example, with DifferencesOnly true, equal
                // values and both roots present, the property is left out. With one root null,
                // even equal values are kept.
                if (!m_differencesOnly || !isEqual || (isRootObject1Null ^ isRootObject2Null))
                {
                    if (pd.CompareType == CompareType.Include_NoProperties)
                    {
                        // Only descriptors of type Include_NoProperties have their values
                        // rewritten, based on which roots exist and on equality.
                        PropertyUtilities.handleCompareState(isRootObject1Null == false,
                                                             isRootObject2Null == false,
                                                             isEqual,
                                                             ref value1,
                                                             ref value2);
                    }

                    // A descriptor listed twice makes HybridDictionary.Add throw
                    // ArgumentException. Nothing here catches it, so the exception propagates.
                    m_objProps1.PropertyValues.Add(pd, value1);
                    m_objProps2.PropertyValues.Add(pd, value2);
                }
            }
            return ok;
        }

        /// <summary>
        /// This method determines if the object at the specified index
        /// has a <code>NULL</code> object.  This method is helpful for
        /// determining whether or not an insertion or deletion is involved
        /// when comparing the two objects managed by this instance.
        /// </summary>
        /// <param name="index">The object to check for NULL</param>
        /// <returns>true if after retrieving the root object, the object is <code>null</code>; otherwise, false.</returns>
        protected bool isRootObjectNull(ObjectIndex index)
        {
            object obj = getRootObject(index);

            // Both a PMObjectId wrapper and a boxed ObjectId count as null when their id is the
            // null id, not only a null reference.
            if (obj is PMObjectId)
            {
                PMObjectId objId = (obj as PMObjectId);
                return objId.Id.IsNull;
            }

            if (obj is ObjectId)
                return ((ObjectId)obj).IsNull;

            return (obj == null);
        }

        /// <summary>
        /// Method to retrieve the property provider for a given sub-property.
        /// </summary>
        protected virtual IPropertyProvider getProvider(object subObject1, 
                                                        object subObject2, 
                                                        IPropertyDescriptor propDesc)
        {
            // A missing manager instance yields null, which callers treat as "skip this property".
            // This provider is passed as the parent of the new one.
            PropertyProviderManager providerManager = PropertyProviderManager.getInstance();
            if (providerManager != null)
            {
                return providerManager.createProvider(subObject1,
                                                      subObject2,
                                                      propDesc.Name,
                                                      propDesc.DisplayName,
                                                      this);
            }
            return null;
        }

        /// <summary>
        /// Answers if the object passed in is null or NullObjectId
        /// </summary>
        /// <param name="obj">Object being tested</param>
        /// <returns>If the passed in object is null returns true.
        /// If the ContainingType is Object and the Value (Cast to an ObjectId)
        /// is InvalidObjectId or InvalidSubentId, returns true. Otherwise, returns false.
        /// </returns>
        protected bool isObjectNull(object obj)
        {
           return PropertyUtilities.isObjectNull(obj);
        }


        /// <summary>
        /// This method determines whether or not two objects have
        /// equivalent properties.
        /// </summary>
        /// <param name="objId1">The first object to be compared</param>
        /// <param name="objId2">The second object to be compared</param>
        /// <returns>If the two objects have the same property values returns true.
        /// Otherwise, false.</returns>
        protected bool impArePropertiesEquivalentAsObjectIds(ObjectId objId1,
                                                             ObjectId objId2)
        {
            bool ok = true;

            // One transaction is started for each id's transaction manager. Both may belong to the
            // same database.
            TransactionManager tm1 = PropertyUtilities.getTransactionManager(objId1);
            TransactionManager tm2 = PropertyUtilities.getTransactionManager(objId2);

            Transaction transaction1 = PropertyUtilities.startTransaction(tm1);
            Transaction transaction2 = PropertyUtilities.startTransaction(tm2);

            DBObject obj1 = null;
            DBObject obj2 = null;

            try
            {
                obj1 = PropertyUtilities.getObject(objId1, tm1);
                obj2 = PropertyUtilities.getObject(objId2, tm2);

                ok = impArePropertiesEquivalent(obj1, obj2);

                // Transactions end in the reverse order they started. When both ids share one
                // transaction manager, the second, inner transaction must end before the first.
                PropertyUtilities.commit(transaction2);
                PropertyUtilities.commit(transaction1);
            }
            catch (Exception)
            {
                // Both transactions are aborted before the exception is rethrown with its original
                // stack.
                PropertyUtilities.abort(transaction2);
                PropertyUtilities.abort(transaction1);
                throw;
            }
            finally
            {
                // Objects are disposed before their transactions, again second before first.
                PropertyUtilities.disposeOfObject(obj2);
                PropertyUtilities.disposeOfObject(obj1);
                PropertyUtilities.dispose(transaction2);
                PropertyUtilities.dispose(transaction1);
            }

            return ok;
        }

        /// <summary>
        /// This method collect the property values of the object ID's stored 
        /// in this instance.
        /// </summary>
        /// <returns>true on success; otherwise, false.</returns>
        protected bool collectValuesAsObjectIds(ObjectId objId1, 
                                                ObjectId objId2)
        {
            // Starts false, but any failure inside the try is rethrown rather than returned.
            bool ok = false;

            TransactionManager tm1 = PropertyUtilities.getTransactionManager(objId1);
            TransactionManager tm2 = PropertyUtilities.getTransactionManager(objId2);

            Transaction transaction1 = PropertyUtilities.startTransaction(tm1);
            Transaction transaction2 = PropertyUtilities.startTransaction(tm2);

            DBObject obj1 = null;
            DBObject obj2 = null;

            try
            {
                obj1 = PropertyUtilities.getObject(objId1, tm1);
                obj2 = PropertyUtilities.getObject(objId2, tm2);

                // The shared value collection runs on the opened DBObjects instead of the ids.
                ok = collectValues(obj1, obj2);

                PropertyUtilities.commit(transaction2);
                PropertyUtilities.commit(transaction1);
            }
            catch (Exception)
            {
                PropertyUtilities.abort(transaction2);
                PropertyUtilities.abort(transaction1);
                throw;
            }
            finally
            {
                PropertyUtilities.disposeOfObject(obj2);
                PropertyUtilities.disposeOfObject(obj1);
                PropertyUtilities.dispose(transaction2);
                PropertyUtilities.dispose(transaction1);
            }

            return ok;
        }
    }

    /// <summary>
    /// This is the base class for a <see cref="SimplePropertyProvider"/>.  This
    /// class provides a simple implementation of the <see cref="SimplePropertyProvider"/>
    /// for a specified type.  The two objects being managed are represented by 
    /// <see cref="SimpleObjectProperties"/> derived from the property class
    /// passed in via the template argument.
    /// </summary>
    /// <typeparam name="TPROPERTIES">The derived property descriptor type</typeparam>
    /// <typeparam name="TTYPE">The target type this provider is going to provide information on</typeparam>
    /// <seealso cref="SimplePropertyProvider"/>
    /// <seealso cref="_GSimplePropertyProvider"/>
    /// <seealso cref="SimpleObjectProperties"/>
    /// <seealso cref="_GSimpleObjectProperties"/>
    /// <seealso cref="SimplePropertyDescriptor"/>
    /// <seealso cref="_GSimplePropertyDescriptor"/>
    /// <seealso cref="ConditionalPropertyDescriptor"/>
    /// <seealso cref="_GConditionalPropertyDescriptor"/>
    /// <seealso cref="_GCOMPropertyDescriptor"/>
    public abstract class  _GSimplePropertyProvider<TPROPERTIES, TTYPE> : SimplePropertyProvider where TPROPERTIES : SimpleObjectProperties, new()
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public _GSimplePropertyProvider()
        {
            // On this path m_objProps1 and m_objProps2 stay null. Members that read them throw
            // until object properties are created.
            initialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="supportsSubclassesForValidity">If true, subclasses of the target type
        /// are considered valid.  I.E. if the target type is Entity, and the object being
        /// asked about is a BlockReference derived from Entity, this class - if true - will
        /// determine that BlockReferences are valid for "doing business with".</param>
        public _GSimplePropertyProvider(bool supportsSubclassesForValidity)
        {
            SupportSubclassesForValidity = supportsSubclassesForValidity;
            initialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj1">An object to provide property information about</param>
        /// <param name="obj2">An object to provide property information about</param>
        /// <param name="parentProvider">The parent <see cref="IPropertyProvider"/> instance to this instance</param>
        public _GSimplePropertyProvider(object obj1, object obj2, IPropertyProvider parentProvider) 
                    : base(parentProvider)
        {
            // The base constructor has already copied the parent provider's flags. At that point
            // no object properties exist, so only this provider received them.
            initialize(obj1, obj2);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj1">An object to provide property information about</param>
        /// <param name="obj2">An object to provide property information about</param>
        /// <param name="parentProvider">The parent <see cref="IPropertyProvider"/> instance to this instance</param>
        /// <param name="supportsSubclassesForValidity">If true, subclasses of the target type
        /// are considered valid.  I.E. if the target type is Entity, and the object being
        /// asked about is a BlockReference derived from Entity, this class - if true - will
        /// determine that BlockReferences are valid for "doing business with".</param>
        /// <param name="useParentProviderForDisplayName">If true the display name is taken from the
        /// parent provider, and is used as the display name for this.</param>
        public _GSimplePropertyProvider(object obj1, 
                                        object obj2, 
                                        IPropertyProvider parentProvider, 
                                        bool supportsSubclassesForValidity,
                                        bool useParentProviderForDisplayName) 
                    : base(parentProvider)
        {
            SupportSubclassesForValidity = supportsSubclassesForValidity;
            initialize(obj1, obj2);

            // This runs after the object properties exist. It overwrites the display name from
            // getLocalString, and it reaches the object properties only where their display name
            // reads as empty.
            if (useParentProviderForDisplayName && parentProvider != null)
            {
                DisplayName = parentProvider.DisplayName;
            }
        }

        /// <summary>
        /// This method provides a way for derived types to provide a name
        /// other than the name provided by the RealDWG generated "AcDbClassTypeName"
        /// that is the result of <code>typeof(object).Name</code>.  This is
        /// useful when RealDWG people name their classes once including class
        /// and again with the class name unprefixed with "AcD???" in which case
		/// one client most likely wants to use the non-prefixed version as a name.
        /// </summary>
        /// <returns>The name to be associated with this provider's plug-in instance</returns>
        protected virtual string getName()
        {
            // The short type name, without namespace. For Line this is "Line".
            return typeof(TTYPE).Name;
        }
        #endregion

        #region Abstract
        /// <summary>
        /// Answers the string to use as the display name of this provider
        /// </summary>
        protected abstract string getLocalString();
        #endregion

        #region Initialize
        /// <summary>
        /// This method initializes this instance by stuffing its name, class type and 
        /// class type name with the associated values of the name of this class, the
        /// name of the template type and the name of the template type respectively.
        /// If you don't off a specific name (via name or the class type name strings in 
        /// the derived class) then there may be a name collision with whatever plug-ins
        /// the client has installed.
        /// </summary>
        private void initialize()
        {
            // These virtual calls run from the constructor, before the derived constructor body
            // has run.
            ClassType = typeof(TTYPE);
            Name = getName();
            DisplayName = getLocalString();
        }

        /// <summary>
        /// This method initializes the <see cref="SimpleObjectProperties"/> owned by
        /// this instance based on the instances passed in.
        /// </summary>
        /// <param name="obj1">An object to provide property information about</param>
        /// <param name="obj2">An object to provide property information about</param>
        private void initialize(object obj1, object obj2)
        {
            // Name and DisplayName are set before the object properties exist, so their setters
            // push nothing into them.
            this.initialize();
            if (ParentProvider != null)
            {
                // Each side is linked to the parent provider's object properties at the same index
                // and takes its flags from there. The parameterless constructor runs first, so
                // TPROPERTIES.initialize() sees no parent.
                m_objProps1 = Activator.CreateInstance<TPROPERTIES>();
                m_objProps1.initialize(obj1, ParentProvider.objectPropertiesAt(0));

                m_objProps2 = Activator.CreateInstance<TPROPERTIES>();
                m_objProps2.initialize(obj2, ParentProvider.objectPropertiesAt(1));
            }
            else
            {
                m_objProps1 = Activator.CreateInstance<TPROPERTIES>();
                m_objProps1.initialize(obj1);

                m_objProps2 = Activator.CreateInstance<TPROPERTIES>();
                m_objProps2.initialize(obj2);

                // Without a parent, both sides take this provider's own flags, which default to
                // true and false unless changed.
                transferCommonProperties();
            }
        }
        #endregion

        private bool m_supportSubclasses;

        #region SupportSubclassesForValidity
        /// <summary>
        /// Accessor for the SupportSubclassesForValidity member
        /// </summary>
        protected bool SupportSubclassesForValidity
        {
            get {return m_supportSubclasses;}
            set {m_supportSubclasses = value;}
        }
        #endregion

        #region Access supportsType
        
        /// <summary>
        /// Determines if the specified type is supported by this instance.
        /// </summary>
        public virtual bool supportsType(Type type)
        {
            // if we don't support a specific set of subclasses time to see if other derived objects are supported...
            if (this.SupportSubclassesForValidity)
            {
                // is the passed in type derived from our supported type...
                return type == typeof(TTYPE) || type.IsSubclassOf(typeof(TTYPE));
            }
            else
                return(type == typeof(TTYPE));
        }
        #endregion

        #region Access Property Methods

        #region Access arePropertiesEquivalent

        /// <summary>
        /// This method determines whether or not two objects have
        /// equivalent properties.
        /// </summary>
        /// <returns>If the two objects have the same property values returns true.
        /// Otherwise, false.</returns>
        public override bool arePropertiesEquivalent()
        {
            // When either target yields a non-null id, both sides are opened through transactions.
            // Only when both ids are null are the targets compared directly.
            ObjectId objId1 = PropertyUtilities.getObjectId(m_objProps1.TargetObject);
            ObjectId objId2 = PropertyUtilities.getObjectId(m_objProps2.TargetObject);

            if (objId1.IsNull && objId2.IsNull)
            {
                return this.impArePropertiesEquivalent(m_objProps1.TargetObject, m_objProps2.TargetObject);
            }
            else
            {
                return this.impArePropertiesEquivalentAsObjectIds(objId1,
                                                                  objId2);
            }
        }
        #endregion

        #region Access collectValues
        /// <summary>
        /// This method collect the property values of the inspectedObject 
        /// and the comparedObject.
        /// </summary>
        /// <returns>true on success; otherwise, false.</returns>
        public override bool collectValues()
        {
            // This uses the same id rule as arePropertiesEquivalent: direct collection only when
            // both ids are null.
            ObjectId objId1 = PropertyUtilities.getObjectId(m_objProps1.TargetObject);
            ObjectId objId2 = PropertyUtilities.getObjectId(m_objProps2.TargetObject);

            if (objId1.IsNull && objId2.IsNull)
                return this.collectValues(m_objProps1.TargetObject, m_objProps2.TargetObject);
            else
            {
                return this.collectValuesAsObjectIds(objId1, objId2);
            }
        }
        #endregion

        #endregion
    }
}
