using System;
using System.Xml.Serialization;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// One enumeration member with its localized name and description. Equality and hashing use
    /// only the internal Name.
    /// </summary>
    public class EnumerationItemDescriptor
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public EnumerationItemDescriptor()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The internal name of the enumeration item.</param>
        public EnumerationItemDescriptor (string name)
        {
            m_internalName = name;
            // Localized text is filled in only for fields that are still empty.
            initialize();
        }

        /// <summary>
        /// Returns and sets the <c>Name</c> of the EnumerationItemDescriptor class instance.
        /// </summary>
        [XmlAttribute]
        public string Name 
        {
            get
            {
                return m_internalName;
            }
            set
            {
                m_internalName = value;
            }
        }

        /// <summary>
        /// Returns and sets the <c>LocalName</c> of the EnumerationItemDescriptor class instance.
        /// </summary>
        public string LocalName 
        {
            get
            {
                return m_localName;
            }
            set
            {
                m_localName = value;
            }
        }
       
        /// <summary>
        /// Returns and sets the <c>LocalDescription</c> of the EnumerationItemDescriptor class instance.
        /// </summary>
        public string LocalDescription 
        { 
            get
            {
                return m_localDescription;
            }
            set
            {
                m_localDescription = value;
            }
        }

        /// <summary>
        /// Check for equivalence between two <c>EnumerationItemDescriptors</c>.
        /// </summary>
        /// <param name="other">The <c>Object</c> to be compared to the <c>EnumerationItemDescriptor</c>.</param>
        /// <returns>true if they are equivalent; otherwise, false.</returns>
        public override bool Equals(object other)
        {
            if (other is EnumerationItemDescriptor)
            {
                EnumerationItemDescriptor enumItem = other as EnumerationItemDescriptor;
                // LocalName and LocalDescription are ignored, so items with the same internal name
                // are equal even if their localizations differ.
                return enumItem.Name == Name;
            }
            return false;
        }

        /// <summary>
        /// Calculates a hash for the given instance. 
        /// </summary>
        /// <returns>A hash value for use in hash tables (and associative arrays).</returns>
        public override int GetHashCode() 
        {  
            // Consistent with Equals because it hashes only Name. A null Name set through the
            // property throws here.
            return Name.GetHashCode();
        }

        protected void initialize()
        {
            // An empty internal name skips localization, so both localized fields stay empty.
            if (m_internalName.Length != 0)
            {
                if (m_localDescription.Length == 0)
                {
                    m_localDescription = PropertyUtilities.localizeDescription(m_internalName, false, true);
                }
                if (m_localName.Length == 0)
                {
                    m_localName = PropertyUtilities.localizeName(m_internalName, true);
                }
            }
        }

        /// <summary>
        /// The fields start empty rather than null, so the Length checks in initialize work even
        /// for an empty name.
        /// </summary>
        private string m_internalName = string.Empty;
        private string m_localName = string.Empty;
        private string m_localDescription = string.Empty;


    }
}
