/*
 * Tests the object-properties wrappers by themselves: generic wrappers over plain objects,
 * collection wrappers over lists, and the wrapper that opens a drawing object from its id. Each
 * test first writes descriptors for the types it reads with Descriptors.Write. It then calls
 * collectProperties, and only after that reads values through the collected descriptors. Nested
 * objects and lists come back as further wrappers, so the tests walk down into them with the same
 * get calls.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// The object properties classes on their own.
    /// </summary>
    public class ObjectPropertiesTests
    {
        [Fact]
        public void GenericObjectPropertiesListValuesNestedObjectsAndCollectionItems()
        {
            // Descriptors must exist for every type reached, including the nested Panel and the
            // OpenMode enum, before properties are collected.
            Descriptors.Write(typeof(Shelf), typeof(Panel), typeof(OpenMode));
            GenericObjectProperties props = new GenericObjectProperties(
                new Shelf { Top = new Panel { Label = "A" }, Mode = OpenMode.ForWrite, Items = new Counts { 1, 2 } });

            Assert.True(props.collectProperties());

            // Display names come back sorted by name and carry a leading asterisk, as the written
            // descriptors give them.
            Assert.Equal(new[] { "*Items", "*Mode", "*Top" }, Descriptors.DisplayNames(props.PropertyDescriptors));
            IPropertyDescriptor mode = Descriptors.Find(props.PropertyDescriptors, "Mode");
            // The raw value is the enum member itself, while getValue and getFormattedValue both
            // give its display text.
            Assert.Equal(OpenMode.ForWrite, props.getRawValue(mode));
            Assert.Equal("*For write", props.getValue(mode));
            Assert.Equal("*For write", props.getFormattedValue(mode));
            // A property holding a plain object is returned as its own generic wrapper rather than
            // as the object.
            GenericObjectProperties top = Assert.IsType<GenericObjectProperties>(props.getValue(Descriptors.Find(props.PropertyDescriptors, "Top")));
            Assert.Equal("A", top.getValue(Descriptors.Find(top.PropertyDescriptors, "Label")));
            // A list-typed property is wrapped as a collection, with one descriptor per item
            // numbered from 1.
            CollectionObjectProperties items = Assert.IsType<CollectionObjectProperties>(props.getValue(Descriptors.Find(props.PropertyDescriptors, "Items")));
            Assert.Equal(new[] { "*Item 1", "*Item 2" }, Descriptors.DisplayNames(items.PropertyDescriptors));
            Assert.Equal(1, items.getValue((IPropertyDescriptor)items.PropertyDescriptors[0]));
            Assert.Equal(2, items.getValue((IPropertyDescriptor)items.PropertyDescriptors[1]));
            ((Counts)items.TargetObject).RemoveAt(1);
            // After removing an item, the list has fewer entries than the two item descriptors
            // collected earlier, and collectValues is expected to report false.
            Assert.False(items.collectValues());
        }

        [Fact]
        public void NullObjectsAndValuesAndUnnamedItemsReadWithoutErrors()
        {
            Descriptors.Write(typeof(Shelf), typeof(Panel), typeof(OpenMode));
            GenericObjectProperties props = new GenericObjectProperties(new Shelf());

            Assert.True(props.collectProperties());

            // A null nested object formats as an empty string rather than throwing.
            Assert.Equal(string.Empty, props.getFormattedValue(Descriptors.Find(props.PropertyDescriptors, "Top")));
            // With a null target there is no class to describe, so no common class descriptor is
            // found.
            Assert.Null(new GenericObjectProperties(null).CommonClassDescriptor);
            // An item descriptor with no index set shows index 0 in its description.
            Assert.Equal("*Item 0", new CollectionPropertyDescriptor { DisplayName = "Item" }.Description);
        }

        [Fact]
        public void AutocadObjectPropertiesReadTheObjectThroughItsId()
        {
            Descriptors.Write(typeof(Line), typeof(Curve));
            Database db = Drawing.New();
            // The wrapper is given only the id and opens the line itself.
            AutocadObjectProperties props = new AutocadObjectProperties(new PMObjectId(Drawing.AddLine(db, 0, 0, 3, 4)));

            Assert.True(props.collectProperties());

            Assert.Equal(typeof(Line).FullName, props.Name);
            Assert.Equal("*Line", props.DisplayName);
            // The line from (0,0) to (3,4) has length sqrt(9+16) = 5.
            Assert.Equal(5.0, props.getValue(Descriptors.Find(props.PropertyDescriptors, "Length")));
            // The end parameter of this line is also 5, and the formatted text drops the trailing
            // ".0".
            Assert.Equal("5", props.getFormattedValue(Descriptors.Find(props.PropertyDescriptors, "EndParam")));
        }
    }
}
