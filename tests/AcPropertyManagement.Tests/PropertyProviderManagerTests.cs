/*
 * Registers and unregisters custom provider factories with the shared manager and checks which
 * provider a pair of shelves then gets. An Append factory adds its provider next to the built-in
 * one. An Override factory replaces the built-in one. Because the manager is a single shared
 * instance, each test unregisters its factory in a finally block. Otherwise the registration would
 * leak into later tests.
 */
using System;
using Autodesk.RalteLix;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    public class PropertyProviderManagerTests
    {
        /// <summary>
        /// getInstance returns the one manager for the process, so registrations made here are
        /// visible to every test.
        /// </summary>
        private readonly PropertyProviderManager m_manager = PropertyProviderManager.getInstance();
        private readonly Shelf m_shelf1 = new Shelf { Top = new Panel { Label = "A" } };
        private readonly Shelf m_shelf2 = new Shelf { Top = new Panel { Label = "B" } };

        public PropertyProviderManagerTests()
        {
            // Both Shelf and the nested Panel need descriptors before any provider can collect
            // their properties.
            Descriptors.Write(typeof(Shelf), typeof(Panel));
        }

        /// <summary>
        /// Collects the built-in provider for the two shelves and returns the first
        /// appended-provider descriptor, or null when no factory appended one.
        /// </summary>
        private AdditionalProviderPropertyDescriptor appended()
        {
            GenericPropertyProvider provider = new GenericPropertyProvider(m_shelf1, m_shelf2);
            Assert.True(provider.collectProperties());
            foreach (object pd in provider.PropertyDescriptors)
            {
                if (pd is AdditionalProviderPropertyDescriptor)
                    return (AdditionalProviderPropertyDescriptor)pd;
            }
            return null;
        }

        [Fact]
        public void AnAppendFactoryRegisteredByTypeAddsAProvider()
        {
            // TopPanelFactory defaults to Append behaviour, so the built-in provider gains an
            // extra descriptor instead of being replaced.
            m_manager.registerCustomProviderFactory(typeof(TopPanelFactory));
            try
            {
                // Reading the appended descriptor on shelf 1 yields the factory's provider, whose
                // first object is that shelf's top panel.
                IPropertyProvider added = (IPropertyProvider)appended().getValue(m_shelf1);
                Assert.Same(m_shelf1.Top, added.objectAt(0));
                Assert.Equal(PropertyCollectionBehaviorType.Append, added.Behavior);

                // Registering the same factory type a second time is rejected with an
                // ArgumentException.
                ArgumentException twice = Assert.Throws<ArgumentException>(() => m_manager.registerCustomProviderFactory(typeof(TopPanelFactory)));
                Assert.Equal("Custom provider factory already registered.", twice.Message);
            }
            finally
            {
                // Unregistering in finally keeps a failed assertion from leaving the factory
                // registered for other tests.
                m_manager.unregisterCustomProviderFactory(typeof(TopPanelFactory));
            }
            // Once the factory is gone, the built-in provider has no appended descriptor.
            Assert.Null(appended());

            // A type that does not implement IPropertyProviderFactory cannot be registered.
            ArgumentException noFactory = Assert.Throws<ArgumentException>(() => m_manager.registerCustomProviderFactory(typeof(Shelf)));
            Assert.Equal("Factory type does not implement IPropertyProviderFactory.", noFactory.Message);
        }

        [Fact]
        public void AnOverrideFactoryRegisteredByInstanceReplacesTheBuiltInProvider()
        {
            TopPanelFactory factory = new TopPanelFactory { Behavior = PropertyCollectionBehaviorType.Override };
            // Registration by instance keeps the Behavior set on that object, here Override.
            m_manager.registerCustomProviderFactory(factory);
            try
            {
                // The manager hands back the factory's provider, built over the top panels instead
                // of the shelves.
                IPropertyProvider provider = m_manager.createProvider(m_shelf1, m_shelf2, "Shelf", "Shelf", null);
                Assert.Same(m_shelf1.Top, provider.objectAt(0));
                Assert.Equal(PropertyCollectionBehaviorType.Override, provider.Behavior);
                // An Override factory does not append to the built-in provider, so no extra
                // descriptor appears.
                Assert.Null(appended());
            }
            finally
            {
                // An instance-registered factory is removed by passing the same instance.
                m_manager.unregisterCustomProviderFactory(factory);
            }
            IPropertyProvider builtIn = m_manager.createProvider(m_shelf1, m_shelf2, "Shelf", "Shelf", null);
            Assert.IsType<GenericPropertyProvider>(builtIn);
            // Without the factory, the built-in generic provider wraps the shelves themselves.
            Assert.Same(m_shelf1, builtIn.objectAt(0));
        }
    }
}
