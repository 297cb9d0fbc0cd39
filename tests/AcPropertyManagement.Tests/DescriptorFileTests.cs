/*
 * Checks how descriptors are built from types, written to and read back from their storage files,
 * and how the class validator and namespace descriptors decide which types and members are
 * exported. The tests rely on files shared with other test classes: Descriptors.Write creates
 * them, and the malformed-file test restores the validator file in a finally block, since later
 * tests read it.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.RalteLix;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// Powers of two, so combinations such as Left | Top (5) map to more than one name.
    /// </summary>
    [Flags]
    public enum Sides
    {
        Left = 1,
        Right = 2,
        Top = 4
    }

    /// <summary>
    /// Class and enumeration descriptors, the class validator and namespace filters.
    /// </summary>
    public class DescriptorFileTests
    {
        /// <summary>
        /// Prefixes each proxy's method with its declaring type, so an inherited member shows where
        /// it is declared, for example Curve.EndParam on a Line.
        /// </summary>
        private static string[] methods(System.Collections.ArrayList proxies)
        {
            return proxies.Cast<PropertyProxy>().Select(p => p.DeclaringType + "." + p.Method).ToArray();
        }

        [Fact]
        public void AClassDescriptorIsBuiltWrittenAndReadBack()
        {
            ClassDescriptor built = new ClassDescriptor(typeof(Line));

            // For Line, one member is taken as a default property, the EndParam inherited from
            // Curve, while all four members, the inherited one included, are localizable.
            Assert.Equal(1, built.buildProperties());
            Assert.Equal(new[] { "Autodesk.AutoCAD.DatabaseServices.Curve.EndParam" }, methods(built.DefaultProperties));
            Assert.Equal(new[] { "EndParam", "EndPoint", "Length", "StartPoint" }, built.LocalizableProperties.Cast<PropertyProxy>().Select(p => p.Method));

            // The written file reads back with the full class name, names prefixed with "*", and
            // Length carrying unit type Length and compare type Include.
            Descriptors.Write(typeof(Line));
            ClassDescriptor read = ClassDescriptor.read(typeof(Line));
            Assert.Equal(typeof(Line).FullName, read.FullClassName);
            Assert.Equal("*Line", read.LocalNameText);
            PropertyDescriptor length = (PropertyDescriptor)read.LocalizableProperties[read.findLocalizableMember("Length")];
            Assert.Equal("*Length", length.DisplayName);
            Assert.Equal("System.Double", length.ReturnType);
            Assert.Equal(BuiltinType.Length, length.UnitType);
            Assert.Equal(CompareType.Include, length.CompareType);
            // No descriptor file for WidePanel is expected here; the generic provider tests delete
            // theirs after use.
            Assert.Throws<System.IO.FileNotFoundException>(() => ClassDescriptor.read(typeof(WidePanel)));
        }

        [Fact]
        public void BuildingFromTheBaseClassListsEveryAllowedMemberAsDefault()
        {
            ClassDescriptor cd = new ClassDescriptor(typeof(Line));

            // Starting at the base class moves all four members, declared on Curve or on Line,
            // into the defaults and leaves none localizable.
            cd.buildPropertiesStartingWithBaseClass();

            Assert.Empty(cd.LocalizableProperties);
            Assert.Equal(new[] { "Autodesk.AutoCAD.DatabaseServices.Curve.EndParam", "Autodesk.AutoCAD.DatabaseServices.Line.EndPoint",
                "Autodesk.AutoCAD.DatabaseServices.Line.Length", "Autodesk.AutoCAD.DatabaseServices.Line.StartPoint" }, methods(cd.DefaultProperties));
            // A descriptor built without a type has nothing to reflect on, so building is expected
            // to throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new ClassDescriptor().buildProperties());
        }

        [Fact]
        public void AnEnumerationDescriptorIsBuiltReadAndJoinsFlagsWithTheListSeparator()
        {
            Descriptors.Write(typeof(Sides));

            EnumerationDescriptor read = EnumerationDescriptor.read(typeof(Sides));

            Assert.Equal(typeof(Sides).FullName, read.FullName);
            Assert.Equal(new[] { "Left", "Right", "Top" }, read.Enumerations.Cast<EnumerationItemDescriptor>().Select(e => e.Name));
            Assert.Equal("*Right", read.ToString(Sides.Right));
            // Combined flags become the item names joined by ", ", in declaration order.
            Assert.Equal("*Left, *Top", read.ToString(Sides.Left | Sides.Top));
            Assert.Throws<InvalidOperationException>(() => new EnumerationDescriptor().buildItems());
        }

        [Fact]
        public void AMalformedFileIsReleasedWhenItsReadFails()
        {
            // The class and enumeration files are overwritten with truncated XML and rewritten by
            // later Descriptors.Write calls, but the validator file is only read here, so its
            // content is saved for the finally block.
            string classFile = PropertyUtilities.getStorageName(typeof(Gauge)), enumFile = PropertyUtilities.getStorageName(typeof(Sides));
            string validatorFile = ClassValidator.filename("Properties"), validatorXml = File.ReadAllText(validatorFile);
            File.WriteAllText(classFile, "<ClassDescriptor>");
            File.WriteAllText(enumFile, "<EnumerationDescriptor>");
            File.WriteAllText(validatorFile, "<ClassValidator>");
            try
            {
                ClassValidator validator = null;
                Assert.Throws<InvalidOperationException>(() => ClassDescriptor.read(typeof(Gauge)));
                Assert.Throws<InvalidOperationException>(() => EnumerationDescriptor.read(typeof(Sides)));
                Assert.Throws<InvalidOperationException>(() => ClassValidator.initialize(ref validator));
                // Opening with FileShare.None succeeds only if no failed read still holds the file
                // open.
                foreach (string file in new[] { classFile, enumFile, validatorFile })
                    new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            finally
            {
                File.WriteAllText(validatorFile, validatorXml);
            }
        }

        [Fact]
        public void TheValidatorExportsOnlyTypesOfItsNamespaces()
        {
            ClassValidator validator = null;
            // initialize fills the validator passed by reference, here starting from null.
            ClassValidator.initialize(ref validator);
            string message = null;

            Assert.True(validator.isTypeExportable(typeof(Line), ref message));
            // Each call replaces the message with a single line ending in "\n" that gives the
            // type's short name and the reason.
            Assert.Equal("Documenting Line...\n", message);
            Assert.True(validator.isTypeExportable(typeof(OpenMode), ref message));
            Assert.False(validator.isTypeExportable(typeof(Point3d), ref message));
            Assert.Equal("Skipping Point3d - not allowed for namespace Geometry\n", message);
            Assert.False(validator.isTypeExportable(typeof(Panel), ref message));
            Assert.Equal("Skipping Panel - invalid namespace\n", message);
            Assert.False(validator.isTypeExportable(typeof(Hidden), ref message));
            Assert.Equal("Skipping Hidden - not visible\n", message);
            Assert.False(validator.isTypeExportable(null, ref message));
            Assert.Equal("Skipping type - is null\n", message);
            // The nested subclass exposes isAllowed so member-level filtering can be checked:
            // GeometricExtents is rejected and Length allowed.
            Assert.False(new Validator().allows(typeof(Line).GetProperty("GeometricExtents")));
            Assert.True(new Validator().allows(typeof(Line).GetProperty("Length")));
        }

        private class Hidden
        {
        }

        private class Validator : ClassValidator
        {
            public bool allows(System.Reflection.MemberInfo mi)
            {
                return isAllowed(mi);
            }
        }

        [Fact]
        public void ANamespaceDescriptorIncludesAndExcludesDerivedTypes()
        {
            // Adding Entity by name succeeds, and adding it again as a Type returns false because
            // it is already included.
            NamespaceDescriptor ns = new NamespaceDescriptor("DatabaseServices");
            Assert.True(ns.AddIncludeType("Autodesk.AutoCAD.DatabaseServices.Entity"));
            Assert.False(ns.AddIncludeType(typeof(Entity)));
            ns.AddExcludeType(typeof(Curve));

            // Geo's namespace ends in DatabaseServices and Tag's does not, so only Geo is allowed,
            // although both derive from Entity; Line is rejected through the excluded Curve, and
            // BlockTableRecord is rejected as well.
            Assert.False(ns.IsAllowed(typeof(Tag)));   // an entity outside the namespace
            Assert.True(ns.IsAllowed(typeof(Autodesk.Aec.DatabaseServices.Geo)));
            Assert.False(ns.IsAllowed(typeof(Line)));
            Assert.False(ns.IsAllowed(typeof(BlockTableRecord)));
            // Removing the exclusion lets Line through again.
            Assert.True(ns.RemoveExcludeType(typeof(Curve)));
            Assert.True(ns.IsAllowed(typeof(Line)));
        }
    }
}
