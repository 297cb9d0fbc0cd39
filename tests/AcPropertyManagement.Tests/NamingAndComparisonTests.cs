/*
 * Checks the shared rules: turning internal names into display text, choosing a compare state,
 * replacing values by state names, tolerant equality of numbers and collections, and counting
 * composite format items. Equality depends on the descriptor's unit type, so the unit helper
 * builds a one-value descriptor for each case.
 */
using System.Collections.Generic;
using Autodesk.RalteLix;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// The rules for names, compare states and equal values that every job rests on.
    /// </summary>
    public class NamingAndComparisonTests
    {
        private static SimplePropertyDescriptor unit(BuiltinType type)
        {
            SimplePropertyDescriptor pd = new SimplePropertyDescriptor("Value");
            pd.UnitType = type;
            return pd;
        }

        [Fact]
        public void InternalNamesAreConvertedForDisplay()
        {
            // The expected text suggests "Db" and "Imp" are expanded as abbreviations, the
            // capitals split into words, and a description sentence added.
            EnumerationItemDescriptor dbImpId = new EnumerationItemDescriptor("DbImpId");

            Assert.Equal("*Database implementation", dbImpId.LocalName);
            Assert.Equal("*Specifies the database implementation.", dbImpId.LocalDescription);
            Assert.Equal("*Number of vertices", new EnumerationItemDescriptor("NumberOfVertices").LocalName);
            // "Count" at the end becomes "Number of", and "isClosed" keeps its lower-case start.
            Assert.Equal("*Number of lines", new EnumerationItemDescriptor("LineCount").LocalName);
            Assert.Equal("*is closed", new EnumerationItemDescriptor("isClosed").LocalName);
        }

        [Fact]
        public void TheCompareStateFollowsWhichObjectsAndValuesExist()
        {
            // With the first four arguments true, the fifth decides between Equal and NotEqual.
            Assert.Equal(CompareState.Equal, PropertyUtilities.getCompareState(true, true, true, true, true));
            Assert.Equal(CompareState.NotEqual, PropertyUtilities.getCompareState(true, true, true, true, false));
            // With the third false, the fourth decides: true gives Present, false gives
            // NotApplicable.
            Assert.Equal(CompareState.Present, PropertyUtilities.getCompareState(true, true, false, true, false));
            Assert.Equal(CompareState.NotApplicable, PropertyUtilities.getCompareState(true, true, false, false, false));
            // A false first argument still gives Present, but a false second argument, or both
            // first two false, gives NotApplicable even when the rest are true.
            Assert.Equal(CompareState.Present, PropertyUtilities.getCompareState(false, true, false, true, false));
            Assert.Equal(CompareState.NotApplicable, PropertyUtilities.getCompareState(true, false, false, true, false));
            Assert.Equal(CompareState.NotApplicable, PropertyUtilities.getCompareState(false, false, true, true, true));
        }

        [Fact]
        public void HandlingTheCompareStateReplacesPresentValuesByTheStateName()
        {
            // The CompareState descriptor is written because the replacement texts are its display
            // names.
            Descriptors.Write(typeof(CompareState));
            object value1 = 5, value2 = 6;
            // Two present, differing values are both replaced by "*Not equal".
            PropertyUtilities.handleCompareState(true, true, false, ref value1, ref value2);
            Assert.Equal(new object[] { "*Not equal", "*Not equal" }, new[] { value1, value2 });

            // An empty array is treated as having no value: it becomes null, and the other side
            // becomes "*Present".
            value1 = new int[0];
            value2 = 3;
            PropertyUtilities.handleCompareState(true, true, false, ref value1, ref value2);
            Assert.Equal(new object[] { null, "*Present" }, new[] { value1, value2 });

            value1 = 5;
            value2 = null;
            // With the second flag false, the second value stays null and the first becomes
            // "*Present".
            PropertyUtilities.handleCompareState(true, false, false, ref value1, ref value2);
            Assert.Equal(new object[] { "*Present", null }, new[] { value1, value2 });
        }

        [Fact]
        public void ValuesAreEqualWithinTheToleranceOfTheirUnitType()
        {
            // 1.0 against 1.0000005 differs by 5e-7, which is within the tolerance of length,
            // area, volume and unitless values.
            Assert.True(PropertyUtilities.valuesAreEqual(1.0, 1.0000005, unit(BuiltinType.Length)));
            Assert.True(PropertyUtilities.valuesAreEqual(1.0, 1.0000005, unit(BuiltinType.Area)));
            Assert.True(PropertyUtilities.valuesAreEqual(1.0, 1.0000005, unit(BuiltinType.Volume)));
            Assert.True(PropertyUtilities.valuesAreEqual(1.0, 1.0000005, unit(BuiltinType.Unitless)));
            // A difference of 2e-6 exceeds the length tolerance.
            Assert.False(PropertyUtilities.valuesAreEqual(1.0, 1.000002, unit(BuiltinType.Length)));
            // Angles need a much smaller difference: 5e-7 fails, while 5e-9 passes.
            Assert.False(PropertyUtilities.valuesAreEqual(1.0, 1.0000005, unit(BuiltinType.Angle)));
            Assert.True(PropertyUtilities.valuesAreEqual(1.0, 1.000000005, unit(BuiltinType.Angle)));
            // A double and an int with the same value count as equal.
            Assert.True(PropertyUtilities.valuesAreEqual(3.0, 3, unit(BuiltinType.Length)));
        }

        [Fact]
        public void CollectionsAreEqualItemByItemAndNullEqualsOnlyNull()
        {
            SimplePropertyDescriptor length = unit(BuiltinType.Length);

            // An array and a list are compared item by item; 2.0 against 2.0000001 is within the
            // length tolerance.
            Assert.True(PropertyUtilities.valuesAreEqual(new[] { 1.0, 2.0 }, new List<double> { 1.0, 2.0000001 }, length));
            Assert.False(PropertyUtilities.valuesAreEqual(new[] { 1.0, 2.0 }, new[] { 1.0, 2.1 }, length));
            // Collections of different counts are unequal even when their shared items match.
            Assert.False(PropertyUtilities.valuesAreEqual(new[] { 1.0, 2.0 }, new[] { 1.0 }, length));
            // null equals only null, in either order.
            Assert.True(PropertyUtilities.valuesAreEqual(null, null, length));
            Assert.False(PropertyUtilities.valuesAreEqual(null, "A", length));
            Assert.False(PropertyUtilities.valuesAreEqual("A", null, length));
            Assert.True(PropertyUtilities.valuesAreEqual("A", "A", length));
        }

        [Fact]
        public void CompositeItemsAreCountedOnceAndResourceStringsStayAsTheyWere()
        {
            // Placeholders are counted once per index: {0}, {1}, {0} gives 2, and text without
            // placeholders gives 0.
            Assert.Equal(2, LocalizableString.getCompositeItemCount("{0} of {1} and {0}"));
            Assert.Equal(0, LocalizableString.getCompositeItemCount("*Item"));
            // A common-resource string with this id is expected to give empty text.
            Assert.Equal(string.Empty, new LocalizableString(LocalizableString.CommonResourceDll.AutoCAD, 265).LocalText);

            // Text assigned to LocalText is read back unchanged.
            LocalizableString text = new LocalizableString("ax{1}res", 265);
            text.LocalText = "Length";
            Assert.Equal("Length", text.LocalText);
        }
    }
}
