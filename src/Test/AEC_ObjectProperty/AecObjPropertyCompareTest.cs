/*
 * AutoCAD test commands that check how the property-management library describes managed types.
 * Loading the plug-in loads every registered property-provider assembly once per process. COMPARE
 * opens two picked objects and prints, property by property, whether their values match, using the
 * class descriptor the library loads for the first object's runtime type. REPORT, REPORTBYASSEMBLY
 * and REVERSEREPORT serialize a descriptor for every exportable type in an assembly to XML files
 * beside this assembly. GENERATEPROPERTYXLS dumps the stored descriptors of acdbmgd.dll as
 * tab-separated rows, and PERFORMANCETUNEDRAWINGCOMPARE times two ways of touching each
 * model-space entity.
 */
#region namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.RalteLix.PropertyManagement;
#endregion

#region TestCommands

public class AecObjCompareTest : Autodesk.AutoCAD.Runtime.IExtensionApplication
{
	public class CompareMethod
	{
		public string methodName;
		public bool isProperty;
		public bool isStatic;
		public bool usedForCompare;
		
		public CompareMethod()
		{
		}
	}
	
	/// <summary>
	/// Writes one type's descriptor as XML to a fixed file, or reads a class descriptor back from
	/// it.
	/// </summary>
	private class Streamer
	{
		private string m_filename;
		
		private Streamer()
		{}

		public Streamer( string filename )
		{
			m_filename = filename;
		}

		/// <summary>
		/// The file is opened with OpenOrCreate, so a missing file is created empty before
		/// deserialization runs on it.
		/// </summary>
		public ClassDescriptor Read()
		{
			using FileStream fs = new FileStream( m_filename, FileMode.OpenOrCreate );
			XmlSerializer xml = new XmlSerializer( typeof( ClassDescriptor ) );
			ClassDescriptor c = new ClassDescriptor();
			// Deserialize() returns object; need to cast to ClassDescriptor.
			c = ( ClassDescriptor )xml.Deserialize( fs );
			fs.Close();
			return c;
		}

		/// <summary>
		/// Enumerations are serialized as an EnumerationDescriptor and every other type as a
		/// ClassDescriptor with its properties built first. FileMode.Create replaces any earlier
		/// file for the same type.
		/// </summary>
		public void Write( Type type )
		{
			using FileStream fs = new FileStream( m_filename, FileMode.Create );
			if( ClassValidator.isEnumeration( type ) )
			{
				EnumerationDescriptor ed = new EnumerationDescriptor( type );
				ed.buildItems();
				XmlSerializer xml = new XmlSerializer( typeof( EnumerationDescriptor ) );
				xml.Serialize( fs, ed );				
			}
			else
			{
				ClassDescriptor c = new ClassDescriptor( type );
				c.buildProperties();
				XmlSerializer xml = new XmlSerializer( typeof( ClassDescriptor ) );
				xml.Serialize( fs, c );
			}

			fs.Close();
		}
	}

	/// <summary>
	/// Static so the provider list survives across instances; a non-null value means the provider
	/// assemblies were already loaded in this process.
	/// </summary>
	static StringCollection m_registeredProviders = null;

	/// <summary>
	/// The host calls this when the plug-in loads. Each provider name is resolved against this
	/// assembly's folder, so a provider listed as "X.dll" must sit next to it. A failed LoadFrom
	/// throws out of Initialize and leaves the list set, so later calls will not retry.
	/// </summary>
	public void Initialize()
	{
		if( m_registeredProviders == null )
		{
			m_registeredProviders = PropertyUtilities.getPropertyProviders();
			foreach( string s in m_registeredProviders )
			{
				string fullFilename = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), s );
				Assembly.LoadFrom( fullFilename );
			}
		}
	}

	public void Terminate()
	{
	}

	[CommandMethod( "COMPARE" )]
	public void Compare()
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		PromptSelectionOptions pso = new PromptSelectionOptions();
		// SingleOnly ends the prompt after one pick, so ids[0] is the picked object; a cancel at
		// either prompt ends the command without comparing.
		pso.SingleOnly = true;
		pso.MessageForAdding = "First object to compare: ";
		PromptSelectionResult psr = ed.GetSelection( pso );
		if( psr.Status != PromptStatus.OK )
			return;
		ObjectId[] ids = psr.Value.GetObjectIds();
		ObjectId id1 = ids[ 0 ];

		pso.MessageForAdding = "Second object to compare: ";
		psr = ed.GetSelection( pso );
		if( psr.Status != PromptStatus.OK )
			return;
		ids = psr.Value.GetObjectIds();
		ObjectId id2 = ids[ 0 ];

		CompareObjectsById( id1, id2 );
	}

	/// <summary>
	/// Opens both objects read-only in one transaction. Any exception, from opening or from
	/// comparing, is printed and the transaction aborted. When CompareProperties meets a StyleId it
	/// calls back here, which starts a transaction nested inside the caller's.
	/// </summary>
	public void CompareObjectsById( ObjectId id1, ObjectId id2 )
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
		TransactionManager tm = db.TransactionManager;
		using( Transaction t = tm.StartTransaction() )
		{
			try
			{
				DBObject o1 = tm.GetObject( id1, OpenMode.ForRead );
				DBObject o2 = tm.GetObject( id2, OpenMode.ForRead );

				CompareObjects( o1, o2 );
				t.Commit();
			}
			catch( System.Exception ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
		}
	}

	/// <summary>
	/// Only the first object's runtime type is passed on; the type check in CompareProperties
	/// handles the second.
	/// </summary>
	public void CompareObjects( System.Object obj1, System.Object obj2 )
	{
		Type type1 = obj1.GetType();
		CompareProperties( obj1, obj2, type1 );
	}

	public void CompareProperties( System.Object obj1, System.Object obj2, Type type )
	{
		// Objects of different runtime types are not compared at all and nothing is printed.
		if( obj1.GetType() != obj2.GetType() )
			return;

		Assembly assembly = Assembly.GetAssembly( type );
		string path = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), @"Properties" );
		string filename = string.Format( @"{0}.{1}.xml", type.Namespace, type.Name );
		string fullFilename = Path.Combine( path, filename );
		Streamer cs = new Streamer( fullFilename );
		// The descriptor comes from the library keyed by the runtime type, not from the XML path
		// built above. Localizable properties are reported first, then the default ones.
		ClassDescriptor cd = PropertyUtilities.loadClassDescriptor( obj1.GetType() );

		// Compare the localizable properties.
		CompareProperties( obj1, obj2, cd.LocalizableProperties, type );
		
		// Handle the compare properties, including the base class.
		CompareProperties( obj1, obj2, cd.DefaultProperties, type );
	}

	/// <summary>
	/// Each entry is either an IPropertyDescriptor or a PropertyProxy; anything else gets a message
	/// and is skipped. Only entries marked CompareType.Include are read. Values are read through
	/// reflection by property name on each object's own type, so a missing or throwing getter is
	/// reported as "exception" instead of stopping the loop.
	/// </summary>
	public void CompareProperties( System.Object obj1, System.Object obj2, ArrayList list, Type type )
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		foreach( Object obj in list )
		{
			CompareType compareType;
			string methodName;
			if( obj is IPropertyDescriptor )
			{
				IPropertyDescriptor desc = obj as IPropertyDescriptor;
				compareType = desc.CompareType;
				methodName = desc.Name;
			}
			else if( obj is PropertyProxy )
			{
				PropertyProxy proxy = obj as PropertyProxy;
				compareType = proxy.ProxyCompareType;
				methodName = proxy.Method;
			}
			else
			{
				ed.WriteMessage( "What did you pass me?" );
				continue;
			}
				
			if( compareType == CompareType.Include )
			{
				Object obj1Value = null;
				Object obj2Value = null;
				bool failed = false;
				try
				{
					// BindingFlags.GetProperty with no other flags reads the named property, so
					// for a property named Width this returns obj1.Width boxed.
					obj1Value = obj1.GetType().InvokeMember( methodName, BindingFlags.GetProperty, null, obj1, null );
					obj2Value = obj2.GetType().InvokeMember( methodName, BindingFlags.GetProperty, null, obj2, null );

					// Check to see if it's a managed type.
					if( obj1Value != null && !PropertyUtilities.isSystemType( obj1Value.GetType() ) )
					{
						continue;
					}
					// For StyleId the two referenced style objects are compared recursively first,
					// so their property lines print before the StyleId line itself. A failure
					// inside that nested comparison is handled there and does not mark this entry
					// as failed.
					if( methodName == "StyleId" )
					{
						CompareObjectsById( ( ObjectId )obj1Value, ( ObjectId )obj2Value );
					}
				}
				catch
				{
					failed = true;
				}
				if( failed )
				{
					ed.WriteMessage( "{0}: {1}: exception.\n", type.Name, methodName );
					continue;
				}
				// Object.Equals treats two nulls as equal and one null as different, and otherwise
				// uses the value's own Equals, so boxed values compare by value when their type
				// overrides Equals.
				if( Object.Equals( obj1Value, obj2Value ) )
					ed.WriteMessage( "{0}: {1}: same.\n", type.Name, methodName );
				else
					ed.WriteMessage( "{0}: {1}: different.\n", type.Name, methodName );
			}
		}
	}

	/// <summary>
	/// Orders Type objects by full name; any argument that is not a Type throws
	/// InvalidCastException.
	/// </summary>
	internal class MyTypeComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			Type xx = ( Type )x;
			Type yy = ( Type )y;
			return xx.FullName.CompareTo( yy.FullName );
		}
	}

	/// <summary>
	/// Orders members by simple name only, so overloads with the same name compare as equal.
	/// </summary>
	internal class MyMemberInfoComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			MemberInfo xx = ( MemberInfo )x;
			MemberInfo yy = ( MemberInfo )y;
			return xx.Name.CompareTo( yy.Name );
		}
	}
	
	/// <summary>
	/// The picked object only identifies an assembly. Every type in the assembly that defines the
	/// object's class is documented, not just that class.
	/// </summary>
	[CommandMethod( "REPORT" )]
	public void Report()
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		ed.WriteMessage( "First object: " );
		PromptSelectionOptions pso = new PromptSelectionOptions();
		pso.SingleOnly = true;
		PromptSelectionResult psr = ed.GetSelection( pso );
		if( psr.Status != PromptStatus.OK )
			return;
		ObjectId[] ids = psr.Value.GetObjectIds();
		ObjectId id1 = ids[ 0 ];

		Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
		TransactionManager tm = db.TransactionManager;
		using( Transaction t = tm.StartTransaction() )
		{
			try
			{
				DBObject obj1 = tm.GetObject( id1, OpenMode.ForRead );
				Assembly assembly = Assembly.GetAssembly( obj1.GetType() );
				Type baseType = obj1.GetType();

				Reporter( assembly );
				t.Commit();
			}
			catch( System.Exception ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
		}
	}

	[CommandMethod( "REPORTBYASSEMBLY" )]
	public void ReportByAssembly()
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		// With AllowSpaces off, a space ends the input, so the path has to be typed without
		// spaces.
		PromptStringOptions pso = new PromptStringOptions( "Enter full path and assembly name: " );
		pso.AllowSpaces = false;
		PromptResult pr = ed.GetString( pso );

		if( pr.Status != PromptStatus.OK )
		{
			ed.WriteMessage( "Invalid input" );
			return;
		}

		Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
		TransactionManager tm = db.TransactionManager;
		using( Transaction t = tm.StartTransaction() )
		{
			try
			{
				string fullfilename = pr.StringResult;
				Assembly assembly = Assembly.LoadFile( fullfilename );
				Reporter( assembly );
				t.Commit();
			}
			catch( System.Exception ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
		}
	}

	[CommandMethod( "REVERSEREPORT" )]
	public void ReverseReport()
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		ed.WriteMessage( "First object: " );
		PromptSelectionOptions pso = new PromptSelectionOptions();
		pso.SingleOnly = true;
		PromptSelectionResult psr = ed.GetSelection( pso );
		if( psr.Status != PromptStatus.OK )
			return;
		ObjectId[] ids = psr.Value.GetObjectIds();
		ObjectId id1 = ids[ 0 ];
		
		Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
		TransactionManager tm = db.TransactionManager;
		using( Transaction t = tm.StartTransaction() )
		{
			try
			{
				DBObject obj1 = tm.GetObject( id1, OpenMode.ForRead );
				Assembly assembly = Assembly.GetAssembly( obj1.GetType() );
				Type baseType = obj1.GetType();

				ReverseReporter( assembly );
				t.Commit();
			}
			catch( System.Exception ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
		}
	}

	/// <summary>
	/// GetTypes can throw ReflectionTypeLoadException when some types fail to load. The calling
	/// command catches it, prints the message and aborts, so no further files are written.
	/// </summary>
	void Reporter( Assembly assembly )
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		ed.WriteMessage( "Documenting assembly {0}...\n", assembly.CodeBase );
		Type[] types = assembly.GetTypes();
		foreach( Type t in types )
			Reporter( assembly, t );
	}

	/// <summary>
	/// isExportable fills reason, which is printed whether or not the type is exported. Types that
	/// are not exportable produce no file.
	/// </summary>
	void Reporter( Assembly assembly, Type baseType )
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		string reason = string.Empty;
		bool bRes = ClassDescriptor.isExportable( baseType, ref reason );
		ed.WriteMessage( reason );
		if( !bRes )
			return;
				
		// Need to exclude the interfaces that differ only by name (MethodInfo)
		// Exclude Interfaces created by Intellisense (PropertyInfo)
		MethodInfo[] excludeBaseMethodInfos = null;
		PropertyInfo[] excludeBasePropertyInfos = null;
		// For types whose full name contains "Interop", fewer than two interfaces means no file is
		// written. Otherwise the first two interfaces are compared by member name.
		if( baseType.FullName.IndexOf( "Interop" ) != -1 )
		{
			Type[] interfaces = baseType.GetInterfaces();
			if( interfaces.Length < 2 )
				return;
			MethodInfo[] aMInfos = interfaces[ 0 ].GetMethods( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );
			PropertyInfo[] aPInfos = interfaces[ 0 ].GetProperties( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );

			MethodInfo[] bMInfos = interfaces[ 1 ].GetMethods( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );
			PropertyInfo[] bPInfos = interfaces[ 1 ].GetProperties( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );

			int i = 0;
			// The array is sized by the difference in member counts and filled with
			// first-interface members whose names are missing from the second. For example,
			// methods A, B and C against B and C give length 1, holding A.
			int outputLength = aMInfos.Length - bMInfos.Length;
			excludeBaseMethodInfos = new MethodInfo[ outputLength ];
			for( int aN = 0; aN < aMInfos.Length; aN++ )
			{
				bool found = false;
				for( int bN = 0; bN < bMInfos.Length; bN++ )
				{
					if( aMInfos[ aN ].Name == bMInfos[ bN ].Name )
					{
						found = true;
						break;
					}
				}
				if( !found )
				{
					excludeBaseMethodInfos.SetValue( aMInfos[ aN ], i++ );
				}
			}
			i = 0;
			outputLength = aPInfos.Length - bPInfos.Length;
			excludeBasePropertyInfos = new PropertyInfo[ outputLength ];
			for( int aN = 0; aN < aPInfos.Length; aN++ )
			{
				bool found = false;
				for( int bN = 0; bN < bPInfos.Length; bN++ )
				{
					if( aPInfos[ aN ].Name == bPInfos[ bN ].Name )
					{
						found = true;
						break;
					}
				}
				if( !found )
				{
					excludeBasePropertyInfos.SetValue( aPInfos[ aN ], i++ );
				}
			}
		}
		try
		{
			string path = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), @"Properties" );
			// The file name is Namespace.Name.xml in the Properties folder, so Foo.Bar.Baz becomes
			// Foo.Bar.Baz.xml. A type with no namespace gets a leading dot, because string.Format
			// writes null as empty.
			string filename = string.Format( @"{0}.{1}.xml", baseType.Namespace, baseType.Name );
			string fullFilename = Path.Combine( path, filename );
			Streamer cs = new Streamer( fullFilename );
			cs.Write( baseType );
		}
		catch( FileNotFoundException fnfex )
		{
			throw fnfex;
		}
		catch( System.Xml.XmlException xex )
		{
			throw xex;
		}
		catch( System.Exception )
		{
		}
	}

	void ReverseReporter( Assembly assembly )
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		ed.WriteMessage( "Reverse Documenting assembly {0}...\n", assembly.CodeBase );
		
		Type[] types = assembly.GetTypes();
		// The validator receives the full type list before any per-type file is written.
		ClassValidator.writeClassValidator( types );
	
		foreach( Type t in types )
			ReverseReporter( assembly, t );
	}

	/// <summary>
	/// Mirrors Reporter but has no catch, so any failure for one type stops the whole assembly.
	/// Output goes to Reverse_Properties as Namespace.Name.reverse.xml, and class properties are
	/// built starting from the base class.
	/// </summary>
	void ReverseReporter( Assembly assembly, Type baseType )
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		string reason = string.Empty;
		bool bRes = ClassDescriptor.isExportable( baseType, ref reason );
		ed.WriteMessage( reason );
		if( !bRes )
			return;
		
		// Need to exclude the interfaces that differ only by name (MethodInfo)
		// Exclude Interfaces created by Intellisense (PropertyInfo)
		MethodInfo[] excludeBaseMethodInfos = null;
		PropertyInfo[] excludeBasePropertyInfos = null;
		if( baseType.FullName.IndexOf( "Interop" ) != -1 )
		{
			Type[] interfaces = baseType.GetInterfaces();
			if( interfaces.Length < 2 )
				return;
			MethodInfo[] aMInfos = interfaces[ 0 ].GetMethods( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );
			PropertyInfo[] aPInfos = interfaces[ 0 ].GetProperties( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );

			MethodInfo[] bMInfos = interfaces[ 1 ].GetMethods( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );
			PropertyInfo[] bPInfos = interfaces[ 1 ].GetProperties( BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly );

			int i = 0;
			int outputLength = aMInfos.Length - bMInfos.Length;
			excludeBaseMethodInfos = new MethodInfo[ outputLength ];
			for( int aN = 0; aN < aMInfos.Length; aN++ )
			{
				bool found = false;
				for( int bN = 0; bN < bMInfos.Length; bN++ )
				{
					if( aMInfos[ aN ].Name == bMInfos[ bN ].Name )
					{
						found = true;
						break;
					}
				}
				if( !found )
				{
					excludeBaseMethodInfos.SetValue( aMInfos[ aN ], i++ );
				}
			}
			i = 0;
			outputLength = aPInfos.Length - bPInfos.Length;
			excludeBasePropertyInfos = new PropertyInfo[ outputLength ];
			for( int aN = 0; aN < aPInfos.Length; aN++ )
			{
				bool found = false;
				for( int bN = 0; bN < bPInfos.Length; bN++ )
				{
					if( aPInfos[ aN ].Name == bPInfos[ bN ].Name )
					{
						found = true;
						break;
					}
				}
				if( !found )
				{
					excludeBasePropertyInfos.SetValue( aPInfos[ aN ], i++ );
				}
			}
		}

		string path = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), @"Reverse_Properties" );
		string filename = string.Format( @"{0}.{1}.reverse.xml", baseType.Namespace, baseType.Name );
		string fullFilename = Path.Combine( path, filename );
		using FileStream fs = new FileStream( fullFilename, FileMode.Create );

		if( ClassValidator.isEnumeration( baseType ) )
		{
			EnumerationDescriptor enumDesc = new EnumerationDescriptor( baseType );
			enumDesc.buildItems();
			XmlSerializer xml = new XmlSerializer( typeof( EnumerationDescriptor ) );
			xml.Serialize( fs, enumDesc );
		}
		else
		{
			ClassDescriptor c = new ClassDescriptor( baseType );
			c.buildPropertiesStartingWithBaseClass();
			XmlSerializer xml = new XmlSerializer( typeof( ClassDescriptor ) );
			xml.Serialize( fs, c );
		}
		fs.Close();
	}

	/// <summary>
	/// Writes one cell followed by a tab; the last cell of each row is written with WriteLine
	/// instead, which ends the row. A null obj throws.
	/// </summary>
	internal void WriteItem( StreamWriter sw, object obj )
	{
		sw.Write( obj.ToString() );
		sw.Write( '\t' );
	}

	[CommandMethod( "GENERATEPROPERTYXLS" )]
	public void GeneratePropertyXLS()
	{
		ArrayList fileList = new ArrayList();
		
		// acdbmgd.dll has lots of IDs.
		string dirname = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
		// Only acdbmgd.dll from this assembly's folder is scanned.
		fileList.Add( Path.Combine( dirname, "acdbmgd.dll" ) );
		
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
		TransactionManager tm = db.TransactionManager;
		using( Transaction t = tm.StartTransaction() )
		{
			bool finishLine = false;
			try
			{
				// The output path is fixed. The using block disposes the writer before either
				// catch runs, so rows written before a failure remain in the file.
				using( StreamWriter sw = new StreamWriter( @"C:\GeneratePropertyXLS.txt" ) )
				{
					// Container information
					WriteItem( sw, "Type" );
					WriteItem( sw, "FullClass" );
					WriteItem( sw, "LocalText" );
					WriteItem( sw, "ResourceDll" );
					WriteItem( sw, "ResourceId" );

					// Conents information
					WriteItem( sw, "Property" );
					WriteItem( sw, "Description" );
					WriteItem( sw, "DisplayName" );
					
					WriteItem( sw, "ResourceDll" );
					WriteItem( sw, "ResourceId" );

					WriteItem( sw, "CompareType" );
					WriteItem( sw, "EditorType" );
					WriteItem( sw, "ReturnType" );
					WriteItem( sw, "UnitType" );
					WriteItem( sw, "UsedInCompare" );
					sw.WriteLine( "Category" );

					foreach( string filename in fileList )
					{
						Assembly assembly = Assembly.LoadFile( filename );
				
						Type[] types = assembly.GetTypes();
						foreach( Type t2 in types )
						{
							string reason = string.Empty;
							bool bRes = ClassDescriptor.isExportable( t2, ref reason );
							ed.WriteMessage( reason );
							if( !bRes )
								continue;
							
							EnumerationDescriptor enumDesc = null;
							ClassDescriptor cd = null;
							if( ClassValidator.isEnumeration( t2 ) )
							{
								// Descriptors are loaded from the library, not built from
								// reflection. A null descriptor means the type produces no rows.
								enumDesc = PropertyUtilities.loadEnumerationDescriptor( t2 );
								if( enumDesc != null )
								{
									// The prefix "Enum, full name, local name" plus two empty
									// cells fills the five container columns. Each item then fills
									// Property, Description and DisplayName, and its LocalName is
									// repeated in the second ResourceDll column, where the row
									// ends.
									string partialLine = string.Format( "Enum\t{0}\t{1}\t\t", enumDesc.FullName, enumDesc.LocalName );
									foreach( EnumerationItemDescriptor eid in enumDesc.Enumerations )
									{
										WriteItem( sw, partialLine );
										WriteItem( sw, eid.Name );
										WriteItem( sw, eid.LocalDescription );
										WriteItem( sw, eid.LocalName );
										sw.WriteLine( eid.LocalName );
									}
								}
							}
							else
							{
								cd = PropertyUtilities.loadClassDescriptor( t2 );
								if( cd != null )
								{
									// A class row fills all five container columns, then ten
									// property cells from Property to UsedInCompare, leaving
									// Category empty. Each row writes one localizable property.
									string partialLine = string.Format( "Class\t{0}\t{1}\t{2}\t{3}", cd.FullClassName, cd.LocalName.LocalText, cd.LocalName.ResourceDllName, cd.LocalName.ResourceId );

									foreach( PropertyDescriptor pd in cd.LocalizableProperties )
									{
										WriteItem( sw, partialLine );
										WriteItem( sw, pd.Name );
										WriteItem( sw, pd.Description );
										WriteItem( sw, pd.DisplayName );
										WriteItem( sw, pd.LocalName.ResourceDllName );
										WriteItem( sw, pd.LocalName.ResourceId );
										WriteItem( sw, pd.CompareType );
										WriteItem( sw, pd.EditorType );
										WriteItem( sw, pd.ReturnType );
										WriteItem( sw, pd.UnitType );
										sw.WriteLine( pd.UsedInCompare );
									}

									//
									// There is no reason to have the method informatio, since
									// we're writing this for posterity reasons alone.
									//
									if( finishLine )
									{
										foreach( PropertyProxy cp in cd.DefaultProperties )
										{
											WriteItem( sw, partialLine );
											WriteItem( sw, cp.Method );
											WriteItem( sw, cp.ProxyCompareType );
											sw.WriteLine( cp.DeclaringType );
										}
									}
								}
							}
						}
					}
				}
				t.Commit();
			}
			catch( System.Reflection.ReflectionTypeLoadException ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
			catch( System.Exception ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
		}
	}

	[CommandMethod( "PERFORMANCETUNEDRAWINGCOMPARE" )]
	public void PerformanceTuneDrawingCompare()
	{
		Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
		Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
		// Both timing loops walk the entities of the model-space block record in the same order.
		ObjectId ownerId = SymbolUtilityServices.GetBlockModelSpaceId( db );
		TransactionManager tm = db.TransactionManager;
		TimeSpan ts1 = default( TimeSpan );
		TimeSpan ts2 = default( TimeSpan );
		using( Transaction t = tm.StartTransaction() )
		{
			try
			{
				BlockTableRecord owner = tm.GetObject( ownerId, OpenMode.ForRead ) as BlockTableRecord;

				// ForRead -> OpenForRead
				DateTime start1 = DateTime.Now;
				// This loop never opens the entities. It creates and disposes a fresh, empty
				// instance of each entity's runtime class, so it measures only class lookup and
				// construction.
				foreach( ObjectId id in owner )
				{
					// GetObject -> ObjectId.ObjectClass.Create -> AcDbObject

					using( RXObject x = id.ObjectClass.Create() )
					{
						Type type = x.GetType();
					}
				}
				ts1 = DateTime.Now - start1;

				// OpenForRead -> GetObject
				DateTime start2 = DateTime.Now;
				foreach( ObjectId id in owner )
				{
					// Each entity is opened read-only in its own nested transaction and disposed
					// in finally, so an open failure is aborted locally and the loop keeps going.
					TransactionManager ltm = id.Database.TransactionManager;
					using( Transaction lt = ltm.StartTransaction() )
					{
						DBObject obj = null;
						try
						{
							obj = ltm.GetObject( id, OpenMode.ForRead );
							Type type = obj.GetType();
							lt.Commit();
						}
						catch
						{
							lt.Abort();
						}
						finally{ if( obj != null ) obj.Dispose(); }
					}
				}
				ts2 = DateTime.Now - start2;
				
				t.Commit();
			}
			catch( System.Exception ex )
			{
				ed.WriteMessage( ex.Message );
				t.Abort();
			}
		}

		// "Old" shows the second loop's time (opening each object) and "New" shows the first
		// loop's time (creating class instances). If an exception stops the work early, a loop
		// that did not finish prints 0.
		string s = string.Format( "\nMilliseconds: Old {0} \tNew {1}", ((long)ts2.TotalMilliseconds).ToString(), ((long)ts1.TotalMilliseconds).ToString() );
		ed.WriteMessage( s );
	}

}
#endregion

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// Reports the version of the running host application.
	/// </summary>
	class ProductInformation
	{
		public static int ApplicationMajorVersion
		{
			get
			{
				return Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major;
			}
		}

		public static string ApplicationVersionAsString
		{
			get
			{
				// ToString(2) keeps only major and minor, so version 24.1.x.y gives "24.1".
				return Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString( 2 );
			}
		}
	}
}
