/*
 * Static entry point for the property-management caches: class and enumeration descriptors,
 * property descriptor lists, two string-keyed maps and per-database provider caches. Each cache is
 * created lazily by its initialize method on first use, so clearAll only drops references and the
 * next call starts from an empty cache. Provider calls take the database of the provider's first
 * non-null target id and key an AutocadPropertyProviderCache by that database's block table id.
 * They then forward to that cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    public class CacheManager
	{ 
		/// <summary>
		/// Selects which cache insert(Type, CacheType) marks; PropertyDescriptors is rejected
		/// there.
		/// </summary>
		public enum CacheType
		{
			Class,
			Enumeration,
			PropertyDescriptors
			
		};

        private static ClassDescriptorCache m_classCache = null;
        private static EnumerationDescriptorCache m_enumCache = null;
        private static PropertyDescriptorCache m_propCache = null;
        

        /// <summary>
        /// One provider cache per database, keyed by the block table id of the database holding the
        /// compared objects. It stays null until a provider call with a non-null id.
        /// </summary>
        private static Dictionary<ObjectId, AutocadPropertyProviderCache> m_mapProviderCache = null;
        /// <summary>
        /// Maps a name to a replacement name; insertDllName overwrites existing entries.
        /// </summary>
        private static Dictionary<string, string> m_mapDllNames;
        /// <summary>
        /// Maps a name to a count; insertPropString overwrites existing entries.
        /// </summary>
        private static Dictionary<string, int> m_mapPropStrings;

        #region Retrieve cached values
        /// <summary>
        /// A true result with a null desc means the type was marked through insert(Type,
        /// CacheType.Class) as having no XML description. Callers must handle that case as well as
        /// a real descriptor.
        /// </summary>
        public static bool find(Type type, out ClassDescriptor desc)
		{
            initializeClassMap();
            return m_classCache.find(type, out desc);
        }

        /// <summary>
        /// Same contract as the class lookup: true with a null desc for a type marked through
        /// CacheType.Enumeration.
        /// </summary>
        public static bool find(Type type, out EnumerationDescriptor desc)
		{
            initializeEnumMap();
            return m_enumCache.find(type, out desc);
        }

        public static bool findDllName(string orgName, out string newName)
        {
            initializeDllNamesMap();
            return m_mapDllNames.TryGetValue(orgName, out newName);
        }

        public static bool findPropString(string orgName, out int nCount)
        {
            initializePropStringsMap();
            return m_mapPropStrings.TryGetValue(orgName, out nCount);
        }

        internal static PropertyDescriptorCacheItem findPropertyDescriptors(System.Type type, bool comparablePropertiesOnly)
        {
            initializePropMap();

            return m_propCache.find(type, comparablePropertiesOnly);
        }
        #endregion

        #region Insert values into the caches
        /// <summary>
        /// Unlike the string maps, the descriptor caches keep the first descriptor stored for a
        /// type and ignore later inserts.
        /// </summary>
        public static void insert(Type type, ClassDescriptor desc)
		{
            initializeClassMap();
            m_classCache.insert(type, desc);
		}
        public static void insert(Type type, EnumerationDescriptor desc)
		{
            initializeEnumMap();
            m_enumCache.insert(type, desc);
		}
        public static void insertDllName(string orgName, string newName)
        {
            initializeDllNamesMap();
            m_mapDllNames[orgName] = newName;
        }
        public static void insertPropString(string orgName, int nCount)
        {
            initializePropStringsMap();
            m_mapPropStrings[orgName] = nCount;
        }
        public static void insertPropertyDescriptors(Type type, ArrayList propertyDescriptors, ArrayList classHierarchy, bool comparablePropertiesOnly)
        {
            initializePropMap();
            m_propCache.insert(type, propertyDescriptors, classHierarchy, comparablePropertiesOnly);
        }
        #endregion

        #region No cache entry supplementals
        /// <summary>
        /// Class and Enumeration add the type to the matching no-XML list. PropertyDescriptors
        /// throws ArgumentException, because that cache is filled only through
        /// insertPropertyDescriptors. Any other value does nothing.
        /// </summary>
        public static void insert(Type type, CacheType cache)
		{
			if(cache == CacheType.Class)
			{
                CacheManager.initializeClassMap();
				m_classCache.insert(type);
			}
            else if (cache == CacheType.Enumeration)
            {
                CacheManager.initializeEnumMap();
                m_enumCache.insert(type);
            }
			else if(cache == CacheType.PropertyDescriptors)
			{
				// only use the other insert method to wack performance
				throw new ArgumentException("insert with an arraylist of property descriptors only");
			}
		}
        #endregion

        #region Provider  caching
        /// <summary>
        /// Does nothing when both target ids are null, since getCache then returns null.
        /// </summary>
        public static void insertEquality(AutocadPropertyProvider provider, bool equal)
        {
            AutocadPropertyProviderCache cache = getCache(provider, true);
            if (cache != null)
                cache.insertEquality(provider, equal);
        }
        /// <summary>
        /// Looks up without creating a cache. Returning false with equal set to true means no
        /// result is stored, for example when no cache exists yet for the database or both ids are
        /// null.
        /// </summary>
        public static bool findEquality(AutocadPropertyProvider provider, out bool equal)
        {
            AutocadPropertyProviderCache cache = getCache(provider, false);
            if (cache != null)
                return cache.findEquality(provider, out equal);

            equal = true;
            return false; // equality unimportant
        }
        public static void insertProperties(AutocadPropertyProvider provider)
        {
            AutocadPropertyProviderCache cache = getCache(provider, true);
            if (cache != null)
                cache.insertProperties(provider);
        }
        public static bool findProperties(AutocadPropertyProvider provider, 
        out AutocadPropertyProvider cachedProvider)
        {
            cachedProvider = null;

            // Unlike findEquality, this lookup creates an empty cache for the database when none
            // exists, so a search alone can add an entry to m_mapProviderCache.
            AutocadPropertyProviderCache cache = getCache(provider, true);
            if (cache != null)
                cachedProvider = cache.findProperties(provider);

            return (cachedProvider != null);
        }
        #endregion

        #region cache management for changed blocks
        /// <summary>
        /// Drops every cached equality and provider result for one database. The caller passes a
        /// block table id, the same key getCache builds; a missing key is ignored.
        /// </summary>
        public static void clearProviderCache(ObjectId objIdBlockTable)
		{
            // remove this entry so that the dynamic view and others will reflect the changes
            if(m_mapProviderCache != null)
                m_mapProviderCache.Remove(objIdBlockTable);
		}
        #endregion

        #region Clear all the caches
        /// <summary>
        /// Only releases references. Each cache is recreated empty by its initialize method on next
        /// use, and providers already handed out stay with their callers.
        /// </summary>
        public static void clearAll()
        {
            if (m_classCache != null)
            {
                m_classCache = null;
            }
            if (m_enumCache != null)
            {
                m_enumCache = null;
            }
            if (m_propCache != null)
            {
                m_propCache = null;
            }
            if (m_mapProviderCache != null)
            {
                m_mapProviderCache = null;
            }
            if (m_mapDllNames != null)
            {
                m_mapDllNames = null;
            }
            if (m_mapPropStrings != null)
            {
                m_mapPropStrings = null;
            }
        }
        #endregion

        #region Handle AutocadPropertyProviderCache caches
        /// <summary>
        /// Returns null when both target ids are null, or when createCache is false and no cache
        /// exists for that database. With createCache true, a new empty cache is added and
        /// returned.
        /// </summary>
        static AutocadPropertyProviderCache getCache(AutocadPropertyProvider provider, bool createCache)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            AutocadPropertyProviderCache cache = null;
            ObjectId objIdBlockTable = getBlockTable(provider);
            if (!objIdBlockTable.IsNull)
            {
                initializeProviderCache();

                m_mapProviderCache.TryGetValue(objIdBlockTable, out cache);
                if(cache == null)
                {
                    if (createCache)
                    {
                        m_mapProviderCache.Add(objIdBlockTable, new AutocadPropertyProviderCache());
                        m_mapProviderCache.TryGetValue(objIdBlockTable, out cache);
                    }
                }
            }
            return cache;
        }

        /// <summary>
        /// Same lookup as the provider overload, but from two ids directly; it throws
        /// ArgumentNullException when both references are null or both wrap a null ObjectId.
        /// </summary>
        static AutocadPropertyProviderCache getCache(PMObjectId obj1, PMObjectId obj2, bool createCache)
        {
            if ((obj1 == null && obj2 == null) || (obj1.Id.IsNull && obj2.Id.IsNull))
                throw new ArgumentNullException("obj1 && obj2");

            AutocadPropertyProviderCache cache = null;
            ObjectId objIdBlockTable = getBlockTable(obj1, obj2);
            if (!objIdBlockTable.IsNull)
            {
                initializeProviderCache();

                m_mapProviderCache.TryGetValue(objIdBlockTable, out cache);
                if (cache == null)
                {
                    if (createCache)
                    {
                        m_mapProviderCache.Add(objIdBlockTable, new AutocadPropertyProviderCache());
                        m_mapProviderCache.TryGetValue(objIdBlockTable, out cache);
                    }
                }
            }
            return cache;
        }

        static ObjectId getBlockTable(AutocadPropertyProvider provider)
        {
            PMObjectId firstId = provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex1);
            PMObjectId secondId = provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex2);

            return getBlockTable(firstId, secondId);
        }

        /// <summary>
        /// Uses the first id when set, else the second, and returns the block table id of that id's
        /// database. For example, (null id, id in drawing D) keys the cache by D's block table, and
        /// two null ids yield ObjectId.Null.
        /// </summary>
        static ObjectId getBlockTable(PMObjectId obj1, PMObjectId obj2)
        {
            ObjectId objId = obj1.Id;
            if (objId.IsNull)
            {
                objId = obj2.Id;
            }
            if (!objId.IsNull)
            {
                return objId.Database.BlockTableId;
            }
            return ObjectId.Null;
        }
        #endregion

        #region HashMap instantiations

        /// <summary>
        /// Every find and insert calls its initializer first, because the fields are null before
        /// first use and again after clearAll.
        /// </summary>
        private static void initializeClassMap()
        {
            if (m_classCache == null)
            {
                m_classCache = new ClassDescriptorCache();
            }
        }
        private static void initializeEnumMap()
        {
            if (m_enumCache == null)
            {
                m_enumCache = new EnumerationDescriptorCache();
            }
        }
        private static void initializePropMap()
        {
            if (m_propCache == null)
            {
                m_propCache = new PropertyDescriptorCache();
            }
        }

        private static void initializeProviderCache()
        {
            if (m_mapProviderCache == null)
            {
                m_mapProviderCache = new Dictionary<ObjectId,AutocadPropertyProviderCache>();
            }
        }
        private static void initializeDllNamesMap()
        {
            if (m_mapDllNames == null)
            {
                m_mapDllNames = new Dictionary<string, string>();
            }
        }
        private static void initializePropStringsMap()
        {
            if (m_mapPropStrings == null)
            {
                m_mapPropStrings = new Dictionary<string, int>();
            }
        }
        #endregion

        // Private CTOR to prevent construction of instances.
        private CacheManager()
		{
		}
    };
} // namespace AcPropertyManagement
