/*
 * Holds two PMObjectId values as a fixed pair used as a dictionary key for per-pair caches. Equals
 * compares both positions in order, so (a, b) and (b, a) are different keys.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    class AecObjectIdPair
    {
        protected PMObjectId m_obj1;
        protected PMObjectId m_obj2;

        public AecObjectIdPair(PMObjectId obj1, PMObjectId obj2)
        {
            m_obj1 = obj1;
            m_obj2 = obj2;
        }

        public PMObjectId FirstId
        {
            get { return m_obj1; }
        }

        public PMObjectId SecondId
        {
            get { return m_obj2; }
        }

        public override bool Equals(object other)
        {
           AecObjectIdPair pair = null;
            if (other is AecObjectIdPair)
            {
                pair = other as AecObjectIdPair;

                // NOTE: ObjectIds here may not be correct!
                return this.FirstId == pair.FirstId && this.SecondId == pair.SecondId;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash joins the two ids' string forms in order, so it follows the same
            // order-sensitive pairing as Equals.
            string hashString = FirstId.ToString() + SecondId.ToString();
            return hashString.GetHashCode();
        }
    }
}
