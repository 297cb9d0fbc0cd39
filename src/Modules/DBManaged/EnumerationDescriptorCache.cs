/*
 * Enumeration counterpart of ClassDescriptorCache: a type-to-descriptor map plus CacheBase's list
 * of types marked as having no XML description.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    class EnumerationDescriptorCache : CacheBase
    {
        Dictionary<System.Type, EnumerationDescriptor> m_mapTypeToEnumDesc =
            new Dictionary<System.Type, EnumerationDescriptor>();

        public EnumerationDescriptorCache()
        {
        }
        public void insert(Type type, EnumerationDescriptor desc)
        {
            // The first descriptor stored for a type is kept; later inserts for it are ignored.
            if (!m_mapTypeToEnumDesc.ContainsKey(type))
            {
                m_mapTypeToEnumDesc[type] = desc;
            }
        }
        public bool find(Type type, out EnumerationDescriptor desc)
        {
            desc = null;
            // Marked types answer true with a null descriptor without reading the map.
            if (find(type))
                return true;

            return m_mapTypeToEnumDesc.TryGetValue(type, out desc);
        }
    }
}
