/*
 * Holds one cached property descriptor list with its class hierarchy. The descriptor list is
 * copied on the way in and on every read, so callers never alter the cached list itself.
 */
using System.Collections;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    class PropertyDescriptorCacheItem
    {
        public PropertyDescriptorCacheItem(ArrayList propertyDescriptors, ArrayList classHierarchy)
        {
            // ArrayList.Clone is shallow, so the list is copied but the descriptor objects are
            // shared; the hierarchy list is kept by reference.
            m_propDescs = propertyDescriptors.Clone() as ArrayList;
            m_classHierarchy = classHierarchy;
        }
        public ArrayList PropertyDescriptors
        {
            get { return m_propDescs.Clone() as ArrayList; }
        }
        public ArrayList ClassHierarchy
        {
            get { return m_classHierarchy; }
        }
        // Private CTOR - prevent creation via this constructor
        private PropertyDescriptorCacheItem() { }

        ArrayList m_propDescs = new ArrayList();
        ArrayList m_classHierarchy = new ArrayList();
    }
}
