using System;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// A <c>GenericObjectProperties</c> object gathers information about the properties of a .NET Object
    /// </summary>
    public class GenericObjectProperties : PropertiesBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GenericObjectProperties ()
            : base ()
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="obj"> The <c>Object</c> to collect properties information from</param>
        public GenericObjectProperties (Object obj)
        {
            // No parent holder is given, so this instance is a root.
            m_obj = obj;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="obj"> The <c>Object</c> to collect properties information from</param>
        /// <param name="parent"> The parent properties object</param>
        public GenericObjectProperties (Object obj, IObjectProperties parent)
            : base(parent)
        {
            m_obj = obj;
        }

        /// <summary>
        /// Collects the types of the <c>Object</c> for all classes in the heritage hierarchy
        /// </summary>
        /// <remarks>Types are collected for classes in the .NET Framework and Interfaces</remarks>
        public override void getTypes()
        {          
            // Fills the inherited m_types in place for the current target.
            getTypes(m_obj, ref m_types);
        }

        /// <summary>
        /// Stores the target object property values. 
        /// </summary>
        /// <returns><c>true</c> if all the property values were successfully collected, <c>false</c> otherwise.</returns>
        public override bool collectValues()
        {                        
            return collectValues(m_obj);            
        }

        /// <summary>
        /// Returns <c>true</c> if the target <c>Object</c> is <c>null</c> and <c>false</c> otherwise
        /// </summary>
        public override bool isObjectNull() 
        {
            return m_obj == null;
        }

        /// <summary>
        /// Gets the <c>Object</c> currently targeted
        /// </summary>
        /// <returns>the <c>Object</c> associated with the <c>GenericObjectProperties</c> instance</returns>
        protected override Object getTargetObject() 
        {
            return m_obj;
        }

        /// <summary>
        /// Sets the target <c>Object</c> 
        /// </summary>
        /// <param name="obj">the <c>Object</c> associated with the <c>GenericObjectProperties</c> instance</param>
        protected override void setTargetObject(Object obj) 
        {
            m_obj = obj;
        }

        /// <summary>
        /// Creates a <c>GenericObjectProperties</c> instance for the specified <c>Object</c>
        /// </summary>
        /// <param name="subObject"> the <c>Object</c> to create the instance for </param>
        /// <returns>A <c>GenericObjectProperties</c> instance containing information on the properties for the specified object.</returns>
        /// <param name="strName">The name of the object.</param>
        /// <param name="parent">The parent <c>PropertiesBase</c> object.</param>
        internal static GenericObjectProperties createProperties(object subObject, string strName, PropertiesBase parent)
        {
            // A null object produces no holder at all, rather than an empty one.
            if (subObject == null)
            {
                return null;
            }
            GenericObjectProperties properties = new GenericObjectProperties(subObject, parent);
            // A null name is stored as an empty string.
            properties.Name = strName == null ? string.Empty : strName;
            // Properties are collected eagerly, so the returned holder is already populated.
            properties.collectProperties();
            return properties; 
        }

        private Object m_obj;
    }
}
