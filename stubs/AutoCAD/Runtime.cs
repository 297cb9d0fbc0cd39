// Stand-in for AutoCAD, not AutoCAD's own code: the part of Autodesk.AutoCAD.Runtime that the
// plug-in uses, written from the plug-in's calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    /// <summary>
    /// Marks a plug-in method as the command typed under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string name)
        {
            GlobalName = name;
        }

        public string GlobalName { get; }
    }

    /// <summary>
    /// Dispose does nothing here, unlike AutoCAD, which frees the native object.
    /// </summary>
    public class RXObject : IDisposable
    {
        /// <summary>
        /// Harmless: the drawing keeps its objects.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The runtime class of a drawing object.
    /// </summary>
    public sealed class RXClass
    {
        private readonly Type m_type;

        internal RXClass(Type type)
        {
            m_type = type;
        }

        /// <summary>
        /// A new, empty object of this runtime class.
        /// </summary>
        public RXObject Create()
        {
            return (RXObject)Activator.CreateInstance(m_type, true);
        }
    }

    public enum ErrorStatus
    {
        NullObjectId,
        UnknownHandle,
        InvalidExtents
    }

    public class Exception : System.Exception
    {
        internal Exception(ErrorStatus status) : base(status.ToString())
        {
            ErrorStatus = status;
        }

        public ErrorStatus ErrorStatus { get; }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public sealed class DynamicLinker
    {
        internal DynamicLinker()
        {
        }

        /// <summary>
        /// The product's language: English (United States).
        /// </summary>
        public int ProductLcid
        {
            // Fixed here; AutoCAD reports its installed language.
            get { return 1033; }
        }
    }
}
