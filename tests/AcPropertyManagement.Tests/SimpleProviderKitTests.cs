/*
 * Tests the kit for writing custom providers: a properties class naming its descriptors, a
 * provider over two objects or ids, and a factory registered with the manager. It also tests the
 * COM descriptor and the descriptors that gather points from an object into a Point3dCollection.
 * Polygon exposes its points in three ways, so that each vertices descriptor has a shape to read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.RalteLix;
using Autodesk.RalteLix.PropertyManagement;
using Autodesk.RalteLix.PropertyManagement.CustomPropertyProviders;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// Lists the two descriptors a line exposes: its curve length and its location.
    /// </summary>
    public class LineProperties : _GSimpleObjectProperties<Line>
    {
        protected override string getLocalString()
        {
            return "Line";
        }

        protected override void addPropertyDescriptors()
        {
            m_properties.Add(new CurveLengthDescriptor());
            m_properties.Add(new LocationDescriptor());
        }
    }

    /// <summary>
    /// The two-object constructor builds a provider to compare; the flag-only constructor builds
    /// one that is used for type checks.
    /// </summary>
    public class LineProvider : _GSimplePropertyProvider<LineProperties, Line>
    {
        public LineProvider(object obj1, object obj2, IPropertyProvider parentProvider) : base(obj1, obj2, parentProvider)
        {
        }

        public LineProvider(bool supportsSubclasses) : base(supportsSubclasses)
        {
        }

        protected override string getLocalString()
        {
            return "Line";
        }
    }

    /// <summary>
    /// Override behaviour means this provider replaces the built-in one for lines.
    /// </summary>
    public class LineProviderFactory : _GPropertyProviderFactory<LineProvider, Line>
    {
        public LineProviderFactory() : base(PropertyCollectionBehaviorType.Override)
        {
        }
    }

    /// <summary>
    /// Gives the same points through an int count and getter, a short count and getter, and an
    /// enumerator.
    /// </summary>
    public class Polygon
    {
        private readonly Point3d[] m_points;

        public Polygon(params Point3d[] points)
        {
            m_points = points;
        }

        public int NumberOfVertices
        {
            get { return m_points.Length; }
        }

        public Point3d VertexAt(int index)
        {
            return m_points[index];
        }

        public short Corners
        {
            get { return (short)m_points.Length; }
        }

        public Point3d CornerAt(short index)
        {
            return m_points[index];
        }

        public IEnumerator<Point3d> GetEnumerator()
        {
            return ((IEnumerable<Point3d>)m_points).GetEnumerator();
        }
    }

    /// <summary>
    /// The kit for writing custom providers, and the COM and vertices descriptors.
    /// </summary>
    public class SimpleProviderKitTests
    {
        /// <summary>
        /// Each test gets its own new drawing, as xUnit creates a class instance per fact.
        /// </summary>
        private readonly Database m_db = Drawing.New();
        private static readonly Point3d[] s_points = { new Point3d(0, 0, 0), new Point3d(3, 0, 0), new Point3d(3, 4, 0) };

        /// <summary>
        /// The vertices descriptors return a Point3dCollection, which is turned into an array for
        /// comparison.
        /// </summary>
        private static Point3d[] points(object vertices)
        {
            return ((Point3dCollection)vertices).Cast<Point3d>().ToArray();
        }

        private DBObject open(ObjectId id)
        {
            // Lines are opened for read through the drawing's transaction manager.
            return m_db.TransactionManager.GetObject(id, OpenMode.ForRead);
        }

        [Fact]
        public void ASimpleProviderComparesLinesAsObjectsAndAsIds()
        {
            // Location values are Point3d, which needs a descriptor to be shown as nested
            // properties.
            Descriptors.Write(typeof(Point3d));
            ObjectId line = Drawing.AddLine(m_db, 0, 0, 3, 4);
            ObjectId same = Drawing.AddLine(m_db, 0, 0, 3, 4);
            ObjectId moved = Drawing.AddLine(m_db, 1, 1, 4, 5);

            // Here the provider is given opened objects rather than ids.
            LineProvider byObject = new LineProvider(open(line), open(moved), null);
            Assert.True(byObject.collectProperties());
            Assert.Equal(new[] { "CurveLength", "Location" }, Descriptors.DisplayNames(byObject.PropertyDescriptors));
            Assert.Equal(5.0, byObject.objectPropertiesAt(1).getValue((IPropertyDescriptor)byObject.PropertyDescriptors[0]));
            IPropertyProvider locations = (IPropertyProvider)byObject.objectPropertiesAt(0).getValue((IPropertyDescriptor)byObject.PropertyDescriptors[1]);
            // The moved line runs from (1,1) to (4,5), and its location is the midpoint ((1+4)/2,
            // (1+5)/2, 0) = (2.5, 3, 0).
            Assert.Equal(new Point3d(2.5, 3, 0), locations.objectAt(1));
            // Same length but a different location, so the two lines are not equivalent.
            Assert.False(byObject.arePropertiesEquivalent());
            Assert.Equal(1, byObject.indexOf(byObject.objectAt(1)));
            LineProvider oneNull = new LineProvider(open(line), null, null);
            Assert.True(oneNull.collectProperties());
            // A null second object formats as an empty string.
            Assert.Equal(string.Empty, oneNull.objectPropertiesAt(1).getFormattedValue((IPropertyDescriptor)oneNull.PropertyDescriptors[0]));
            oneNull.AllowNullObjects = false;
            // Once null objects are disallowed, collecting fails for a pair with a null.
            Assert.False(oneNull.collectProperties());

            // Given ids, the provider opens the lines itself.
            LineProvider byId = new LineProvider(line, same, null);
            Assert.True(byId.collectProperties());
            Assert.Equal(5.0, byId.objectPropertiesAt(0).getValue((IPropertyDescriptor)byId.PropertyDescriptors[0]));
            // Two lines with identical endpoints match on length and location.
            Assert.True(byId.arePropertiesEquivalent());
            Assert.False(new LineProvider(line, moved, null).arePropertiesEquivalent());
        }

        [Fact]
        public void ARegisteredFactoryCreatesTheProviderForItsType()
        {
            PropertyProviderManager manager = PropertyProviderManager.getInstance();
            manager.registerCustomProviderFactory(typeof(LineProviderFactory));
            try
            {
                DBObject line = open(Drawing.AddLine(m_db, 0, 0, 3, 4));
                // For a line, the manager picks the registered factory's provider and gives it the
                // requested name.
                IPropertyProvider provider = manager.createProvider(line, line, "Axis", "Axis", null);
                Assert.IsType<LineProvider>(provider);
                Assert.Equal("Axis", provider.Name);
                Assert.Same(line, provider.objectAt(0));
                // The factory returns no provider for an object that is not a line.
                Assert.Null(new LineProviderFactory().createProvider(new Panel(), null, null));
                Assert.True(new LineProvider(true).supportsType(typeof(Line)));
                // Even with subclasses allowed, only Line and not its base Curve is supported.
                Assert.False(new LineProvider(true).supportsType(typeof(Curve)));
            }
            finally
            {
                // The manager is shared, so the factory is removed in finally whatever the
                // assertions do.
                manager.unregisterCustomProviderFactory(typeof(LineProviderFactory));
            }
        }

        [Fact]
        public void TheGenericProviderTellsEqualValuesByEqualityOperatorOrEquals()
        {
            // Equal points are equivalent and differing points are not.
            Assert.True(new _GGenericPropertyProvider<Point3d>(new Point3d(1, 2, 3), new Point3d(1, 2, 3), null).arePropertiesEquivalent());
            Assert.False(new _GGenericPropertyProvider<Point3d>(new Point3d(1, 2, 3), new Point3d(1, 2, 4), null).arePropertiesEquivalent());
            Assert.True(new _GGenericPropertyProvider<int>(7, 7, null).arePropertiesEquivalent());
            Assert.False(new _GGenericPropertyProvider<int>(7, 8, null).arePropertiesEquivalent());
            // A boxed int and a string with the same text are not equivalent.
            Assert.False(new _GGenericPropertyProvider<int>(7, "7", null).arePropertiesEquivalent());
            Assert.False(new _GGenericPropertyProvider<int>(7, null, null).arePropertiesEquivalent());
            // Both sides null count as equivalent, while one null side does not.
            Assert.True(new _GGenericPropertyProvider<int>(null, null, null).arePropertiesEquivalent());
        }

        [Fact]
        public void TheComDescriptorReadsThroughTheComSideObject()
        {
            DBObject line = open(Drawing.AddLine(m_db, 0, 0, 3, 4));
            Tag tag = new Tag();

            // Length is read through the line's COM-side object and matches the 3-4-5 length.
            Assert.Equal(5.0, new _GCOMPropertyDescriptor<Line, IAcadObject>("Length", new LocalizableString("Length")).getValue(line));
            // An object that is not of the descriptor's type gives null.
            Assert.Null(new _GCOMPropertyDescriptor<Line, IAcadObject>("Length", new LocalizableString("Length")).getValue(tag));
            // Built with the third argument true, a failing COM call gives null; built with false,
            // the failure surfaces as a TargetInvocationException.
            Assert.Null(new _GCOMPropertyDescriptor<Tag, IAcadObject>("GeometricExtents", new LocalizableString("Extents"), true).getValue(tag));
            Assert.Throws<TargetInvocationException>(() => new _GCOMPropertyDescriptor<Tag, IAcadObject>("GeometricExtents", new LocalizableString("Extents"), false).getValue(tag));
        }

        [Fact]
        public void VerticesDescriptorsCollectThePointsOfAnObject()
        {
            Polygon polygon = new Polygon(s_points);
            _GGetVerticesPropertyDescriptorShort<Polygon> corners = new _GGetVerticesPropertyDescriptorShort<Polygon>("Corners", new LocalizableString("Corners"));
            // The short-indexed descriptor is pointed at the Corners count and the CornerAt
            // getter.
            corners.MethodNum = "Corners";
            corners.MethodGet = "CornerAt";

            // The int descriptor, with no method names set, returns the same three points.
            Assert.Equal(s_points, points(new _GGetVerticesPropertyDescriptorInt<Polygon>("Vertices", new LocalizableString("Vertices")).getValue(polygon)));
            Assert.Equal(s_points, points(corners.getValue(polygon)));
            Assert.Equal(s_points, points(new _GEnumVerticesPropertyDescriptor<Polygon>("Vertices", new LocalizableString("Vertices")).getValue(polygon)));
            // An object that is not a Polygon yields null.
            Assert.Null(new _GGetVerticesPropertyDescriptorInt<Polygon>("Vertices", new LocalizableString("Vertices")).getValue(new Panel()));
        }

        [Fact]
        public void TheRecordVerticesDescriptorTakesThePositionOfEachRecordOfItsType()
        {
            // Model space gets a line between two tags, so the descriptor must skip records of
            // other types.
            Drawing.Add(m_db, new Tag { Position = s_points[0] });
            Drawing.AddLine(m_db, 0, 0, 3, 4);
            Drawing.Add(m_db, new Tag { Position = s_points[2] });
            DBObject modelSpace = open(SymbolUtilityServices.GetBlockModelSpaceId(m_db));

            Point3d[] positions = points(new _GEnumVerticesPropertyDescriptor<BlockTableRecord, Tag>("Positions", new LocalizableString("Positions")).getValue(modelSpace));

            // Only the two tags' positions come back, in the order they were added.
            Assert.Equal(new[] { s_points[0], s_points[2] }, positions);
        }
    }
}
