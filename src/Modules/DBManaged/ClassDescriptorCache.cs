/*
 * Maps types to class descriptors, on top of CacheBase's list of types marked as having no XML
 * description.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;


namespace Autodesk.RalteLix.PropertyManagement
{
    class ClassDescriptorCache : CacheBase
    {
        Dictionary<System.Type, ClassDescriptor> m_mapTypeToClassDesc =
            new Dictionary<System.Type, ClassDescriptor>();

        public ClassDescriptorCache()
        {
        }
        public void insert( Type type, ClassDescriptor desc )
        {
            if (!m_mapTypeToClassDesc.ContainsKey(type))
            {
                m_mapTypeToClassDesc[type] = desc;
            }
        }
        public bool find(Type type, out ClassDescriptor desc)
        {
            desc = null;
            // A marked type returns true with desc left null before the map is read, so it never
            // yields a stored descriptor.
            if (find(type))
                return true;

            return m_mapTypeToClassDesc.TryGetValue(type, out desc);
        }
    }
}
