using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// Compares two target objects held in m_objProps1 and m_objProps2. Sub-providers and
	/// additional providers link back through ParentProvider, and the top of that chain supplies
	/// the objects that isRootObjectNull tests.
	/// </summary>
	public abstract class ProviderBase : IPropertyProvider
	{ 
        /// <summary>
        /// If class types must be the same for objects being compared
        /// </summary>
        private bool m_exactEquivalence = false;
        private bool m_comparablePropertiesOnly = false;
        private bool m_differencesOnly = false;

        private bool m_allowNullObjects = true;

        private string m_name = string.Empty;
        private string m_displayName = string.Empty;
        private string m_description = string.Empty;

        /// <summary>
        /// Parent providers
        /// </summary>
        private IPropertyProvider m_parentProvider = null;

        /// <summary>
        /// Provider type - standard or compound, etc
        /// </summary>
        private PropertyCollectionBehaviorType m_behavior;

        /// <summary>
        /// Object 1 info
        /// </summary>
        protected PropertiesBase m_objProps1 = null;

        /// <summary>
        /// Object 2 info
        /// </summary>
        protected PropertiesBase m_objProps2 = null;

        /// <summary>
        /// Provider classes to 'traverse' and compare our collections to (i.e. object fields to be added)
        /// </summary>
        protected ArrayList m_additionalProviders = null;

        /// <summary>
        /// If the type pair (obj1, obj2) is equal according to user requirements
        /// </summary>
        /// <returns></returns>
        public abstract bool arePropertiesEquivalent();

        /// <summary>
        /// Collect & store the values for property descriptors
        /// </summary>
        /// <returns></returns>
        public abstract bool collectValues();

		public enum ObjectIndex
		{
            TargetObjectIndex1, TargetObjectIndex2
		};

		public ProviderBase()
		{
		}

        /// <summary>
        /// Constructor - set the exactEquivalence boolean
        /// </summary>
        /// <param name="exactEquivalence"></param>
        public ProviderBase(bool exactEquivalence)
        {
            this.ExactClassTypeEquivalence = exactEquivalence;
        }

        /// <summary>
        /// Constructor that takes a parent provider - need to transfer common properties
        /// </summary>
        /// <param name="parentProvider"></param>
        protected ProviderBase(IPropertyProvider parentProvider)
        {
            // This runs before a derived constructor can assign m_objProps1/2, so the setters
            // below find them null and set only this provider's fields. transferCommonProperties
            // pushes the values down once the property objects exist. ExactClassTypeEquivalence is
            // not taken from the parent.
            m_parentProvider = parentProvider;
            if (m_parentProvider != null)
            {
                DifferencesOnly = m_parentProvider.DifferencesOnly;
                AllowNullObjects = m_parentProvider.AllowNullObjects;
                ComparablePropertiesOnly = m_parentProvider.ComparablePropertiesOnly;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ProviderBase()
        {
            // clean up adjoined providers
                if (m_additionalProviders != null)
                {
                    // Disposes the additional providers from collectAdditionalProviders. The list
                    // is still null if they were never collected.
                    foreach (object obj in m_additionalProviders)
                    {
                        PropertyUtilities.disposeOfObject(obj);
                    }
                }
	    }

        /// <summary>
        /// Name property accessor for this provider
        /// </summary>
	    public string Name
	    {
		    get { return m_name; }
            // Copies the name to the property objects only while their names are empty, so a name
            // already set on them is kept.
            set { m_name = value;
            
                // Need to set the names of m_objProps1 & m_objProps2 if they weren't set
                if(m_objProps1 != null && m_objProps1.Name == String.Empty)
                {
                    m_objProps1.Name = value;
                }
                if(m_objProps2 != null && m_objProps2.Name == String.Empty)
                {
                    m_objProps2.Name = value;
                }

            } // value set in the appropriate collection
	    }

        /// <summary>
        /// DisplayName property accessor for this provider
        /// </summary>
	    public string DisplayName
	    {
		    get { return m_displayName; }
            // Same rule as Name: an existing display name is not overwritten.
            set { m_displayName = value;

                // Need to set the names of m_objProps1 & m_objProps2 if they weren't set
                if(m_objProps1 != null && m_objProps1.DisplayName == String.Empty)
                {
                    m_objProps1.DisplayName = value;
                }
                if(m_objProps2 != null && m_objProps2.DisplayName == String.Empty)
                {
                    m_objProps2.DisplayName = value;
                }

            } // value set in the appropriate collection
	    }

        /// <summary>
        /// description property accessor for this provider
        /// </summary>
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// class type name (FullName)
        /// </summary>
        public string ClassTypeName
	    {
            get { return this.CommonType.FullName; }
	    }

        /// <summary>
        /// class type display (FriendlyName)
        /// </summary>
        public string ClassTypeDisplayName
        {
            get { return this.CommonClassDescriptor.LocalNameText; }
        }

        /// <summary>
        /// common type of the object pair
        /// </summary>
        public Type ClassType
        {
            get { return this.CommonType; }
            // The setter is ignored; the type is always derived from the two objects.
            set { }
        }

        /// <summary>
        /// Class factories can assign a grouping behavior to each provider created
        /// </summary>
        public PropertyCollectionBehaviorType Behavior
        {
            get { return m_behavior; }
            set { m_behavior = value; }
        }

        /// <summary>
        /// In the case where one or both objects are null should they be traversed - for now this 
        ///  only applies to the root (i.e. d1 and d2 for this case)
        /// </summary>
        public bool AllowNullObjects
        {
            get { return m_allowNullObjects; }
            // Also pushed to both property objects when they exist.
            set {
                m_allowNullObjects = value;
                if (m_objProps1 != null) { m_objProps1.AllowNullObjects = m_allowNullObjects; }
                if (m_objProps2 != null) { m_objProps2.AllowNullObjects = m_allowNullObjects; }
            }
        }

        /// <summary>
        /// Collect only properties that have Compare attribute
        /// </summary>
        public bool ComparablePropertiesOnly
        {
            get { return m_comparablePropertiesOnly; }
            set
            {
                m_comparablePropertiesOnly = value;

                // pass the comparable only state on to the object properties
                if (m_objProps1 != null) { m_objProps1.ComparablePropertiesOnly = m_comparablePropertiesOnly; }
                if (m_objProps2 != null) { m_objProps2.ComparablePropertiesOnly = m_comparablePropertiesOnly; }
            }
        }

        /// <summary>
        /// If only the properties with different values between the two objects
        /// </summary>
        public bool DifferencesOnly
        {
            get { return m_differencesOnly; }
            set { m_differencesOnly = value; }
        }

        /// <summary>
        /// For interface completeness - 2 for this class
        /// </summary>
        public int ObjectCount
        {
            // Fixed at two: objectAt, indexOf and objectPropertiesAt only know the two target
            // indexes.
            get { return 2; }
        }

        /// <summary>
        /// Retrieve an ArrayList of property descriptors found for the first object - it's all we need
        ///   since both Property Descriptors and Property Values have to be identical so that 
        ///   the values are linked correctly.  We have to get the property descriptors from an object
        ///   so we need some facade around the object itself. ie Property Descriptors fo a provider 
        ///   has nothing to do with the objects themselves.  This allows delegates associated with the process
        ///   of arePropertiesEquivalent and collectValues to be shared
        /// </summary>
        public ArrayList PropertyDescriptors
        {
            // One descriptor list serves both objects, because getPropertyDescriptors hands both
            // property objects the same list.
            get { return this.objectProperties().PropertyDescriptors; }
        }

        /// <summary>
        /// parent provider - passed through constructor
        /// </summary>
        public IPropertyProvider ParentProvider
        {
            get { return m_parentProvider; }
        }

        /// <summary>
        /// Collect properties - both property descriptors and property values
        /// </summary>
        /// <returns></returns>
        public bool collectProperties()
        {
            // Values are collected only if the descriptors were. A type mismatch skips
            // collectValues and returns false.
            return this.collectPropertyDescriptors() && this.collectValues();
        }

        /// <summary>
        /// Object retrieval at a specific index - should be the class object 'pair'
        ///   Currently only obj1 and obj2
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public object objectAt(int index)
        {
            // Any index other than 0 or 1 throws ArgumentException.
            switch ((ObjectIndex)index)
            {
                case ObjectIndex.TargetObjectIndex1: return this.m_objProps1.TargetObject;
                case ObjectIndex.TargetObjectIndex2: return this.m_objProps2.TargetObject;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Is the provider for the specified target object and method valid to be included with this instance 
        ///   of Provider base - here it's used to figure out to include the collected value
        /// </summary>
        /// <param name="propDesc"></param>
        /// <returns></returns>
        public bool isValidForCompare(IPropertyDescriptor propDesc)
        {
            // With DifferencesOnly set, a descriptor counts only if collectValues kept it in both
            // value sets. That happens for differing values, or for any value when exactly one
            // root object is null.
            if (!DifferencesOnly)
                return true;

            // return false only if the object doesn't appear in the PropertyValues of either
            //   PropertyValues are passed by reference (less memory usage)
            return this.m_objProps1.PropertyValues.Contains(propDesc) &&
                   this.m_objProps2.PropertyValues.Contains(propDesc);
        }
        
        /// <summary>
        /// Index of, obviously enough
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual int indexOf(object obj)
        {
            // Compared by reference. Returns 0 or 1 for the matching target, or -1 otherwise;
            // objectPropertiesAsInstance(object) relies on -1 to keep searching the parents.
            if (obj == m_objProps1.TargetObject)
                return 0;
            else if (obj == m_objProps2.TargetObject)
                return 1;
            return -1;
        }

        /// <summary>
        /// ExactClassTypeEquivalence property accessor.
        /// </summary>
        public bool ExactClassTypeEquivalence
        {
            get { return m_exactEquivalence; }
            set { m_exactEquivalence = value; }
        }

        /// <summary>
        /// Returns the first object type found to be equal from both collections
        /// </summary>
        public Type CommonType
        {
            // Rules in order: null objects disallowed gives null, one side without types gives the
            // other side's CommonType, and otherwise the first type in object 1's list that also
            // appears in object 2's list wins.
            get {
                // get the types from both object providers
                getTypes();

                bool bObj1Empty = m_objProps1.areTypesEmpty();
                bool bObj2Empty = m_objProps2.areTypesEmpty();

                // if either object is null and AllowNullObjects = false
                //      should not continue (should be no entries in the list of types)
                if (!this.AllowNullObjects && areObjectsNull())
                {
                    return null;
                }

                // setup 'reasonable' first common object type match behevior
                if (bObj1Empty)
                {
                    if (bObj2Empty)
                    {
                        // an error - should be called after objects are set 
                        //  and after Types can be retrieved for that object
                        return null;
                    }
                    else
                    {
                        return m_objProps2.CommonType;
                    }
                }
                else if(bObj2Empty)
                {
                    return m_objProps1.CommonType;
                }

                // Object 1's order takes precedence. For example, [A, Base, Object] and [B, Base,
                // Object] give Base.
                foreach (Type type in m_objProps1.Types)
                {
                    foreach (Type common in m_objProps2.Types)
                    {
                        if (type == common)
                            return type;
                    }
                }

                // no common type match - same result as a first type empty condition
                return null;
            }
        }

        /// <summary>
        /// CommonClassDescriptor - class descriptor having a type common to both objects
        /// </summary>
        public ClassDescriptor CommonClassDescriptor
        {
            get
            {
                // traverse up the type hierarchy until a match can be found
                ClassDescriptor cd = null;
                Type type = this.CommonType;
                // Walks up from the common type until a descriptor is found. It stops at a null
                // type or a type with no base, so cd can still be null; with CommonType null,
                // findClassDescriptor is called once with null.
                while (cd == null)
                {
                    cd = findClassDescriptor(type);
                    if (type == null ||
                        type.BaseType == null) break; // <-- terminator
                    type = type.BaseType;
                }
                return cd;
            }
        }
        /// <summary>
        /// Additional providers accessor
        /// </summary>
        protected ArrayList AdditionalProviders
        {
            get { return m_additionalProviders; }
        }

        /// <summary>
        /// Exceptional behavior when the root objects are null
        /// </summary>
        /// <returns></returns>
        public virtual bool areObjectsNull()
        {
            // True if either object is null, not only when both are.
            return m_objProps1.isObjectNull() || m_objProps2.isObjectNull();
        }

        /// <summary>
        /// Template method allowing for distinction in how the objects are compared
        /// </summary>
        /// <returns></returns>
        public virtual bool areEquivalent()
        {
            // Throws instead of returning false, so a type mismatch surfaces here as an exception.
            if (!this.collectPropertyDescriptors())
                throw new InvalidOperationException("Failed to collect property descriptors!"); 

            // if no property descriptors - the collections are equal
            if (this.objectProperties().PropertyDescriptors.Count == 0)
                return true;

            return arePropertiesEquivalent();
		}

        public virtual bool collectPropertyDescriptors()
        {
            if (!typesAreEqual())
                return false;

            this.getPropertyDescriptors();

            return true;
        }

        /// <summary>
        /// Collect the type info
        /// </summary>
        /// <returns></returns>
        protected bool typesAreEqual()
        {
            this.getTypes();

            ArrayList types1 = this.m_objProps1.Types;
            ArrayList types2 = this.m_objProps2.Types;

            // Both without type lists counts as equal. Only one without a list depends on
            // AllowNullObjects.
            if (types1 == null && types2 == null)
            {
                return true;
            }
            else if (types1 == null || types2 == null)
            {
                return m_allowNullObjects;
            }

            // Exact mode compares the counts and then only the first entry of each list. Two empty
            // lists reach the throw.
            if (ExactClassTypeEquivalence)
            {
                // Object class type arrays must match for comparison
                if (types1.Count != types2.Count)
                    return false;

                if (types1.Count > 0)
                    return types1[0] == types2[0];

                throw new System.IO.InvalidDataException();
            }

            // there must be a common type
            return CommonType != null;
        }

        /// <summary>
        /// Get both types collections
        /// </summary>
        protected void getTypes()
        {
            m_objProps1.getTypes();
            m_objProps2.getTypes();
        }

        /// <summary>
        /// Get both Property Descriptor Collections
        /// </summary>
        protected void getPropertyDescriptors()
        {
            IObjectProperties props = this.objectProperties();
            // Collected once; later calls keep the existing list.
            if (props.PropertyDescriptors != null)
                return;

            props.collectPropertyDescriptors();

            // The property object not used for collecting receives the same list instance. Both
            // then share one ArrayList, so an addition through either shows in both.
            if (props.TargetObject != this.m_objProps1.TargetObject)
                this.m_objProps1.PropertyDescriptors = props.PropertyDescriptors;
            else
                this.m_objProps2.PropertyDescriptors = props.PropertyDescriptors; 
        }

        /// <summary>
        /// Respond to user request for class descriptor of a specific type
        /// </summary>
        /// <returns></returns>
        public ClassDescriptor findClassDescriptor(Type type)
        {
            return this.objectPropertiesAsInstance().findClassDescriptor(type);
        }

        /// <summary>
        /// Imp version of arePropertiesEquivalent - is actually implementation of the 
        ///   below template pattern - that can be used by any class that wants
        ///   the same behavior as a provider developed here
        /// </summary>
        /// <returns></returns>
        protected bool impArePropertiesEquivalent(object obj1, object obj2)
        {
            // Verify that the type instances are equal
            //  this.m_objProps1 and this.m_objProps2
            if (!this.collectPropertyDescriptors())
                return false;

            // Records providers already compared, so the additional-provider pass below does not
            // compare them again.
            ArrayList auxProviderArray = new ArrayList();

            IObjectProperties props = this.objectProperties();

            if (props.PropertyDescriptors != null && props.PropertyDescriptors.Count > 0)
            {
                foreach (IPropertyDescriptor propDesc in props.PropertyDescriptors)
                {
                    // Only descriptors marked for compare affect equivalence; collectValues may
                    // still collect the others.
                    if (!propDesc.UsedInCompare)
                        continue;

                    object value1 = null;
                    object value2 = null;

                    PropertyUtilities.getValue(obj1, propDesc, out value1);
                    PropertyUtilities.getValue(obj2, propDesc, out value2);

                    // Always test the root object 1 to see
                    //   if it's an IPropertyProvider first - that allows
                    //   the null object provider to have a way of 
                    //   communicating that the object being replaced vs. null
                    //   are different (in this case in the case of containment)
                    if (value1 is IPropertyProvider && value2 == null)
                    {
                        IPropertyProvider subOneProp = value1 as IPropertyProvider;

                        if (!PropertyUtilities.exceptionlessArePropertiesEquivalent(subOneProp))
                            return false;

                        auxProviderArray.Add(value1);
                        continue;
                    }

                    // need to go into each of these objects and verify that 
                    //  they're equivalent using the type's property collection
                    //  (i.e. values of DrawTransform on right and left - are
                    //   they equal)
                    //  NOTE: Matrix3d isValueComplex is true
                    if (this.isValueComplex(value1) || this.isValueComplex(value2))
                    {
                        // With no provider for a complex pair, the property is skipped rather than
                        // treated as different.
                        IPropertyProvider provider = getProvider(value1, value2, propDesc);

                        if (provider == null)
                            continue;

                        // The provider will exist if values are equal and !equal - simply check
                        //  to see if the providing occured
                        try
                        {
                            if (!PropertyUtilities.exceptionlessArePropertiesEquivalent(provider))
                                return false;
                        }
                        finally
                        {
                            // Disposed even when the comparison returns false.
                            PropertyUtilities.disposeOfObject(provider);
                        }

                        // value comparisons are still valid below
                        value1 = null;
                        // Cleared so the null checks below pass, since the sub-provider has
                        // already decided this property.
                        value2 = null;
                    }

                    // values ARE still not complex
                    if (value1 == null)
                    {
                        // Both null counts as equal; exactly one null counts as different.
                        if( value2 == null ) continue;
                        return false;
                    }
                    if (value2 == null)
                    {
                        return false;
                    }

                    // NOTE: simply comparing the underlying values will not work in the case of contained types!
                    //   UPDATE: Fixed above with PropertyManagement new provider type logic where a
                    //      provider is used for sub containers
                    if (!PropertyUtilities.valuesAreEqual(value1, value2, propDesc))
                    {
                        return false;
                    }
                }
            }

            // collect values from all added providers for all objects
            this.collectAdditionalProviders(obj1, obj2);

            // with an aux provider
            foreach (IPropertyProvider provider in this.AdditionalProviders)
            {
                // It's possible that the auxiliary provider found by a
                //  aux provider factory is the same one as this and so 
                //  don't want to compare it!! (as the Provider Base object
                //  above just did)
                if (auxProviderArray.Contains(provider))
                {
                    continue;
                }
                if (!PropertyUtilities.exceptionlessArePropertiesEquivalent(provider))
                {
                    return false;
                }
                // Added so a provider listed twice is compared only once.
                auxProviderArray.Add(provider);
            }

            return true;
        }

        /// <summary>
        /// Collect all the values
        /// </summary>
        protected bool collectValues(object obj1, object obj2)
        {
            bool bReturn = true;

            // allow both to be  incrimentally added
            m_objProps1.PropertyValues.Clear();
            // Both value sets are cleared, so a repeated call starts from empty instead of adding
            // to the previous pass.
            m_objProps2.PropertyValues.Clear();

            this.m_objProps1.isObjectNull();
            this.m_objProps2.isObjectNull();

            // Null state comes from the topmost provider's objects, not this provider's, so
            // sub-providers follow the top-level comparison.
            bool nullRootObj1 = this.isRootObjectNull(ObjectIndex.TargetObjectIndex1);
            bool nullRootObj2 = this.isRootObjectNull(ObjectIndex.TargetObjectIndex2);

            bool mostRecentEquivalent = true;
            IObjectProperties props = this.objectProperties();
            foreach (IPropertyDescriptor propDesc in props.PropertyDescriptors)
            {
                mostRecentEquivalent = true;
                // Unlike impArePropertiesEquivalent, descriptors not used in compare are still
                // collected unless ComparablePropertiesOnly is set.
                if (ComparablePropertiesOnly && !propDesc.UsedInCompare)
                {
                    continue;
                }

                object value1 = null;
                object value2 = null;

                // &= keeps reading after a failed getValue. The method returns false if any read
                // failed, but the remaining values are still collected.
                bReturn &= PropertyUtilities.getValue(obj1, propDesc, out value1);
                bReturn &= PropertyUtilities.getValue(obj2, propDesc, out value2);
                

                // A pair where both values are null is never added, even when differences are not
                // filtered.
                if (value1 == null && value2 == null)
                {
                    continue;
                }


                // if complex - create a secondary provider and request it's set of valriables
                if (isValueComplex(value1) || isValueComplex(value2))
                {
                    IPropertyProvider secondaryProvider = getProvider(value1, value2, propDesc);

                    if (secondaryProvider == null)
                        continue;

                    // Equivalence is decided before collectProperties fills the sub-provider.
                    mostRecentEquivalent = PropertyUtilities.exceptionlessArePropertiesEquivalent(secondaryProvider);

                    // set the secondary provider's properties
                    secondaryProvider.collectProperties();

                    // The sub-provider goes in object 1's values and null in object 2's, the same
                    // layout collectAdditionalValues uses.
                    value1 = secondaryProvider;
                    value2 = null;
                }
                else
                {
                    mostRecentEquivalent = PropertyUtilities.valuesAreEqual(value1, value2, propDesc);
                }

                // collect all the values or just the ones that are different?
                // nullRootObj1 ^ nullRootObj2 - adding this test allows for values to be collected when
                //  values are not null for the null object (i.e. one of these is null)
                //  Add this extended condition to allow for 'null' version of the object to be returned
                //  as the default object (this sets the found values and handles the condition that values 
                //  aren't equal but only the determination of "differencesOnly" has determined that 
                //  these values may not be included in the collection of values and property descriptors
                if (!this.DifferencesOnly ||
                    !mostRecentEquivalent ||
                    nullRootObj1 ^ nullRootObj2)
                {
                    // Reached for equal values too when exactly one root is null. With
                    // DifferencesOnly on, root 1 null and root 2 set keeps every property, while
                    // two set roots keep only the differing ones.
                    if (propDesc.CompareType == CompareType.Include_NoProperties)
                    {
                        // NOTE: this function should only be called
                        //   in those circumstances where the objects
                        //   themselves are not complex simply primitive
                        //   or enumerations.  If they are complex
                        //   they could be classes and a special provider 
                        //   should be associated as PropertyAttribute
                        //   providerType field contained in XML for these
                        //   specialized complex type entries      

                        // The 'root object' state is passed
                        //      to get the last 'pass' right in the case 
                        //      where Original and New objects are swapped!
                        //      So last steps are now 
                        //      PropertyUtilities.valuesAreEqual(value1, value2 (above in code)
                        //
                        //      UPDATE: the root object now encapsulates the relevant state
                        //          inductive steps (pass it here - and include only in the case
                        //          when we're going through 2 so there is a change registered
                        //          as a last step otherwise there is no equivalence and so nothing 
                        //          registered as a last step (last step means 2nd to last of
                        //          original provider search query).
                        PropertyUtilities.handleCompareState(!nullRootObj1, !nullRootObj2, mostRecentEquivalent,
                            ref value1, ref value2); // passed by reference
                    }

                    // Every descriptor added here goes into both value sets, so a lookup in either
                    // set finds an entry.
                    m_objProps1.PropertyValues.Add(propDesc, value1);
                    m_objProps2.PropertyValues.Add(propDesc, value2);
                } // end - if (criteria for adding the property descriptor to the collection)
            }

            // collect values for any added providers
            this.collectAdditionalValues(obj1, obj2, nullRootObj1, nullRootObj2);

            return bReturn;
        }

        /// <summary>
        /// Are ArrayLists empty or null?
        /// </summary>
        /// <param name="typeList"></param>
        /// <returns></returns>
        protected bool areTypesEmpty(ArrayList typeList)
        {
            return (typeList == null || typeList.Count == 0);
        }

        /// <summary>
        /// Is the value complex such that a separate provider is needed?
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected bool isValueComplex(object value)
        {
            return PropertiesBase.isValueComplex(value);
        }

        /// <summary>
        /// Object properties supplier
        /// </summary>
        /// <returns></returns>
        public IObjectProperties objectProperties()
        {
            return this.objectPropertiesAsInstance();
        }

        /// <summary>
        /// Object properties supplier at a specific index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IObjectProperties objectPropertiesAt(int index)
        {
			return this.objectPropertiesAt((ObjectIndex)index);
        }

        /// <summary>
        /// Implementation for typed ObjectIndex
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IObjectProperties objectPropertiesAt(ObjectIndex objIndex)
        {
            switch (objIndex)
            {
                case ObjectIndex.TargetObjectIndex1: return m_objProps1;
                case ObjectIndex.TargetObjectIndex2: return m_objProps2;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Default is no provider available (ImpProviderBase might provide one - using the PropertyProvider manager
        ///   and Factories)
        /// </summary>
        /// <param name="propDesc"></param>
        /// <returns></returns>
        protected virtual IPropertyProvider getProvider(object subObject1, object subObject2, IPropertyDescriptor propDesc)
        {
            // There's only one case where we'll return right away
            PropertyProviderManager providerManager = PropertyProviderManager.getInstance();
            // Without a manager instance there is no sub-provider, and callers skip the property.
            if (providerManager != null)
            {
                // Provider supplied by the PropertyProviderManager - doesn't require a  Provider factory
                return providerManager.createProvider(subObject1, subObject2, propDesc.Name, propDesc.DisplayName, this);
            }
            return null;
        }

        /// <summary>
        /// Is the root object at the given index null
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected bool isRootObjectNull(ObjectIndex index)
        {
            // The root may be a PMObjectId, a boxed ObjectId or any other object. Only a null id
            // or a null reference counts as null.
            object rootObj = getRootObject(index);

            if (rootObj is PMObjectId)
            {
                PMObjectId rootId = rootObj as PMObjectId;
                return rootId.Id.IsNull;
            }
            else if (rootObj is ObjectId)
            {
                ObjectId rootId = (ObjectId)rootObj;
                return rootId.IsNull;
            }
            else if(rootObj == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the root object for the provider in question
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected object getRootObject(ObjectIndex index)
        {
            // Walks up to the topmost provider, whose objects are the root objects.
            IPropertyProvider provider = this;
            while (provider != null)
            {
                if (provider.ParentProvider == null)
                    break;
                provider = provider.ParentProvider;
            }

            return provider.objectAt((int)index);
        }

        /// <summary>
        /// Based on the object attempt to determine the providers objectProperties 
        ///   instance this is so that another instance other than just obj1/obj2
        ///   are supported
        /// </summary>
        /// <returns></returns>
        protected virtual PropertiesBase objectPropertiesAsInstance(object targetObject)
        {
            // Searches this provider and then its ancestors for the object. An index found on an
            // ancestor still selects this provider's property object, and ArgumentException is
            // thrown when no provider holds the object.
            int objNumber = -1;
            IPropertyProvider provider = this;
            while(provider != null && objNumber == -1)
            {
                objNumber = provider.indexOf(targetObject);
                provider = provider.ParentProvider;
            }

            if (objNumber >= 0 && objNumber < this.ObjectCount)
            {
                if (objNumber == 0)
                    return m_objProps1;
                else if (objNumber == 1)
                    return m_objProps2;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Get the single object properties instance - precedence for 1
        /// </summary>
        protected virtual PropertiesBase objectPropertiesAsInstance()
        {
            // Returns null when either object is null and null objects are disallowed. Otherwise
            // object 1 takes precedence unless its object is null.
            if (!this.AllowNullObjects &&
                this.areObjectsNull())
            {
                return null;
            }
            else if (!m_objProps1.isObjectNull())
            {
                return m_objProps1;
            }
            return m_objProps2;
        }

        /// <summary>
        /// common values need to be transfered from parent to child and connected up
        /// </summary>
        protected virtual void transferCommonProperties()
        {
            // Needed once derived constructors have created m_objProps1/2, because the constructor
            // that copied the parent's settings ran while they were null.
            if (m_objProps1 != null)
            {
                m_objProps1.AllowNullObjects = this.AllowNullObjects;
                m_objProps1.ComparablePropertiesOnly = this.ComparablePropertiesOnly;
            }
            if (m_objProps2 != null)
            {
                m_objProps2.AllowNullObjects = this.AllowNullObjects;
                m_objProps2.ComparablePropertiesOnly = this.ComparablePropertiesOnly;
            }
        }

        /// <summary>
        /// Templape method to collect values from adjoined providers
        /// </summary>
        private void collectAdditionalValues(object obj1, object obj2, bool nullRootObj1, bool nullRootObj2)
        {
            // Add all providers to this Provider (ProviderBase) - they will be iterated in a depth first fashion
            this.collectAdditionalProviders(obj1, obj2);

            bool mostRecentEquivalent = true;

            // collect values 'for' all added providers (if present)
            IEnumerator enumAdditionalProviders = this.AdditionalProviders.GetEnumerator();
            while (enumAdditionalProviders.MoveNext())
            {
                IPropertyProvider provider = (IPropertyProvider)enumAdditionalProviders.Current;

                // do not add the provider if the aux providers are equivalent and we need differences only
                mostRecentEquivalent = PropertyUtilities.exceptionlessArePropertiesEquivalent(provider);

                // Equivalence is read before collectProperties, as in collectValues.
                provider.collectProperties(); 

                // The class we're going to put in the array is 'special' and helps identify
                //  it as an additional provider - this works around the issue of multiple classes
                //  of the same name - allowing for versioning or multiple externally defined classes
                //  of the same name
                if (!this.DifferencesOnly ||
                    !mostRecentEquivalent ||
                    nullRootObj1 ^ nullRootObj2)
                {
                    // clone a new instance of the custom property descriptor from 'the same' provider
                    AdditionalProviderPropertyDescriptor propDesc = new AdditionalProviderPropertyDescriptor(provider);

                    // The two descriptor lists may be the same instance (see
                    // getPropertyDescriptors), so the Contains check stops the descriptor being
                    // added twice.
                    this.m_objProps1.PropertyDescriptors.Add(propDesc);
                    if (!this.m_objProps2.PropertyDescriptors.Contains(propDesc))
                        this.m_objProps2.PropertyDescriptors.Add(propDesc);

                    // AcAecPropertiesControl logic expects the value in objProps1.PropertyValues!
                    //   Update: and null in objProps2
                    // Don't provide the providers to our clients - this stays in the base class!
                    this.m_objProps1.PropertyValues.Add(propDesc, provider);

                    // it's important that this value be added!  we're relying on this object
                    //  looking up the second collection and getting a value in the values of 
                    //  the second collection of ObjectProperties - if we don't do this
                    //  the values will not be shown
                    this.m_objProps2.PropertyValues.Add(propDesc, null);
                } // end - if addition criteria met
            }
        }

        /// <summary>
        /// Encapsulated the collection of additional providers
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void collectAdditionalProviders(object obj1, object obj2)
        {
            // Built once per provider. Later calls from impArePropertiesEquivalent and
            // collectValues reuse the same list.
            if (m_additionalProviders != null)
                return;

            // populate local variable so that this isn't called repeatedly
            PropertyProviderManager providerManager = PropertyProviderManager.getInstance();
            if (providerManager != null)
            {
                // added providers of this package parent to the new child - so the new provider(s) will need to be told about these aux. providers too
                m_additionalProviders = providerManager.createAdditionalProviders(obj1, obj2, this);

                // put custom initialization here - scaffolding for ApplicationsProvider types - where 
                //  this method is overriden
                foreach (IPropertyProvider auxProvider in m_additionalProviders)
                {
                    // Flags are copied after creation so the additional providers follow this
                    // provider's collection mode.
                    auxProvider.DifferencesOnly = this.DifferencesOnly;
                    auxProvider.AllowNullObjects = this.AllowNullObjects;
                    auxProvider.ComparablePropertiesOnly = this.ComparablePropertiesOnly;
                    auxProvider.AllowNullObjects = this.AllowNullObjects;
                }
            }
            else
            {
                // Empty rather than null, so AdditionalProviders can be enumerated without a null
                // check.
                m_additionalProviders = new ArrayList();
            }
        }
    } // end class ProviderBase
} // namespace AcPropertyManagement
