/*
 * Builds test drawings and drives the plug-in's console commands. New makes a fresh database the
 * active document, Add appends an entity to model space in a committed transaction, and Type feeds
 * typed lines to a command through the console and returns everything the command printed.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// A new drawing as the active document, and the command line typed into.
    /// </summary>
    static class Drawing
    {
        public static Database New()
        {
            Database db = new Database();
            // Replaces the active document, so code that works on the active document sees this
            // drawing.
            Application.DocumentManager.MdiActiveDocument = new Document(db);
            return db;
        }

        public static ObjectId Add(Database db, Entity entity)
        {
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                // Model space is opened for write inside the transaction, and the commit keeps the
                // appended entity.
                BlockTableRecord modelSpace = (BlockTableRecord)db.TransactionManager.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                ObjectId id = modelSpace.AppendEntity(entity);
                t.Commit();
                return id;
            }
        }

        public static ObjectId AddLine(Database db, double x1, double y1, double x2, double y2)
        {
            return Add(db, new Line(new Point3d(x1, y1, 0), new Point3d(x2, y2, 0)));
        }

        /// <summary>
        /// Runs a command with the given lines typed at its prompts and returns what it printed.
        /// </summary>
        public static string Type(Action command, params object[] typed)
        {
            // The original streams are restored in finally even if the command throws; otherwise
            // later tests would read and write the redirected console.
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            try
            {
                // All answers are joined into one input, one line each, so the command reads them
                // in order at its prompts.
                Console.SetIn(new StringReader(string.Concat(Array.ConvertAll(typed, handleOrText))));
                Console.SetOut(printed);
                command();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return printed.ToString();
        }

        private static string handleOrText(object typed)
        {
            // An ObjectId is typed as its handle in hexadecimal, as the command prompts expect:
            // handle 31 becomes "1F".
            return (typed is ObjectId ? ((ObjectId)typed).Handle.ToString("X") : typed.ToString()) + "\n";
        }
    }
}
