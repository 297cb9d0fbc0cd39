#region Using directives

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

#endregion

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// This class is a simple factory for creation of property provider objects. In this context, "Provider"
	/// is an object that implements the IPropertyProvider abstract interface. Provider objects "wrap" actual
	/// objects being edited and maintain a collection of value editor or "Property" objects that correspond
	/// to specific properties on and in the actual target object(s).
	///
	/// Behind the scenes, the AutoCAD Property Palette (Properties) performs some standard COM operations to
	/// access a set of commands that return object identifiers of the active target(s). The object identifiers
	/// are then passed to one of the createProvider methods to obtain an IPropertyProvider that the palette
	/// needs to operate.
	/// </summary>
	public class PropertyManager
	{
		/// <summary>
		/// Constructs a PropertyManager.
		/// </summary>
		public PropertyManager()
		{
		}

		/// <summary>
		/// This method creates an AutocadPropertyProvider object from the specified ObjectIds.
		/// </summary>
		/// <param name="objId1">ObjectId of the first target object.</param>
		/// <param name="objId2">ObjectId of the second target object.</param>
		/// <returns>An AutocadPropertyProvider object.</returns> 
		public AutocadPropertyProvider getProperties(ObjectId objId1, ObjectId objId2)
		{
			// Raw ObjectIds are wrapped in PMObjectIds, because the provider works only with the
			// wrapped form.
			PMObjectId objPMId1 = new PMObjectId(objId1);
			PMObjectId objPMId2 = new PMObjectId(objId2);

			return new AutocadPropertyProvider(objPMId1, objPMId2);
		}

		/// <summary>
		/// This method creates an AutocadPropertyProvider object from the specified PMObjectIds.
		/// </summary>
		/// <param name="objId1">PMObjectId of the first target object.</param>
		/// <param name="objId2">PMObjectId of the second target object.</param>
		/// <returns>An AutocadPropertyProvider object.</returns> 
		public AutocadPropertyProvider getProperties(PMObjectId objId1, PMObjectId objId2)
		{
			return new AutocadPropertyProvider(objId1, objId2);
		}

		/// <summary>
		/// This method verifies that the property management environment has been initialized.
		/// </summary>
		/// <returns>Returns true on success; otherwise, false.</returns> 
		public static bool isEnvironmentInitialized()
		{
			return PropertyUtilities.isEnvironmentInitialized();
		}
	}

	/// <summary>
	/// This class helps to manage custom property providers using the provider singleton. A single
	/// PropertyProviderManager object should be used throughout an application.
	/// </summary>
	public class PropertyProviderManager
	{
		private static PropertyProviderManager instance;
		/// <summary>
		/// Holds each registered factory Type once and is used only for the duplicate check on type
		/// registration.
		/// </summary>
		private ArrayList m_typeFactories = new ArrayList();
		private RegisteredFactoryMap m_mapTypeFactories = new RegisteredFactoryMap();
		private RegisteredFactoryMap m_mapInstanceFactories = new RegisteredFactoryMap();

		/// <summary>
		/// Constructs a PropertyProviderManager.
		/// </summary>
		private PropertyProviderManager()
		{
		}

		/// <summary>
		/// The getInstance static method returns a PropertyProviderManager singleton object.
		/// </summary>
		/// <returns>A PropertyProviderManager object.</returns>
		public static PropertyProviderManager getInstance()
		{
			// Created on the first call; every later call returns the same object, so
			// registrations persist for as long as that object lives.
			if (instance == null) instance = new PropertyProviderManager();
			return instance;
		}

		/// <summary>
		/// This method creates a property provider by calling the custom property provider factories;
		/// appropriate factories (for this type of object) are searched for and if one is found then
		/// it will return the newly created provider.
		/// </summary>
		/// <param name="object1">The first target object.</param>
		/// <param name="object2">The second target object.</param>
		/// <param name="parent">A parent IPropertyProvider interface on the provider or null.</param>
		/// <returns>An IPropertyProvider object on success; otherwise, null.</returns> 
		private IPropertyProvider createCustomProvider(object object1, object object2, IPropertyProvider parent)
		{
			IPropertyProvider ipp = null;

			if (object1 != null || object2 != null)
			{
				// Instance registrations are consulted before type registrations, so an instance
				// factory with Override wins over a type factory for the same type.
				ipp = createCustomProvider(object1, object2, parent, m_mapInstanceFactories);
				if (ipp == null)
				{
					ipp = createCustomProvider(object1, object2, parent, m_mapTypeFactories);
				}
			}

			return ipp;
		}

		/// <summary>
		/// This method registers an IPropertyProviderFactory factory.
		/// </summary>
		/// <param name="factoryType">The type which implements the factory.</param>
		public void registerCustomProviderFactory(Type factoryType)
		{
			PropertyUtilities.checkNullArgument(factoryType, "factoryType");

			Type[] factoryTypes = factoryType.GetInterfaces();
			foreach (Type ft in factoryTypes)
			{
				if (ft == typeof(IPropertyProviderFactory))
				{
					// Does the registration of the specified type already exist?
					foreach (Type type in m_typeFactories)
					{
						// A duplicate factory type is rejected before any map is touched, so
						// nothing needs cleaning up on this path.
						if (factoryType == type)
							throw new ArgumentException("Custom provider factory already registered.");
					}

					// Add all supported types to the map for this factory.	
					IPropertyProviderFactory factory = Activator.CreateInstance(factoryType) as IPropertyProviderFactory;
					if (factory == null) throw new ArgumentException("Factory type does not implement IPropertyProviderFactory.");

					// Behavior and SupportedTypes are read only once here; later changes on the
					// factory are not seen by the maps.
					PropertyCollectionBehaviorType behavior = factory.Behavior;
					ArrayList types = factory.SupportedTypes;
					IPropertyProviderFactory tempFactory = factory;

					foreach (Type type in types)
					{
						// Find or create a find entry for this type. Provider manager
						// (this method) treats IPropertyProviders not IPropertyProviderFactorys and
						// maintains a map of factories.
						FactoryContainerList withFactoryList = findFactoryList(type, m_mapTypeFactories, true);

						// The findFactoryList with the 'addIfNotFound' flag set to true must
						// return a non-null object.
						if (withFactoryList == null)
						{
							// Cleanup this failed registration!!!!!
							removeFactories(factoryType, m_mapTypeFactories);

							// Must be valid to be here.
							throw new NullReferenceException(String.Format("Cannot register factory {0}", factoryType.FullName));
						}

						// Add the factory container object to the list of
						// factory containers matching this type.
						if (tempFactory == null)
						{
							tempFactory = Activator.CreateInstance(factoryType) as IPropertyProviderFactory;
						}

						if (tempFactory != null)
						{
							// Every supported type gets a container around the same factory
							// instance created above; the behavior is captured once at
							// registration time.
							withFactoryList.Add(new FactoryContainer(factory, behavior));
						}
						else
						{
							// Cleanup this failed registration!!!!!
							removeFactories(factoryType, m_mapTypeFactories);

							// Should never get here.
							throw new NullReferenceException(String.Format("Cannot create factory {0}", factoryType.FullName));
						}
						tempFactory = null;
					}

					// This is a good place to point out a design story. The 'm_typeFactories' ArrayList
					// holds each factory type, so there should be no duplicates. The 'm_mapTypeFactories'
					// map holds a linked list of factories for each individual type. Accordingly to the
					// 'FactoryContainer' class, the linked lists of factories should not have duplicates;
					// a user can only register "new" factories, not a factory for the same type more
					// than once. However, a new factory might be added later and it might override or
					// append an existing factory (behavior member) for those same types (member examples:
					// Photograph, Image, Drawing). This behavior is taken care of 'createCustomProvider'.
					m_typeFactories.Add(factoryType);
					return;
				}
			}

			// Reached only when the type does not implement IPropertyProviderFactory anywhere in
			// its interface list.
			throw new ArgumentException("Factory type does not implement IPropertyProviderFactory.");
		}

		/// <summary>
		/// This method unregisters an IPropertyProviderFactory factory.
		/// </summary>
		/// <param name="factoryType">The type which implements the factory.</param>
		public void unregisterCustomProviderFactory(Type factoryType)
		{
			if (factoryType != null)
			{
				try
				{
					removeFactories(factoryType, m_mapTypeFactories);
					// The map is cleaned before the type is dropped from m_typeFactories; errors
					// are swallowed, so an unregistered type is a no-op.
					m_typeFactories.Remove(factoryType);
				}
				catch (System.Exception) { }
			}
		}

		/// <summary>
		/// This method registers an IPropertyProviderFactory factory instance.
		/// </summary>
		/// <param name="factory">The factory instance.</param>
		public void registerCustomProviderFactory(IPropertyProviderFactory factory)
		{
			PropertyUtilities.checkNullArgument(factory, "factory");

			PropertyCollectionBehaviorType behavior = factory.Behavior;
			ArrayList types = factory.SupportedTypes;

			// Instance registration has no duplicate check; registering the same instance twice
			// adds two containers per type.
			foreach (Type type in types)
			{
				// Find or create a find entry for this type. Provider manager
				// (this method) treats IPropertyProviders not IPropertyProviderFactorys and
				// maintains a map of factories.
				FactoryContainerList withFactoryList = findFactoryList(type, m_mapInstanceFactories, true);

				// The findFactoryList with the 'addIfNotFound' flag set to true must
				// return a non-null object.
				if (withFactoryList == null)
				{
					// Cleanup this failed registration!!!!!
					removeFactories(factory, m_mapInstanceFactories);

					// Must be valid to be here.
					throw new NullReferenceException(String.Format("Cannot register factory {0}", factory.ToString()));
				}

				// Add the factory container object to the list of
				// factory containers matching this type.
				withFactoryList.Add(new FactoryContainer(factory, behavior));
			}
		}

		/// <summary>
		/// This method unregisters an IPropertyProviderFactory factory instance.
		/// </summary>
		/// <param name="factory">The factory instance.</param>
		public void unregisterCustomProviderFactory(IPropertyProviderFactory factory)
		{
			if (factory != null)
			{
				try
				{
					// Failures during removal are swallowed, so unregistering an unknown factory
					// has no effect.
					removeFactories(factory, m_mapInstanceFactories);
				}
				catch (System.Exception) { }
			}
		}

		// Find a factory container list for the specified type in the specified map. If
		// 'addIfNotFound' is true and the type is not found, then a new map entry is added.
		private FactoryContainerList findFactoryList(Type type, RegisteredFactoryMap map, bool addIfNotFound)
		{
			FactoryContainerList list = null;
			if (!map.ContainsKey(type))
			{
				if (addIfNotFound) map.Add(type, new FactoryContainerList());
			}

			// Return the found or newly created list.
			map.TryGetValue(type, out list);
			return list;
		}

		// Remove all factories of the specified type from the specified map. This
		// method is called when a registration operation has failed in order
		// to cleanup what may have been partially cached/mapped.
		private void removeFactories(Type factoryType, RegisteredFactoryMap map)
		{
			IEnumerator i = map.GetEnumerator();
			ArrayList cachedEmptyListTypes = new ArrayList();
			while (i.MoveNext())
			{
				KeyValuePair<Type, FactoryContainerList> keyVal = (KeyValuePair<Type, FactoryContainerList>)i.Current;
				// The break is required: removing from the list inside its own foreach would make
				// the next MoveNext throw. It also means at most one container per type is removed
				// per call.
				foreach (FactoryContainer container in keyVal.Value)
				{
					// Matches the exact runtime type, so factories of a subclass of factoryType
					// are left in place.
					if (container.Factory.GetType() == factoryType)
					{
						keyVal.Value.Remove(container);
						if (keyVal.Value.Count == 0)
						{
							cachedEmptyListTypes.Add(keyVal.Key);
						}
						break;
					}
				}
			}

			// Empty entries are dropped only after the dictionary walk ends, since removing keys
			// while enumerating the map would break the enumerator.
			foreach (Type type in cachedEmptyListTypes)
			{
				map.Remove(type);
			}
		}

		// Remove all container factories of the specified instance from the specified map. This
		// method is called when a registration operation has failed in order
		// to cleanup what may have been partially cached/mapped.
		private void removeFactories(IPropertyProviderFactory targetFactory, RegisteredFactoryMap map)
		{
			IEnumerator i = map.GetEnumerator();
			ArrayList cachedEmptyListTypes = new ArrayList();
			while (i.MoveNext())
			{
				KeyValuePair<Type, FactoryContainerList> keyVal = (KeyValuePair<Type, FactoryContainerList>)i.Current;
				foreach (FactoryContainer container in keyVal.Value)
				{
					// Interface-typed == compares references, so only this exact instance is
					// removed.
					if (container.Factory == targetFactory)
					{
						keyVal.Value.Remove(container);
						if (keyVal.Value.Count == 0)
						{
							cachedEmptyListTypes.Add(keyVal.Key);
						}
						break;
					}
				}
			}

			foreach (Type type in cachedEmptyListTypes)
			{
				map.Remove(type);
			}
		}

		// Overriding assumed that only one such provider exists and is first.
		private IPropertyProvider createCustomProvider(object object1, object object2, IPropertyProvider parent,
														RegisteredFactoryMap factoryMap)
		{
			if (object1 != null || object2 != null)
			{
				// The lookup type comes from object1 and falls back to object2 only when object1
				// is null. Only the exact runtime type is searched here, with no base-type walk,
				// unlike the Append path.
				Type type = object1 != null ? object1.GetType() : object2.GetType();
				FactoryContainerList list = findFactoryList(type, factoryMap, false);
				if (list != null)
				{
					foreach (FactoryContainer fc in list)
					{
						// Only the first Override container in registration order is used, and
						// Append containers are skipped here. Exceptions thrown by the factory are
						// not caught on this path.
						if (fc.Behavior == PropertyCollectionBehaviorType.Override)
						{
							IPropertyProvider ipp = fc.Factory.createProvider(object1, object2, parent);
							ipp.Behavior = fc.Behavior;
							return ipp;
						}
					}
				}
			}

			return null;
		}

		private void createAdditionalCustomProviders(object object1, object object2, IPropertyProvider parent,
											RegisteredFactoryMap factoryMap, ref ArrayList providers)
		{
			if (object1 == null && object2 == null) return;

			Type type = object1 != null ? object1.GetType() : object2.GetType();
			// Walks from the runtime type up through its base classes, so Append factories
			// registered for a base class also contribute to derived objects. For C : B : A, the
			// lists for C, B, A and object are visited in that order.
			while (type != null)
			{
				FactoryContainerList list = findFactoryList(type, factoryMap, false);
				if (list != null)
				{
					foreach (FactoryContainer fc in list)
					{
						if (fc.Behavior == PropertyCollectionBehaviorType.Append)
						{
							IPropertyProvider ipp = null;
							try
							{
								// A failing Append factory is swallowed so the remaining factories
								// still contribute; a null result is skipped below.
								ipp = fc.Factory.createProvider(object1, object2, parent);
							}
							catch { }

							if (ipp != null)
							{
								ipp.Behavior = fc.Behavior;
								providers.Add(ipp);
							}
						}
					}
				}

				if (type == typeof(object))
					type = null;
				else
					type = type.BaseType;
			}
		}

		private void initializeProvider(IPropertyProvider provider, string name, string displayName)
		{
			// Null names become empty strings so callers never see a null Name or DisplayName.
			provider.Name = name != null ? name : "";
			provider.DisplayName = displayName != null ? displayName : "";
		}

		/// <summary>
		/// This method creates a property provider.
		/// </summary>
		/// <param name="object1">The first target object.</param>
		/// <param name="object2">The second target object.</param>
		/// <param name="name">Name for new provider.</param>
		/// <param name="displayName">Description for new provider.</param>
		/// <param name="parent">A parent IPropertyProvider interface on the provider or null.</param>
		/// <returns>An IPropertyProvider object on success; otherwise, null.</returns> 
		public IPropertyProvider createProvider(object object1, object object2, string name, string displayName,
												IPropertyProvider parent)
		{
			// Fallback order: custom factories, collection provider, AutoCAD provider, generic
			// provider. The first non-null provider wins, and null is returned only when all four
			// decline.
			IPropertyProvider ipp = createCustomProvider(object1, object2, parent);
			if (ipp != null)
			{
				initializeProvider(ipp, name, displayName);
				return ipp;
			}

			// Use internal collection provider.
			ipp = CollectionPropertyProvider.createProvider(object1, object2, parent);
			if (ipp != null)
			{
				initializeProvider(ipp, name, displayName);
				return ipp;
			}

			// Use AutoCAD provider.
			ipp = AutocadPropertyProvider.createProvider(object1, object2, parent);
			if (ipp != null)
			{
				initializeProvider(ipp, name, displayName);
				return ipp;
			}

			// Use Generic provider.
			ipp = GenericPropertyProvider.createProvider(object1, object2, parent);
			if (ipp != null)
			{
				initializeProvider(ipp, name, displayName);
				return ipp;
			}

			return null;
		}

		/// <summary>
		/// This method creates additional property providers by calling the custom property provider factories;
		/// appropriate factories (for this type of object) are searched for and if one or more are found then
		/// they will be created and returned in an ArrayList.
		/// </summary>
		/// <param name="object1">The first target object.</param>
		/// <param name="object2">The second target object.</param>
		/// <param name="parent">A parent IPropertyProvider interface on the provider or null.</param>
		/// <returns>An ArrayList of IPropertyProvider objects (or an empty ArrayList).</returns> 
		public ArrayList createAdditionalProviders(object object1, object object2, IPropertyProvider parent)
		{
			ArrayList providers = new ArrayList();
			if (object1 != null || object2 != null)
			{
				// Providers from instance registrations always come before those from type
				// registrations in the returned list.
				createAdditionalCustomProviders(object1, object2, parent, m_mapInstanceFactories, ref providers);
				createAdditionalCustomProviders(object1, object2, parent, m_mapTypeFactories, ref providers);
			}
			return providers;
		}

		/// <summary>
		/// The FactoryContainer private class implements a container to store additional information on custom property provider
		/// factory objects.
		/// </summary>
		protected class FactoryContainer
		{
			#region Constructors

			public FactoryContainer(IPropertyProviderFactory factory, PropertyCollectionBehaviorType behavior)
			{
				Factory = factory;
				Behavior = behavior;
			}

			#endregion

			#region Properties

			public IPropertyProviderFactory Factory
			{
				get { return m_Factory; }
				set { m_Factory = value; }
			}

			public PropertyCollectionBehaviorType Behavior
			{
				get { return m_Behavior; }
				set { m_Behavior = value; }
			}

			#endregion

			#region Private methods

			private FactoryContainer()
			{
			}

			#endregion

			#region Members

			private IPropertyProviderFactory m_Factory;
			private PropertyCollectionBehaviorType m_Behavior;

			#endregion
		}

		/// <summary>
		/// The FactoryContainerList protected class implements a List of FactoryContainers.
		/// </summary>
		protected class FactoryContainerList : List<FactoryContainer>
		{
			public FactoryContainerList()
			{
			}
		}

		/// <summary>
		/// The RegisteredFactoryMap protected class implements a mapping of a Type to a FactoryContainerList.
		/// </summary>
		protected class RegisteredFactoryMap : Dictionary<Type, FactoryContainerList>
		{
			public RegisteredFactoryMap()
			{
			}
		}
	}

	/// <summary>
	/// The AutocadObjectProperties class implements an AutoCAD property provider, which is specific for AutoCAD (DBObject) objects.
	/// </summary>
	public class AutocadObjectProperties : PropertiesBase
	{
		#region Constructor

		public AutocadObjectProperties()
		{
		}

		public AutocadObjectProperties(PMObjectId objId)
			: base()
		{
			m_objId = objId;
		}

		public AutocadObjectProperties(PMObjectId objId, IObjectProperties parent)
			: base(parent)
		{
			m_objId = objId;
		}

		protected AutocadObjectProperties(ObjectId objId, IObjectProperties parent)
			: base(parent)
		{
			m_objId = PropertyUtilities.asAecObjectId(objId);
		}

		#endregion

		#region Properties

		public PMObjectId TargetObjectId
		{
			get { return m_objId; }
			set { m_objId = value; }
		}

		#endregion

		#region Public methods

		public override void getTypes()
		{
			if (m_types == null)
			{
				// The initial target object must be a valid object. The initial requirement
				// was that the target object of a provider could be a null. This requirement
				// was determined to be invalid after new supporting data was revealed.
				if (m_objId.Id.IsNull) {
					// m_types stays null here, so a later call retries once a valid id has been
					// set.
					return;
				}

				// A temporary instance of the object's runtime class supplies the managed type;
				// the using block disposes it once the types are gathered.
				RXObject dbeObj = m_objId.Id.ObjectClass.Create();
				using (dbeObj) {
					getTypes(dbeObj.GetType(), ref m_types);
				}
			}
		}

    /**
     * Collects various PropertyDescriptor objects that can be utilized to update the targeted object.  The PropertyDescriptors are
     * collected in the "m_properties" member of the PropertiesBase class.  If this is the top most IObjectProperties object, both the
     * Name and DisplayName properties are set to the ClassTypeName/ClassTypeDisplayName members, otherwise they are not.
     * @param This method has no parameters.
     */
		public override void collectPropertyDescriptors()
		{
			base.collectPropertyDescriptors();

			// In order to correctly set the name, if this is the top level IObjectProperties object
			// we must set the name and display name.  However, if this is itself a child/descendent object, then
			// we must leave it alone.
			if ((Name == string.Empty) && (Parent == null))
			{
				Name = ClassTypeName;
				DisplayName = ClassTypeDisplayName;
			}
		}

		/// <summary>
		/// This method collects any of the values of the various PropertyDescriptors collected in the "m_properties" member of the
		/// PropertiesBase class.
		/// </summary>
		/// <param name="This method has no parameters.">This method has no parameters.</param>
		/// <returns>Returns true if the PropertyDescriptor values were collected; false otherwise.</returns>
		public override bool collectValues()
		{
			bool bResult = true;

			TransactionManager trMan = PropertyUtilities.getTransactionManager(m_objId.Id);
			Transaction tr = PropertyUtilities.startTransaction(trMan);
			try
			{
				// The inner catch turns any failure into a false result after aborting. The outer
				// finally disposes the transaction even if commit or abort itself throws.
				try
				{
					DBObject acdbObject = PropertyUtilities.getObject(m_objId, trMan);
					// The transaction is committed even when this returns false; only an exception
					// leads to abort.
					bResult = collectValues(acdbObject);

					// Ends the transaction. Any changes are saved to the drawing file.
					PropertyUtilities.commit(tr);
				}
				catch
				{
					// The operation failed or was aborted. Abort ends the transaction. Any changes are discarded.
					bResult = false;
					PropertyUtilities.abort(tr);
				}
			}
			finally
			{
				PropertyUtilities.dispose(tr);
			}

			return bResult;
		}

		#endregion

		#region Protected methods

		protected override object getTargetObject()
		{
			return m_objId;
		}

		protected override void setTargetObject(object obj)
		{
			if (obj == null)
			{
				// A null target becomes an empty PMObjectId, so isObjectNull reports true rather
				// than m_objId being null.
				m_objId = new PMObjectId();
			}
			else
			{
				if (obj is PMObjectId)
					m_objId = obj as PMObjectId;
				else
					throw (new ArgumentException());
			}
		}

		/// <summary>
		/// Checks whether the object ID is null.
		/// </summary>
		/// <param name="This method has no parameters.">This method has no parameters.</param>
		/// <returns>Returns true when the object ID is NULL; false.</returns>
		public override bool isObjectNull()
		{
			// TargetObjectId can still be set to null directly, so a null reference counts as a
			// null id.
			if (m_objId != null)
			{
				return m_objId.Id.IsNull;
			}
			else
			{
				return true;
			}
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// This method accepts another AutocadPropertyProvider and copies its internal cached properties (not the values themselves
		/// however) to itself.  This is designed such that this provider does not need to re-enumerate the properties for a cached
		/// provider that is of that same type, e.g., is cached.  This was created for the "Enumerable type" provider in order to
		/// avoid the expense overhead due to re-enumerating all ObjectIds for these types.  Thus, for a cached provider the ObjectId
		/// cache is not enumerated.
		/// </summary>
		/// <param name="cachedObjProps">This is the cached provider that has the cached PropertyDescriptor objects.</param>
		internal void useCachedPropertiesFrom(PropertiesBase cachedObjProps)
		{
			if (!(cachedObjProps is AutocadObjectProperties))
			{
				throw new ArgumentException("cachedObjProps");
			}
			AutocadObjectProperties cachedObjPropProperties = cachedObjProps as AutocadObjectProperties;

			// Descriptors and values are taken from the cached provider, so they are not
			// enumerated again for this target.
			m_properties = cachedObjProps.PropertyDescriptors;
			m_propValues = cachedObjProps.PropertyValues;

			// The cache is keyed by the top-most ancestor's target, not this object's own target.
			IObjectProperties topProp = this;
			while (topProp.Parent != null) topProp = topProp.Parent;
			cachedObjPropProperties.addCachedTargetObject(topProp.TargetObject);
		}

		/// <summary>
		/// This method adds an ObjectId to the cache list for this "shared" provider.
		/// </summary>
		/// <param name="target">This is the target ObjectId to be added to the cached list.</param>
		internal void addCachedTargetObject(object target)
		{
			// Duplicates are not added, so the list holds each top-level target at most once.
			if (!m_cachedTargetObjects.Contains(target))
			{
				m_cachedTargetObjects.Add(target);
			}
		}

		/// <summary>
		/// This method checks whether the specified PMObjectId is contained within the array of cached targe objects.
		/// </summary>
		/// <param name="objId">Specifies the ObjectId to ask the cache about.</param>
		/// <returns>Returns true if the PMObjectId has been found in the cache list; false otherwise.</returns>
		internal bool hasCachedTargetObject(PMObjectId objId)
		{
			return (m_cachedTargetObjects.Contains(objId));
		}

		internal static AutocadObjectProperties createProperties(object subObject, string strName, PropertiesBase parent)
		{
			// Only boxed ObjectId values are accepted; any other sub-object yields null.
			if (subObject != null && subObject is ObjectId)
			{
				ObjectId obj = (ObjectId)subObject;

				// The protected constructor converts the ObjectId with asAecObjectId before
				// storing it.
				AutocadObjectProperties props = new AutocadObjectProperties(obj, parent);
				props.Name = strName == null ? string.Empty : strName;
				props.collectProperties();

				return props;
			}

			return null;
		}

		#endregion

		#region Members

		private PMObjectId m_objId;
		private ArrayList m_cachedTargetObjects = new ArrayList();

		#endregion

	}
}
