/*
 * Exposes a property provider object as a property value. Each constructor passes the names to
 * SimplePropertyDescriptor, stores the provider and registers the descriptor as its own value
 * provider. As a result, the inherited getValue calls getPropertyValue, which returns the stored
 * provider.
 */
using System.Xml.Serialization;

namespace Autodesk.RalteLix.PropertyManagement
{
    public class AdditionalProviderPropertyDescriptor : SimplePropertyDescriptor, IPropertyValueProvider
    {
        protected IPropertyProvider m_provider;

        /// <summary>
        /// Leaves m_provider null and ValueProvider unset, so getValue returns null until both are
        /// assigned.
        /// </summary>
        protected AdditionalProviderPropertyDescriptor()
        {
        }

        /// <summary>
        /// provider.Name is read in the base call before initialize runs, so a null provider throws
        /// here.
        /// </summary>
        public AdditionalProviderPropertyDescriptor(IPropertyProvider provider) : 
            base(provider.Name)
        {
            initialize(provider);
        }

        public AdditionalProviderPropertyDescriptor(IPropertyProvider provider, string internalName) :
            base(internalName)
        {
            initialize(provider);
        }

        public AdditionalProviderPropertyDescriptor(IPropertyProvider provider, string internalName, string displayName) :
            base(internalName, displayName)
        {
            initialize(provider);
        }

        public AdditionalProviderPropertyDescriptor(IPropertyProvider provider, string internalName, string displayName, string description) :
            base(internalName, displayName, description)
        {
            initialize(provider);
        }

        void initialize(IPropertyProvider provider)
        {
            m_provider = provider;

            ValueProvider = this;
        }

        /// <summary>
        /// The obj argument is ignored; every object gets the same provider back unless an override
        /// computes its own value.
        /// </summary>
        public virtual object getPropertyValue(object obj)
        {
            return m_provider;
        }

        void initializeValueProvider()
        {
            ValueProvider = this;
        }
    }
}
