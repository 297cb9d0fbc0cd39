/*
 * Checks GenericPropertyProvider and GenericObjectProperties on plain objects: which values
 * differ, unreadable values, inherited properties excluded from comparisons, and the exact-class
 * option. The Panel, WidePanel and Gauge descriptors are written first, because the providers read
 * them.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    public class GenericPropertyProviderTests
    {
        [Fact]
        public void FindsTheOneDifferingValueOfTwoPlainObjects()
        {
            Descriptors.Write(typeof(Panel));
            // Only Label differs, "A" against "B"; Width is 2.0 on both.
            GenericPropertyProvider provider = new GenericPropertyProvider(
                new Panel { Label = "A", Width = 2.0 }, new Panel { Label = "B", Width = 2.0 });

            Assert.True(provider.collectProperties());

            List<string> differing = new List<string>();
            foreach (IPropertyDescriptor pd in provider.PropertyDescriptors)
            {
                // Compares each value with the equality rule the providers use, so exactly the
                // differing names are collected.
                if (!PropertyUtilities.valuesAreEqual(provider.objectPropertiesAt(0).getValue(pd), provider.objectPropertiesAt(1).getValue(pd), pd))
                    differing.Add(pd.Name);
            }
            Assert.Equal(new[] { "Label" }, differing);
            Assert.Equal(2, provider.PropertyDescriptors.Count);
            Assert.False(provider.arePropertiesEquivalent());
            // indexOf finds the second object at position 1.
            Assert.Equal(1, provider.indexOf(provider.objectAt(1)));
            // Setting AllowNullObjects on the provider is expected to pass on to the objects'
            // properties.
            provider.AllowNullObjects = false;
            Assert.False(provider.objectPropertiesAt(0).AllowNullObjects);
        }

        [Fact]
        public void AValueThatCannotBeReadFailsTheCollection()
        {
            Descriptors.Write(typeof(Gauge));

            // A Gauge value cannot be read, which fails the collection both for a pair and for a
            // single object.
            Assert.False(new GenericPropertyProvider(new Gauge(), new Gauge()).collectProperties());
            Assert.False(new GenericObjectProperties(new Gauge()).collectProperties());
        }

        [Fact]
        public void AnInheritedPropertyLeftOutOfComparisonsIsStillListed()
        {
            Descriptors.Write(typeof(Panel), typeof(WidePanel));
            // Target is the base class's descriptor, which WidePanel inherits through its own
            // file.
            Descriptors.Exclude(typeof(Panel), "Label");
            GenericObjectProperties props = new GenericObjectProperties(new WidePanel());

            Assert.True(props.collectProperties());
            // The WidePanel file is deleted right after collecting, so it does not exist when
            // other tests run.
            File.Delete(PropertyUtilities.getStorageName(typeof(WidePanel)));

            Assert.NotNull(Descriptors.Find(props.PropertyDescriptors, "Label"));
        }

        [Fact]
        public void ExactClassTypeEquivalenceRequiresTheSameClass()
        {
            Descriptors.Write(typeof(Panel));
            Panel panel = new Panel { Label = "A" };
            WidePanel wide = new WidePanel { Label = "A" };

            // Without the exact-class flag, a Panel and a WidePanel with equal values collect and
            // count as equivalent.
            Assert.True(new GenericPropertyProvider(panel, wide).collectProperties());
            Assert.True(new GenericPropertyProvider(panel, wide).arePropertiesEquivalent());
            // The third argument requires the same class, so the mixed pair neither collects nor
            // counts as equivalent.
            Assert.False(new GenericPropertyProvider(panel, wide, true).collectProperties());
            Assert.False(new GenericPropertyProvider(panel, wide, true).arePropertiesEquivalent());
        }
    }
}
