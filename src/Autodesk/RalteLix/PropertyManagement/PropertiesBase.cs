using System;
using System.Collections;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
	public abstract class PropertiesBase : IObjectProperties
	{
		///////////////////////////////////////////////////////////////////////
		//fields

		private bool m_comparablePropertiesOnly;
		private bool m_allowNullObjects = true;
		//this is the most-derived-to-least-derived class
		//hierarchy list of the target type
		private ArrayList m_classDescriptors = new ArrayList();
		private ArrayList m_enumDescriptors = new ArrayList();
		private IObjectProperties m_parent;
		private string m_name = string.Empty;
		private string m_displayName = string.Empty;	
		protected HybridDictionary m_propValues = new HybridDictionary();
		protected ArrayList m_properties;
		protected ArrayList m_types;

		///////////////////////////////////////////////////////////////////////
		//constructors

		public PropertiesBase()
		{
		}
		public PropertiesBase(IObjectProperties parent) : this()
		{
			m_parent = parent;
			if (m_parent != null)
			{
				// Both flags are copied once, so later changes on the parent do not reach this
				// object.
				m_allowNullObjects = m_parent.AllowNullObjects;	
				m_comparablePropertiesOnly = m_parent.ComparablePropertiesOnly;
			}
		}

		public string Name 
		{ 
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		public string DisplayName 
		{ 
			get
			{
				return m_displayName;
			}
			set
			{
				m_displayName = value;
			}
		}

		public bool AllowNullObjects
		{
			get
			{
				return m_allowNullObjects;
			}
			set
			{
				m_allowNullObjects = value;
			}
		}
		//if true the list for properties excludes that with
		//attribute UsedInCompare=true
		public bool ComparablePropertiesOnly
		{
			get
			{
				return m_comparablePropertiesOnly;
			}
			set
			{
				m_comparablePropertiesOnly = value;
			}
		}


		public string ClassTypeName
		{
			get
			{
				return CommonType.FullName;
			}
		}
		public string ClassTypeDisplayName
		{
			get
			{
				return CommonClassDescriptor.LocalNameText;
			}
			set
			{
			}
		}
		public string ClassTypeDescription
		{
			get
			{
				return CommonClassDescriptor.LocalDescription.LocalText;
			}
			set
			{
			}
		}
		public Type ClassType
		{
			get
			{
				return CommonType;
			}
			set
			{
			}
		}

		public object TargetObject
		{
			get
			{
				return getTargetObject();
			}
			set
			{
				setTargetObject(value);
			}
		}

		public IObjectProperties Parent
		{
			get
			{
				return m_parent;
			}
		}
		public ArrayList PropertyDescriptors
		{
			get
			{
				return m_properties;
			}
			set
			{
				m_properties = value;
			}
		}
		public virtual void collectPropertyDescriptors()
		{
			//already have them?
			if (m_properties != null)
			{
				return;
			}
			m_properties = new ArrayList();
			//get the most derived class we can
			Type type = CommonType;
			if ( type != null )
			{
				// The cache is keyed by both the type and ComparablePropertiesOnly, since the
				// filter changes which descriptors are listed.
				PropertyDescriptorCacheItem cacheItem = CacheManager.findPropertyDescriptors(type, ComparablePropertiesOnly);
				if (cacheItem != null )
				{
					// On a cache hit, both lists are the cached instances, shared with every other
					// object of the same type and filter setting. Changing them changes the others
					// too.
					m_properties = cacheItem.PropertyDescriptors;
					m_classDescriptors = cacheItem.ClassHierarchy;
				    return;
				}
			}
			//m_classDescriptors is empty, so here are gathering our type's class descriptors
			ClassDescriptor classDesc = null;
			// After this loop, type is the class whose descriptor was found, and default
			// properties are then searched from its base type upward.
			while (type != null)
			{
				classDesc = PropertyUtilities.loadClassDescriptor(type);
				if (classDesc != null)
				{
					break;
				}
				type = type.BaseType;
			}
			if (classDesc != null)
			{
				m_classDescriptors.Add(classDesc);
				//our most-derived class descriptor may have new property descriptors we haven't seen
				foreach (IPropertyDescriptor propDesc in classDesc.LocalizableProperties)
				{
					if (ComparablePropertiesOnly && !propDesc.UsedInCompare)
					{
						continue;
					}
					// Contains uses Equals, so a descriptor already listed is not added twice.
					if (!m_properties.Contains(propDesc))
					{
						m_properties.Add(propDesc);
					}
				}
				foreach (PropertyProxy proxy in classDesc.DefaultProperties)
				{
					//since this our most-derived class descriptor we haven't loaded,
					//load the earlier property descriptors in the hierarchy
					IPropertyDescriptor propDesc = findPropertyDescriptor(
						proxy, type);
					if (propDesc == null)
					{
						continue;
					}
					if (ComparablePropertiesOnly && !propDesc.UsedInCompare)
					{
						continue;
					}
					//all these will already be in our property list
					if (m_properties.Contains(propDesc))
					{
						continue;
					}
					m_properties.Add(propDesc);
				}
			}
			//have to sort these guys here because of the way m_properties may be shared
			m_properties.Sort(new PropertyDescriptorComparer());
			//objectImp might be null
			if (CommonType != null)
			{
				CacheManager.insertPropertyDescriptors(
					CommonType, m_properties, m_classDescriptors, ComparablePropertiesOnly);
			}
		}
		public virtual bool collectProperties()
		{
			// Descriptors must exist before values, since value collection iterates them.
			collectPropertyDescriptors();
			return collectValues();
		}
		public abstract bool collectValues();

		public object getValue(IPropertyDescriptor propDesc)
		{
			return getConvertedValue(getRawValue(propDesc));
		}
		public object getRawValue(IPropertyDescriptor propDesc)
		{
			return m_propValues[propDesc];
		}

		public string getFormattedValue(IPropertyDescriptor propDesc)
		{
			// getValue has already turned enums into strings, so this second conversion leaves the
			// value unchanged.
			object value = getConvertedValue(getValue(propDesc));
			return value != null ? value.ToString() : string.Empty;
		}

		public Type CommonType
		{
			get
			{
				getTypes();
				//if AllowNullObjects is false and this object is a null reference
				//return null to force the object to accept the appropriate answer
				if (!AllowNullObjects && isObjectNull())
				{
					return null;
				}
				if  (areTypesEmpty())
				{
					return null;
				}
				// Element 0 is the most-derived non-system type of the target.
				return m_types[0] as Type;
			}
		}
		public abstract void getTypes();
		public abstract bool isObjectNull();

		protected abstract object getTargetObject();
		protected abstract void setTargetObject(object obj);

		public ClassDescriptor CommonClassDescriptor
		{
			get
			{
				ClassDescriptor classDesc = null;
				Type type = CommonType;
				// Only descriptors already loaded into ClassDescriptors are searched. The result
				// is null until collectPropertyDescriptors has loaded one for this type or a base
				// type.
				while (classDesc == null && type != null)
				{
					classDesc = findClassDescriptor(type);
					//go to the base 
					if (type.BaseType != null)
					{
						type = type.BaseType;
					}
					else
					{
						break;
					}
				}
				return classDesc;
			}
		}
		
		//this is the most-derived-to-least-derived class
		//hierarchy list of the target type
		public ArrayList ClassDescriptors
		{
			get
			{
				return m_classDescriptors;
			}
		}

		//this hashtable maps <IPropertyDescriptor, value (which may be ValueProperties)
		//this will effectively be cached for all DataProperties of the same DataType
		//as well as the overall value of the AttributeProperties, eg
		// BlockReferenceProperties [CollectionProperties[AttributeProperties][AttributeProperties]]
		// CollectionProperties [0] -> AttributeProperties, [1] -> AttributeProperties
		//
		public HybridDictionary PropertyValues
		{
			get
			{
				return m_propValues;
			}
		}

		private object getConvertedValue(object value)
		{
			if (value == null)
			{
				return value;
			}
			if (value.GetType().IsEnum)
			{
				return convertEnumToString(value as Enum);
			}
			return value;
		}

		public bool areTypesEmpty()
		{
			this.getTypes();
			return m_types == null || m_types.Count == 0;
		}

		public ArrayList Types
		{
			get
			{
				getTypes();
				return m_types;
			}
		}

		protected void getTypes(object obj, ref ArrayList types)
		{
			if (obj == null)
			{
				return;
			}
			getTypes(obj.GetType(), ref types);
		}
		protected void getTypes(Type type, ref ArrayList types)
		{
			// Types are collected once per target. Setting m_types to null is what forces a
			// recollection.
			if (types != null)
			{
				return;
			}
			types = new ArrayList();
			//we leave these guys intact, on purpose
			while (type != null && !PropertyUtilities.isSystemType(type))
			{
				//but we want to get the types from most to least derived
				types.Add(type);
				type = type.BaseType;
			}
		}

		//look for the PropertyDescriptor in our ClassDescriptors
		protected IPropertyDescriptor findPropertyDescriptor(PropertyProxy proxy, Type commonType)
		{
			//the common object type
			IPropertyDescriptor propDesc = null;
			foreach (ClassDescriptor classDesc in m_classDescriptors)
			{
				//find this property descriptor in our list
				propDesc = findPropertyDescriptor(proxy, classDesc);
				if (propDesc != null)
				{
					return propDesc;
				}
			}
			//commonType is the object's most-derived type
			Type type = commonType.BaseType;
			ClassDescriptor newClassDesc = null;
			while (type != null && !PropertyUtilities.isSystemType(type))
			{
				ClassDescriptor classDesc = findClassDescriptor(type);
				//load it if not found
				if (classDesc == null)
				{
					newClassDesc = PropertyUtilities.loadClassDescriptor(type);
					if (newClassDesc != null)
					{
						//add this to our list of pertinent descriptors
						m_classDescriptors.Add(newClassDesc);
						//find this property descriptor in our list
						propDesc = findPropertyDescriptor(proxy, newClassDesc);
						if (propDesc != null)
						{
							break;
						}
					}
				}
				type = type.BaseType;
			}
			return propDesc;
		}

		public ClassDescriptor findClassDescriptor(Type type)
		{
			foreach (ClassDescriptor classDesc in m_classDescriptors)
			{
				// Descriptors are matched by full type name, not by Type identity.
				if (classDesc.FullClassName == type.FullName)
				{
					return classDesc;
				}
			}
			return null;
		}

		protected IPropertyDescriptor findPropertyDescriptor(PropertyProxy proxy, ClassDescriptor classDesc)
		{
			foreach (IPropertyDescriptor propDesc in classDesc.LocalizableProperties)
			{
				if (propDesc.Name == proxy.Method)
				{
					return propDesc;
				}
			}
			return null;
		}

		//collect all the properties in our property descriptor list
		//form m_value
		//this handles the basic recursive structure in all but the
		//CollectionObjectProperties, so we subclass for that 
		protected bool collectValues(object obj)
		{
			bool result = true;
			m_propValues.Clear();
			//is this a NULL object?
			bool isNull = (TargetObject == null);

			foreach(IPropertyDescriptor propDesc in PropertyDescriptors)
			{
				//we want to build a list of all the values so we can
				//see when they are all the same
				//handle our the value for this data type
				if (ComparablePropertiesOnly && !propDesc.UsedInCompare)
				{
					continue;
				}
				object value = null;
				try
				{
					value = propDesc.getValue(obj);
					// For Include_NoProperties the value itself is replaced by a string stating
					// whether the object and the value are present.
					if (propDesc.CompareType == CompareType.Include_NoProperties)
					{
						//here we just indicate whether this object actually has a value
						//for this property, i.e. handle meta properties like null or not null
						string strObjectState = PropertyUtilities.getCompareStateAsString(!isNull, value != null);
						value = strObjectState;
					}
					//here, we have a complex object that inherits from
					//an ArrayList or a HybridDictionary
					//we turn that into several new properties, node? named 
					//by propDesc, eg
					//
					//collectionChildren[0]
					//collectionChildren[1]
					//
					else if (isValueComplex(value))
					{
						value = getSubproperties(value, propDesc.DisplayName);
					}
				}
				catch
				{
					result = false;
				}
				// Each descriptor gets exactly one entry, even when reading failed. The entry is
				// null if getValue threw, or the raw value if getSubproperties threw.
				// HybridDictionary.Add throws on a duplicate key, so descriptors must be distinct
				// under Equals.
				m_propValues.Add(propDesc, value);

			}
			return result;
		}

		public static bool isValueComplex(object value)
		{
			return PropertyUtilities.isValueComplex(value);
		}

		public string convertEnumToString(object value)
		{
			string str = value.ToString();
			EnumerationDescriptor enumDesc = findEnumerationDescriptor(value.GetType());
			if (enumDesc != null)
			{
				str = enumDesc.ToString(value);
			}
			return str;
		}


		protected EnumerationDescriptor  findEnumerationDescriptor(Type type)
		{
			if (!type.IsEnum)
			{
				// Only enum types are accepted, so convertEnumToString must be given an enum
				// value.
				throw new ArgumentException();
			}
			foreach (EnumerationDescriptor enumDesc in m_enumDescriptors)
			{
				if (enumDesc.FullName == type.FullName)
				{
					return enumDesc;
				}
			}
			// A type with no descriptor is not remembered, so it is looked up again on each call.
			EnumerationDescriptor enumDesc2 = PropertyUtilities.loadEnumerationDescriptor(type);
			if (enumDesc2 != null)
			{
				m_enumDescriptors.Add(enumDesc2);
			}
			return enumDesc2;
		}
		protected virtual object getSubproperties(object subObject, string strName)
		{
			// Order matters: an object accepted as an AutoCAD object is never treated as a
			// collection, and the generic wrapper is the last resort.
			PropertiesBase subProps = AutocadObjectProperties.createProperties(
				subObject, strName, this);
			if (subProps != null)
			{
				return subProps;
			}
			//must be collection of something
			subProps = CollectionObjectProperties.createProperties(
				subObject, strName, this);
			if (subProps != null)
			{
				return subProps;
			}
			GenericObjectProperties genProp = GenericObjectProperties.createProperties(
			subObject, strName, this);
			return genProp;
		}

		///////////////////////////////////////////////////////////////////
		//implementation

		internal class PropertyDescriptorComparer : IComparer
		{
			public int Compare ( object x, object y )
			{
				PropertyDescriptor propDesc = (PropertyDescriptor)x;
				PropertyDescriptor propDesc2 = (PropertyDescriptor )y;
				return propDesc.DisplayName.CompareTo( propDesc2.DisplayName );
			}
		}
	}
}
