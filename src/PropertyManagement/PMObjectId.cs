/*
 * Mutable holder pairing an AutoCAD ObjectId with an optional collection of ids for a
 * block-reference path. Both are read-write properties in the "Miscellaneous" category. The
 * parameterless constructor leaves Id at its default value and BlockRefPath null. The collection
 * is stored by reference, so later changes to it remain visible here.
 */
using System.ComponentModel;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    public class PMObjectId
    {
        private ObjectId m_id;
        private ObjectIdCollection m_blockRefPath;

        public PMObjectId()
        {
        }

        public PMObjectId(ObjectId id)
        {
            m_id = id;
        }

        public PMObjectId(ObjectId id, ObjectIdCollection blockRefPath)
        {
            m_id = id;
            m_blockRefPath = blockRefPath;
        }

        [Category("Miscellaneous")]
        public ObjectId Id
        {
            get
            {
                return m_id;
            }

            set
            {
                m_id = value;
            }
        }

        [Category("Miscellaneous")]
        public ObjectIdCollection BlockRefPath
        {
            get
            {
                return m_blockRefPath;
            }

            set
            {
                m_blockRefPath = value;
            }
        }
    }
}
