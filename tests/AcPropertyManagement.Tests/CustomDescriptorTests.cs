/*
 * Checks the descriptors that compute values rather than reading a member: curve length, location,
 * and a type-name lookup with its argument checks. The line (0,0)-(3,4) gives the worked numbers:
 * length sqrt(9 + 16) = 5 and midpoint (1.5, 2, 0).
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.RalteLix.PropertyManagement;
using Autodesk.RalteLix.PropertyManagement.CustomPropertyProviders;
using Autodesk.RalteLix.PropertyManagement.CustomPropertyProviders.NestedGrid;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// AcCustomPropertyManagement's descriptors.
    /// </summary>
    public class CustomDescriptorTests
    {
        private readonly Database m_db = Drawing.New();

        [Fact]
        public void CurveLengthAndLocationOfALine()
        {
            ObjectId id = Drawing.AddLine(m_db, 0, 0, 3, 4);
            DBObject line = m_db.TransactionManager.GetObject(id, OpenMode.ForRead);
            LocationDescriptor location = new LocationDescriptor();

            Assert.Equal(5.0, new CurveLengthDescriptor().getValue(line));
            // A Tag is not a curve, so no length is produced.
            Assert.Null(new CurveLengthDescriptor().getValue(new Tag()));
            Assert.Equal("Location", location.DisplayName);
            Assert.Equal(new Point3d(1.5, 2, 0), location.getValue(line));
            // Location accepts the opened entity, its ObjectId or a PMObjectId and gives the same
            // point for each; ObjectId.Null gives null rather than an error.
            Assert.Equal(new Point3d(1.5, 2, 0), location.getValue(id));
            Assert.Equal(new Point3d(1.5, 2, 0), location.getValue(new PMObjectId(id)));
            Assert.Null(location.getValue(ObjectId.Null));
        }

        [Fact]
        public void TypeGivesTheRegisteredNameOrUnknownType()
        {
            // Only registered types get their name; any other object gives "Unknown type", null
            // gives null, and Remove returns Line to "Unknown type".
            TypePropertyDescriptor type = new TypePropertyDescriptor("Type");
            type.Add(typeof(Line), "Straight line");

            Assert.Equal("Straight line", type.getValue(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0))));
            Assert.Equal("Unknown type", type.getValue(new Tag()));
            Assert.Null(type.getValue(null));
            type.Remove(typeof(Line));
            Assert.Equal("Unknown type", type.GetTypeName(typeof(Line)));
        }

        [Fact]
        public void TypeRejectsMissingNames()
        {
            TypePropertyDescriptor type = new TypePropertyDescriptor("Type");

            // Null arguments throw ArgumentNullException and empty names throw ArgumentException,
            // both in the constructor and in Add.
            Assert.Throws<ArgumentNullException>(() => new TypePropertyDescriptor(null));
            Assert.Throws<ArgumentException>(() => new TypePropertyDescriptor(""));
            Assert.Throws<ArgumentNullException>(() => type.Add(null, "Line"));
            Assert.Throws<ArgumentNullException>(() => type.Add(typeof(Line), null));
            Assert.Throws<ArgumentException>(() => type.Add(typeof(Line), ""));
        }
    }
}
