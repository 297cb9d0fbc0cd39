/*
 * Checks that CollectionPropertyProvider compares two collections item by item, including
 * collections of unequal length, and that the disposable variant disposes both compared values.
 * Descriptors for Counts and Bin are written before each test, because the providers read them.
 */
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    public class CollectionPropertyProviderTests
    {
        public CollectionPropertyProviderTests()
        {
            Descriptors.Write(typeof(Counts), typeof(Bin));
        }

        [Fact]
        public void ComparesTwoCollectionsItemByItem()
        {
            // Display names count from one, while objectPropertiesAt and the descriptor list count
            // from zero, so index 1 is the second item: 2 against 5, which makes the collections
            // differ.
            CollectionPropertyProvider provider = new CollectionPropertyProvider(new Counts { 1, 2, 3 }, new Counts { 1, 5, 3 });

            Assert.True(provider.collectProperties());

            Assert.Equal(new[] { "*Item 1", "*Item 2", "*Item 3" }, Descriptors.DisplayNames(provider.PropertyDescriptors));
            Assert.Equal(5, provider.objectPropertiesAt(1).getValue((IPropertyDescriptor)provider.PropertyDescriptors[1]));
            Assert.False(provider.arePropertiesEquivalent());
            Assert.True(new CollectionPropertyProvider(new Counts { 1, 2 }, new Counts { 1, 2 }).arePropertiesEquivalent());
        }

        [Fact]
        public void CollectionsOfDifferentCountsDiffer()
        {
            // The descriptor count follows the longer collection (3 for 2 against 3 items), and
            // the unmatched item makes the pair non-equivalent in either order.
            CollectionPropertyProvider longerFirst = new CollectionPropertyProvider(new Counts { 1, 2, 3 }, new Counts { 1, 2 });
            CollectionPropertyProvider longerSecond = new CollectionPropertyProvider(new Counts { 1, 2 }, new Counts { 1, 2, 3 });

            Assert.True(longerSecond.collectProperties());
            Assert.Equal(3, longerSecond.PropertyDescriptors.Count);
            Assert.False(longerFirst.arePropertiesEquivalent());
            Assert.False(longerSecond.arePropertiesEquivalent());
        }

        [Fact]
        public void DisposableProviderReleasesTheValues()
        {
            // Equal contents keep the pair equivalent; Dispose is then expected to set Disposed on
            // both collections, not only on the first.
            Bin first = new Bin { 4 }, second = new Bin { 4 };
            DisposableCollectionPropertyProvider provider = new DisposableCollectionPropertyProvider(first, second);
            Assert.True(provider.collectProperties());
            Assert.True(provider.arePropertiesEquivalent());

            provider.Dispose();

            Assert.True(first.Disposed);
            Assert.True(second.Disposed);
        }
    }
}
