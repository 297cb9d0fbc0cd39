/*
 * Checks PropertyManager.getProperties and the AutocadPropertyProvider it returns over two drawing
 * objects: nested providers, display names, equivalence, the two filters, null ids and per-drawing
 * caching. Each test gets a new drawing with two lines, (0,0)-(3,4) of length 5 and (0,0)-(1,0) of
 * length 1, and compares Tag entities that point at them. Descriptor files for Tag, Point3d, Line
 * and Curve are written first, because the provider reads names and compare settings from them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// PropertyManager with AutocadPropertyProvider, as the Properties palette uses them.
    /// </summary>
    public class AutocadPropertyProviderTests
    {
        private readonly Database m_db;
        private readonly ObjectId m_line1, m_line2;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with freshly written
        /// descriptors and its own drawing as the active document.
        /// </summary>
        public AutocadPropertyProviderTests()
        {
            Descriptors.Write(typeof(Tag), typeof(Point3d), typeof(Line), typeof(Curve));
            m_db = Drawing.New();
            m_line1 = Drawing.AddLine(m_db, 0, 0, 3, 4);
            m_line2 = Drawing.AddLine(m_db, 0, 0, 1, 0);
        }

        /// <summary>
        /// Every tag sits at (1,2,0), so two tags differ only through Target and the lines it
        /// points at.
        /// </summary>
        private ObjectId addTag(ObjectId target)
        {
            return Drawing.Add(m_db, new Tag { Target = target, Position = new Point3d(1, 2, 0) });
        }

        [Fact]
        public void CollectsNamesDescriptorsAndNestedProvidersOfTwoObjects()
        {
            Assert.True(PropertyManager.isEnvironmentInitialized());
            AutocadPropertyProvider provider = new PropertyManager().getProperties(addTag(m_line1), addTag(m_line2));

            Assert.True(provider.collectProperties());

            Assert.Equal(typeof(Tag).FullName, provider.Name);
            Assert.Equal("*Tag", provider.DisplayName);
            Assert.Equal(new[] { "*Position", "*Target" }, Descriptors.DisplayNames(provider.PropertyDescriptors));
            // Position holds a Point3d, so its value is itself a provider over both points; both
            // are (1,2,0) and therefore equivalent.
            IPropertyProvider positions = (IPropertyProvider)provider.objectPropertiesAt(0).getValue(Descriptors.Find(provider.PropertyDescriptors, "Position"));
            Assert.Equal(new Point3d(1, 2, 0), positions.objectAt(1));
            Assert.Equal(new[] { "*X", "*Y", "*Z" }, Descriptors.DisplayNames(positions.PropertyDescriptors));
            Assert.True(positions.arePropertiesEquivalent());
            // Target yields a nested AutocadPropertyProvider over the two lines; their lengths, 5
            // and 1, differ, and that difference also makes the outer tag provider non-equivalent.
            AutocadPropertyProvider targets = Assert.IsType<AutocadPropertyProvider>(provider.objectPropertiesAt(0).getValue(Descriptors.Find(provider.PropertyDescriptors, "Target")));
            Assert.Equal(m_line2, targets.objectIdAt(1).Id);
            Assert.Equal(1.0, targets.objectPropertiesAt(1).getValue(Descriptors.Find(targets.PropertyDescriptors, "Length")));
            Assert.False(targets.arePropertiesEquivalent());
            Assert.False(provider.arePropertiesEquivalent());
            Assert.False(provider.areEquivalent());
        }

        [Fact]
        public void DifferencesOnlyKeepsTheDifferingValues()
        {
            AutocadPropertyProvider provider = new PropertyManager().getProperties(addTag(m_line1), addTag(m_line2));
            // Set before collecting: Position is equal on both tags and comes back null, while
            // Target differs and keeps its value.
            provider.DifferencesOnly = true;

            Assert.True(provider.collectProperties());

            Assert.Null(provider.objectPropertiesAt(0).getValue(Descriptors.Find(provider.PropertyDescriptors, "Position")));
            Assert.NotNull(provider.objectPropertiesAt(0).getValue(Descriptors.Find(provider.PropertyDescriptors, "Target")));
        }

        [Fact]
        public void AnExcludedPropertyIsListedButNotCompared()
        {
            // Rewrites Tag's descriptor with Target marked Exclude before the tags are added.
            // Target stays listed but no longer counts, so the two tags are equivalent despite
            // pointing at different lines, and ComparablePropertiesOnly drops Target from the
            // list.
            Descriptors.Exclude(typeof(Tag), "Target");
            ObjectId tag1 = addTag(m_line1), tag2 = addTag(m_line2);

            AutocadPropertyProvider provider = new PropertyManager().getProperties(tag1, tag2);
            Assert.True(provider.collectProperties());
            Assert.Equal(new[] { "*Position", "*Target" }, Descriptors.DisplayNames(provider.PropertyDescriptors));
            Assert.True(provider.arePropertiesEquivalent());

            AutocadPropertyProvider comparable = new PropertyManager().getProperties(tag1, tag2);
            comparable.ComparablePropertiesOnly = true;
            Assert.True(comparable.collectProperties());
            Assert.Equal(new[] { "*Position" }, Descriptors.DisplayNames(comparable.PropertyDescriptors));
        }

        [Fact]
        public void ANestedObjectThatCannotBeOpenedFailsTheCollection()
        {
            // Both tags target the block table, which the test expects cannot be opened as a
            // nested object; the second, fresh request checks that the failure repeats.
            ObjectId tag1 = addTag(m_db.BlockTableId), tag2 = addTag(m_db.BlockTableId);

            Assert.False(new PropertyManager().getProperties(tag1, tag2).collectProperties());
            Assert.False(new PropertyManager().getProperties(tag1, tag2).collectProperties());
        }

        [Fact]
        public void NullObjectsAreEquivalentOnlyToEachOther()
        {
            PropertyManager manager = new PropertyManager();
            ObjectId tag = addTag(m_line1);

            // With ObjectId.Null on one side, the display name still comes from the real tag and
            // the null side's values are null; a null against an object is not equivalent in
            // either order, but two nulls are.
            AutocadPropertyProvider oneNull = manager.getProperties(tag, ObjectId.Null);
            Assert.True(oneNull.collectProperties());
            Assert.Equal("*Tag", oneNull.DisplayName);
            Assert.Null(oneNull.objectPropertiesAt(1).getValue(Descriptors.Find(oneNull.PropertyDescriptors, "Position")));
            Assert.False(oneNull.arePropertiesEquivalent());
            Assert.False(manager.getProperties(ObjectId.Null, tag).areEquivalent());
            Assert.True(manager.getProperties(ObjectId.Null, ObjectId.Null).arePropertiesEquivalent());
        }

        [Fact]
        public void ResultsAreCachedPerDrawingUntilCleared()
        {
            // Kept as a reference so its Position can be changed after the first collection.
            Tag changing = new Tag { Target = m_line1, Position = new Point3d(1, 2, 0) };
            PMObjectId first = new PMObjectId(addTag(m_line1)), second = new PMObjectId(Drawing.Add(m_db, changing));
            PropertyManager manager = new PropertyManager();
            AutocadPropertyProvider provider = manager.getProperties(first, second);
            Assert.True(provider.collectProperties());
            Assert.True(provider.arePropertiesEquivalent());

            changing.Position = new Point3d(0, 0, 0);
            // The same manager returns the cached values, the very same PropertyValues instance,
            // so the moved position goes unseen and the tags still count as equivalent.
            AutocadPropertyProvider cached = manager.getProperties(first, second);
            Assert.True(cached.collectProperties());
            Assert.Same(((PropertiesBase)provider.objectPropertiesAt(0)).PropertyValues, ((PropertiesBase)cached.objectPropertiesAt(0)).PropertyValues);
            Assert.True(cached.arePropertiesEquivalent());

            // Clearing the cache keyed by this drawing's block table id makes the next request
            // read the moved position, (0,0,0) against (1,2,0).
            CacheManager.clearProviderCache(m_db.BlockTableId);
            Assert.False(manager.getProperties(first, second).arePropertiesEquivalent());
        }
    }
}
