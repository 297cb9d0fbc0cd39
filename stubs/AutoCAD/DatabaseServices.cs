// Stand-in for AutoCAD, not AutoCAD's own code: a drawing held in memory, with the part of
// Autodesk.AutoCAD.DatabaseServices that the plug-in uses, written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Names an object of a drawing by the drawing and the object's handle.
    /// </summary>
    public struct ObjectId
    {
        private readonly Database m_database;
        private readonly long m_handle;

        internal ObjectId(Database database, long handle)
        {
            m_database = database;
            m_handle = handle;
        }

        public static ObjectId Null
        {
            get { return new ObjectId(); }
        }

        public bool IsNull
        {
            get { return m_database == null; }
        }

        public Database Database
        {
            get { return m_database; }
        }

        /// <summary>
        /// The handle that names the object at the command line (typed in hexadecimal).
        /// </summary>
        public long Handle
        {
            get { return m_handle; }
        }

        public RXClass ObjectClass
        {
            get { return new RXClass(m_database.open(m_handle).GetType()); }
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && ((ObjectId)obj).m_database == m_database && ((ObjectId)obj).m_handle == m_handle;
        }

        public override int GetHashCode()
        {
            return m_handle.GetHashCode();
        }
    }

    public class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> m_ids = new List<ObjectId>();

        public void Add(ObjectId id)
        {
            m_ids.Add(id);
        }

        public IEnumerator GetEnumerator()
        {
            return m_ids.GetEnumerator();
        }
    }

    /// <summary>
    /// A drawing: its objects kept by handle, with its model space.
    /// </summary>
    public sealed class Database
    {
        private readonly Dictionary<long, DBObject> m_objects = new Dictionary<long, DBObject>();
        private long m_nextHandle = 1;

        public Database()
        {
            // The block table gets a handle but no object is stored under it, so opening
            // BlockTableId throws UnknownHandle in this stub, while in AutoCAD it opens as a
            // BlockTable.
            BlockTableId = new ObjectId(this, m_nextHandle++);
            ModelSpaceId = add(new BlockTableRecord());
        }

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        public ObjectId BlockTableId { get; }

        internal ObjectId ModelSpaceId { get; }

        internal ObjectId add(DBObject obj)
        {
            ObjectId id = new ObjectId(this, m_nextHandle++);
            m_objects.Add(id.Handle, obj);
            obj.m_database = this;
            return id;
        }

        internal bool contains(long handle)
        {
            return m_objects.ContainsKey(handle);
        }

        internal DBObject open(long handle)
        {
            DBObject obj;
            if (!m_objects.TryGetValue(handle, out obj))
                throw new Exception(ErrorStatus.UnknownHandle);
            return obj;
        }
    }

    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public sealed class TransactionManager
    {
        internal TransactionManager()
        {
        }

        public Transaction StartTransaction()
        {
            return new Transaction();
        }

        /// <summary>
        /// The mode is ignored and no transaction is needed: AutoCAD's GetObject fails with
        /// NoActiveTransactions outside a transaction, and it tracks objects opened for write. This
        /// stub returns the same stored object in every case.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (id.IsNull)
                throw new Exception(ErrorStatus.NullObjectId);
            return id.Database.open(id.Handle);
        }
    }

    /// <summary>
    /// Objects are only read here, so there is nothing to keep or to undo.
    /// </summary>
    public sealed class Transaction : IDisposable
    {
        internal Transaction()
        {
        }

        /// <summary>
        /// Commit and Dispose do nothing, so changes stay whether or not Commit is called, unlike
        /// AutoCAD, where disposing an uncommitted transaction undoes them.
        /// </summary>
        public void Commit()
        {
        }

        public void Abort()
        {
        }

        public void Dispose()
        {
        }
    }

    public abstract class DBObject : RXObject, IAcadObject
    {
        internal Database m_database;

        /// <summary>
        /// The COM-side object: here the object itself.
        /// </summary>
        public object AcadObject
        {
            get { return this; }
        }
    }

    public abstract class Entity : DBObject
    {
        public virtual Extents3d GeometricExtents
        {
            get { throw new Exception(ErrorStatus.InvalidExtents); }
        }
    }

    public abstract class Curve : Entity
    {
        public abstract double EndParam { get; }

        public abstract double GetDistanceAtParameter(double param);
    }

    /// <summary>
    /// A line; its parameter is the distance along it from its start.
    /// </summary>
    public class Line : Curve
    {
        /// <summary>
        /// Private here, whereas AutoCAD's Line has a public parameterless constructor.
        /// </summary>
        private Line()
        {
        }

        public Line(Point3d start, Point3d end)
        {
            StartPoint = start;
            EndPoint = end;
        }

        public Point3d StartPoint { get; }

        public Point3d EndPoint { get; }

        public double Length
        {
            get
            {
                double dx = EndPoint.X - StartPoint.X;
                double dy = EndPoint.Y - StartPoint.Y;
                double dz = EndPoint.Z - StartPoint.Z;
                return Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }
        }

        public override double EndParam
        {
            get { return Length; }
        }

        public override double GetDistanceAtParameter(double param)
        {
            return param;
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                return new Extents3d(
                    new Point3d(Math.Min(StartPoint.X, EndPoint.X), Math.Min(StartPoint.Y, EndPoint.Y), Math.Min(StartPoint.Z, EndPoint.Z)),
                    new Point3d(Math.Max(StartPoint.X, EndPoint.X), Math.Max(StartPoint.Y, EndPoint.Y), Math.Max(StartPoint.Z, EndPoint.Z)));
            }
        }
    }

    public class BlockTableRecord : DBObject, IEnumerable
    {
        private readonly List<ObjectId> m_entities = new List<ObjectId>();

        public ObjectId AppendEntity(Entity entity)
        {
            // The entity is stored at once, without the record being opened for write and without
            // AddNewlyCreatedDBObject, both of which AutoCAD requires.
            ObjectId id = m_database.add(entity);
            m_entities.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator()
        {
            return m_entities.GetEnumerator();
        }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database database)
        {
            return database.ModelSpaceId;
        }
    }

    public sealed class HostApplicationServices
    {
        private HostApplicationServices()
        {
        }

        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>
        /// The product's registry key; nothing is registered under it here.
        /// </summary>
        public string MachineRegistryProductRootKey
        {
            get { return @"Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409"; }
        }
    }
}
