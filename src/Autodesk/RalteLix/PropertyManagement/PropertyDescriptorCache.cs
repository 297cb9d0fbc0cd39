/*
 * Caches property descriptor lists and class hierarchies per Type, in two separate maps chosen by
 * whether only comparable properties were collected. insert checks its arguments and stores a new
 * entry only when the type is not already in the chosen map. find reads that same map and returns
 * null on a miss.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.RalteLix.PropertyManagement
{
    internal class PropertyDescriptorCache
    {
        public PropertyDescriptorCache ()
        {
        }

        public void insert (Type type, ArrayList propertyDescriptors, ArrayList classHierarchy, bool comparablePropertiesOnly)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (propertyDescriptors == null)
            {
                throw new ArgumentNullException("propertyDescriptors");
            }
            if (classHierarchy == null)
            {
                throw new ArgumentNullException("classHierarchy");
            }
            // Every element must implement IPropertyDescriptor, and one wrong element rejects the
            // whole call before anything is stored.
            foreach (object o in propertyDescriptors)
            {
                if (!(o is IPropertyDescriptor))
                {
                    throw new ArgumentException("propertyDescriptors");
                }
            }
            foreach (object x in classHierarchy)
            {
                if (!(x is ClassDescriptor))
                {
                    throw new ArgumentException("classHierarchy");
                }
            }            
            PropertyDescriptorCacheItem item = new PropertyDescriptorCacheItem(propertyDescriptors, classHierarchy);
            if (comparablePropertiesOnly)
            {
                // The first insert for a type wins, and later inserts for the same type and flag
                // are ignored without replacing it.
                if (!m_mapPropertiesComparableOnly.ContainsKey(type))
                {
                    m_mapPropertiesComparableOnly [type] = item;
                }
            }
            else
            {
                if (!m_mapPropertiesAll.ContainsKey(type))
                {
                    m_mapPropertiesAll [type] = item;
                }
            }
        }

        public PropertyDescriptorCacheItem find (Type type, bool comparablePropertiesOnly)
        {
            PropertyDescriptorCacheItem item = null;
            if (comparablePropertiesOnly)
            {
                // TryGetValue leaves item null when the type is absent, so callers must treat null
                // as a cache miss; a null type throws ArgumentNullException here.
                m_mapPropertiesComparableOnly.TryGetValue(type, out item);
            }
            else
            {
                m_mapPropertiesAll.TryGetValue(type, out item);
            }
            return item;
        }

        private Dictionary<Type, PropertyDescriptorCacheItem> m_mapPropertiesAll = new Dictionary<Type, PropertyDescriptorCacheItem>();
        private Dictionary<Type, PropertyDescriptorCacheItem> m_mapPropertiesComparableOnly = new Dictionary<Type, PropertyDescriptorCacheItem>();
    }
}
