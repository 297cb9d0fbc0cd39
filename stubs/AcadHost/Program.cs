// Stand-in for AutoCAD, not AutoCAD's own code: the part of AutoCAD that loads the plug-in (as
// NETLOAD does), runs the commands typed at its command line, draws lines and, as the Properties
// palette does, lists the properties of two objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.RalteLix.PropertyManagement;

namespace AcadHost
{
    public static class Program
    {
        public static void Main()
        {
            Application.DocumentManager.MdiActiveDocument = new Document(new Database());

            // Unlike AutoCAD, which loads a plug-in only when NETLOAD or demand loading asks for
            // it, this host always loads AcPropertyManagement.dll from its own folder at start-up,
            // before the first prompt.
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "AcPropertyManagement.dll"));
            Dictionary<Type, object> instances = new Dictionary<Type, object>();
            Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (Type type in plugin.GetTypes())
            {
                if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                    instances[type] = Activator.CreateInstance(type);
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (command != null)
                        commands[command.GlobalName] = method;
                }
            }
            foreach (IExtensionApplication application in instances.Values)
                application.Initialize();

            while (true)
            {
                Console.Write("Command: ");
                string name = Console.ReadLine()?.Trim();
                if (name == null || name.Equals("QUIT", StringComparison.OrdinalIgnoreCase))
                    break;

                MethodInfo method;
                try
                {
                    if (name.Equals("LINE", StringComparison.OrdinalIgnoreCase))
                        line();
                    else if (name.Equals("PROPERTIES", StringComparison.OrdinalIgnoreCase))
                        properties();
                    else if (commands.TryGetValue(name, out method))
                    {
                        object target = null;
                        // AutoCAD makes a separate instance of a command's class for each
                        // document; here one instance per type serves every command call for the
                        // whole run. It is the IExtensionApplication made at start-up if there is
                        // one, else it is created on the first call.
                        if (!method.IsStatic && !instances.TryGetValue(method.DeclaringType, out target))
                            target = instances[method.DeclaringType] = Activator.CreateInstance(method.DeclaringType);
                        method.Invoke(target, null);
                    }
                    else
                        Console.Write("Unknown command");
                }
                catch (TargetInvocationException ex)
                {
                    Console.Write(ex.InnerException.Message);
                }
                catch (System.Exception ex)
                {
                    Console.Write(ex.Message);
                }
                Console.WriteLine();
            }

            foreach (IExtensionApplication application in instances.Values)
                application.Terminate();
        }

        private static void line()
        {
            Point3d start, end;
            if (!getPoint("Start point: ", out start) || !getPoint("End point: ", out end))
                return;

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;
            using (Transaction t = tm.StartTransaction())
            {
                BlockTableRecord modelSpace = (BlockTableRecord)tm.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                ObjectId id = modelSpace.AppendEntity(new Line(start, end));
                t.Commit();
                Console.Write("Handle: {0:X}", id.Handle);
            }
        }

        private static bool getPoint(string message, out Point3d point)
        {
            point = new Point3d();
            PromptResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetString(new PromptStringOptions(message));
            if (pr.Status != PromptStatus.OK)
                return false;

            string[] xyz = pr.StringResult.Split(',');
            double[] values = new double[3];
            for (int i = 0; i < values.Length; i++)
            {
                if (xyz.Length != values.Length || !double.TryParse(xyz[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }
            point = new Point3d(values[0], values[1], values[2]);
            return true;
        }

        private static void properties()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions pso = new PromptSelectionOptions();
            ObjectId[] ids = new ObjectId[2];
            for (int i = 0; i < ids.Length; i++)
            {
                pso.MessageForAdding = i == 0 ? "First object: " : "Second object: ";
                PromptSelectionResult psr = ed.GetSelection(pso);
                if (psr.Status != PromptStatus.OK)
                    return;
                // Only the first id is taken, since the stub's GetSelection returns exactly one
                // object, whereas an AutoCAD selection set may hold many.
                ids[i] = psr.Value.GetObjectIds()[0];
            }

            AutocadPropertyProvider provider = new PropertyManager().getProperties(ids[0], ids[1]);
            provider.collectProperties();
            Console.WriteLine(provider.DisplayName);
            list(provider, "  ");
            Console.Write("Equivalent: {0}", provider.arePropertiesEquivalent() ? "yes" : "no");
        }

        private static void list(IPropertyProvider provider, string indent)
        {
            foreach (IPropertyDescriptor pd in provider.PropertyDescriptors)
            {
                object value1 = provider.objectPropertiesAt(0).getValue(pd);
                object value2 = provider.objectPropertiesAt(1).getValue(pd);
                IPropertyProvider nested = value1 as IPropertyProvider;
                if (nested != null)
                {
                    Console.WriteLine("{0}{1}:", indent, pd.DisplayName);
                    list(nested, indent + "  ");
                }
                else
                    Console.WriteLine("{0}{1}: {2} | {3}", indent, pd.DisplayName, value1, value2);
            }
        }
    }
}
