// Stand-in for AutoCAD, not AutoCAD's own code: the command line on standard input and output,
// and the active document, as far as the plug-in uses them.
using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    public class PromptSelectionOptions
    {
        /// <summary>
        /// Never read by this stub, which always returns one object; in AutoCAD, SingleOnly ends
        /// the selection after one pick.
        /// </summary>
        public bool SingleOnly { get; set; }

        public string MessageForAdding { get; set; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] m_ids;

        internal SelectionSet(params ObjectId[] ids)
        {
            m_ids = ids;
        }

        public ObjectId[] GetObjectIds()
        {
            return m_ids;
        }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; }

        /// <summary>
        /// Ignored here: the whole line is returned, while in AutoCAD a space ends the input unless
        /// AllowSpaces is set.
        /// </summary>
        public bool AllowSpaces { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public sealed class Editor
    {
        private readonly Database m_database;

        internal Editor(Database database)
        {
            m_database = database;
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(string.Format(message, parameter));
        }

        /// <summary>
        /// Picks one object, typed as its handle.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            Console.Write(options.MessageForAdding);
            string line = Console.ReadLine();
            if (string.IsNullOrWhiteSpace(line))
                return new PromptSelectionResult(PromptStatus.Cancel, null);

            long handle;
            if (!long.TryParse(line.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out handle) || !m_database.contains(handle))
                return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(new ObjectId(m_database, handle)));
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            Console.Write(options.Message);
            string line = Console.ReadLine();
            if (line == null)
                return new PromptResult(PromptStatus.Cancel, null);
            return new PromptResult(PromptStatus.OK, line);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class Document
    {
        public Document(Database database)
        {
            Database = database;
            Editor = new Editor(database);
        }

        public Database Database { get; }

        public Editor Editor { get; }
    }

    public sealed class DocumentCollection
    {
        internal DocumentCollection()
        {
        }

        public Document MdiActiveDocument { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>
        /// AutoCAD 2025's version.
        /// </summary>
        public static Version Version { get; } = new Version(25, 0);
    }
}
