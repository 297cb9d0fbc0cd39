/*
 * Test helpers that write class and enumeration descriptors as XML into each type's storage file,
 * rewrite a class descriptor so one property is excluded from comparisons, and pick descriptors by
 * name or list their display names. Each writer clears the plug-in caches afterwards, so the next
 * read picks up the new file.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

// The plug-in's files, its static caches and the console are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// Writes descriptors into the Properties folder the way the plug-in's REPORT does.
    /// </summary>
    static class Descriptors
    {
        public static void Write(params Type[] types)
        {
            foreach (Type type in types)
            {
                // FileMode.Create truncates an existing file, so a shorter descriptor leaves no
                // stale XML behind.
                using (FileStream fs = new FileStream(PropertyUtilities.getStorageName(type), FileMode.Create))
                {
                    if (type.IsEnum)
                    {
                        EnumerationDescriptor ed = new EnumerationDescriptor(type);
                        ed.buildItems();
                        new XmlSerializer(typeof(EnumerationDescriptor)).Serialize(fs, ed);
                    }
                    else
                    {
                        ClassDescriptor cd = new ClassDescriptor(type);
                        cd.buildProperties();
                        new XmlSerializer(typeof(ClassDescriptor)).Serialize(fs, cd);
                    }
                }
            }
            // Cleared once after all types are written; otherwise descriptors cached by an earlier
            // test would still be served.
            CacheManager.clearAll();
        }

        /// <summary>
        /// Matches the internal Name, not the display name, and returns null when nothing matches;
        /// callers pass the result straight on.
        /// </summary>
        public static IPropertyDescriptor Find(ArrayList descriptors, string name)
        {
            foreach (IPropertyDescriptor pd in descriptors)
            {
                if (pd.Name == name)
                    return pd;
            }
            return null;
        }

        public static string[] DisplayNames(ArrayList descriptors)
        {
            return descriptors.Cast<IPropertyDescriptor>().Select(pd => pd.DisplayName).ToArray();
        }

        /// <summary>
        /// Marks a property of a written class descriptor as left out of comparisons.
        /// </summary>
        public static void Exclude(Type type, string property)
        {
            // Read, change and write back, so the type's file must already exist; reading it
            // otherwise throws FileNotFoundException.
            ClassDescriptor cd = ClassDescriptor.read(type);
            ((PropertyDescriptor)cd.LocalizableProperties[cd.findLocalizableMember(property)]).CompareType = CompareType.Exclude;
            using (FileStream fs = new FileStream(PropertyUtilities.getStorageName(type), FileMode.Create))
                new XmlSerializer(typeof(ClassDescriptor)).Serialize(fs, cd);
            CacheManager.clearAll();
        }
    }
}
