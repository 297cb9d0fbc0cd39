using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.RalteLix;
using Autodesk.RalteLix.PropertyManagement;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// Two properties, so tests can vary one while the other stays equal.
    /// </summary>
    public class Panel
    {
        public string Label { get; set; }

        public double Width { get; set; }
    }

    public class WidePanel : Panel
    {
    }

    /// <summary>
    /// A list type of its own, read as a collection of numbered items.
    /// </summary>
    public class Counts : List<int>
    {
    }

    public class Bin : List<int>, IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            // Stays true once Dispose has been called.
            Disposed = true;
        }
    }

    public class Shelf
    {
        public Panel Top { get; set; }

        public OpenMode Mode { get; set; }

        public Counts Items { get; set; }
    }

    /// <summary>
    /// A drawing object that refers to another one, as the host's entities may.
    /// </summary>
    public class Tag : Entity
    {
        public ObjectId Target { get; set; }

        public Point3d Position { get; set; }
    }

    public class Gauge
    {
        public double Reading
        {
            // Every read throws, so collecting this property always fails.
            get { throw new InvalidOperationException(); }
        }
    }

    /// <summary>
    /// A drawing object with a property that may be null, and one that throws when it has no parts.
    /// </summary>
    public class Note : Entity
    {
        public string Text { get; set; }

        public int Parts { get; set; }

        public int Share
        {
            // Integer division: Parts 0, the default, throws DivideByZeroException; Parts 1 gives
            // 12 and Parts 5 gives 2.
            get { return 12 / Parts; }
        }
    }

    /// <summary>
    /// Provides the properties of two shelves' top panels.
    /// </summary>
    public class TopPanelFactory : IPropertyProviderFactory
    {
        public IPropertyProvider createProvider(object object1, object object2, IPropertyProvider parent)
        {
            // Both objects must be Shelf, or the casts throw. SupportedTypes lists only Shelf. A
            // null Top is passed on as it is.
            return new GenericPropertyProvider(((Shelf)object1).Top, ((Shelf)object2).Top);
        }

        /// <summary>
        /// Append unless a test sets Override.
        /// </summary>
        public PropertyCollectionBehaviorType Behavior { get; set; } = PropertyCollectionBehaviorType.Append;

        public ArrayList SupportedTypes
        {
            // A new list is built on each read.
            get { return new ArrayList { typeof(Shelf) }; }
        }
    }
}

namespace AcPropertyManagement.Tests.DatabaseServices
{
    /// <summary>
    /// A documented type whose name marks it as Interop and that implements a single interface.
    /// </summary>
    public class InteropMarker : Autodesk.AutoCAD.Runtime.RXObject
    {
    }
}
