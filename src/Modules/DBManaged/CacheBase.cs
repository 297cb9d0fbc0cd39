/*
 * Base for the descriptor caches, keeping a list of types marked as having no XML description that
 * subclasses check before their own maps.
 */
using System;
using System.Collections;

namespace Autodesk.RalteLix.PropertyManagement
{
    abstract class CacheBase
    {
        /// <summary>
        /// Types without an XML description
        /// </summary>
        private ArrayList m_noXMLTypes = new ArrayList();

        protected CacheBase()
        {
        }

        public void insert(Type type)
        {
            if (!find(type))
            {
                m_noXMLTypes.Add(type);
            }
        }

        protected bool find(Type type)
        {
            bool found = false;
            // This is a linear search by Type reference, and insert relies on it to keep the list
            // free of duplicates.
            foreach (Type noXMLType in m_noXMLTypes)
            {
                if (noXMLType == type)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
