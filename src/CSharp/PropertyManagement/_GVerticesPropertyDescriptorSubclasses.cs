using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// The _GGetVerticesPropertyDescriptorInt sub-class of _GVerticesPropertyDescriptor extracts vertices from
	/// classes that support a 'Get' method to extract the vertices using an index starting at 0.
	/// </summary>
	/// <typeparam name="TTYPE">Type of object with 'Get' support.</typeparam>
	public class _GGetVerticesPropertyDescriptorInt<TTYPE> : _GVerticesPropertyDescriptor<TTYPE>
	{
		private string m_strMethodNum;
		private string m_strMethodGet;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		/// <param name="type">Descriptor value type.</param>
		/// <param name="editor">Descriptor editor.</param>
		public _GGetVerticesPropertyDescriptorInt(string name, LocalizableString locName, BuiltinType type, UserInterfaceEditorType editor) :
			base(name, locName, type, editor)
		{
			// Defaults suit a type with a NumberOfVertices property and a VertexAt(int) method.
			// Set MethodNum and MethodGet to use other names.
			MethodNum = "NumberOfVertices";
			MethodGet = "VertexAt";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		public _GGetVerticesPropertyDescriptorInt(string name, LocalizableString locName) :
			base(name, locName)
		{
			MethodNum = "NumberOfVertices";
			MethodGet = "VertexAt";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		private _GGetVerticesPropertyDescriptorInt() :
			base("Dummy", new LocalizableString("Dummy"))
		{
			MethodNum = "NumberOfVertices";
			MethodGet = "VertexAt";
		}

		// Get the vertex points
		protected override Point3dCollection getVertices(TTYPE tObj)
		{
			// Null gives null, not an empty collection. A failure further on returns the points
			// read so far.
			if (tObj == null) return null;

			Point3dCollection pts = new Point3dCollection();
			try
			{
				Type t = tObj.GetType();

				// If there is no count property, nMax stays int.MaxValue. The loop then runs until
				// VertexAt throws, and the catch ends it with the points already read. With a
				// count of 4, indices 0 to 3 are read.
				int ii, nMax = int.MaxValue;
				try
				{
					// We must get the number to prevent an infinite loop
					nMax = (int)t.InvokeMember(MethodNum, BindingFlags.GetProperty, null, tObj, null);
				}
				catch (MissingMethodException) { }

				for (ii = 0; ii < nMax; ii++)
				{
					// The index is boxed as an int, so reflection binds to an int overload of
					// MethodGet.
					object[] parms = new object[1] { ii };
					// A result that is not a Point3d throws InvalidCastException. The catches
					// below do not take it, so it reaches the caller.
					pts.Add((Point3d)t.InvokeMember(MethodGet, BindingFlags.InvokeMethod, null, tObj, parms));
				}
			}
			catch (MissingMethodException) { }
			catch (TargetInvocationException) { }
			catch (Exception ex)
			{
				// Exception is Autodesk.AutoCAD.Runtime.Exception by the using alias, so only that
				// type is caught here. A count property that returns a type other than int fails
				// the unboxing, and that exception also reaches the caller.
				string strErr = ex.ErrorStatus.ToString();
			}

			return pts;
		}

		/// <summary>
		/// Name of 'Get' method that returns the number of vertices.
		/// </summary>
		public string MethodNum
		{
			get { return m_strMethodNum; }
			set { m_strMethodNum = value; }
		}

		/// <summary>
		/// Name of 'Get' method that returns the vertex point. The method takes an integer argument.
		/// </summary>
		public string MethodGet
		{
			get { return m_strMethodGet; }
			set { m_strMethodGet = value; }
		}
	}

	/// <summary>
	/// The _GGetVerticesPropertyDescriptorShort sub-class of _GVerticesPropertyDescriptor extracts vertices from
	/// classes that support a 'Get' method to extract the vertices using an index starting at 0.
	/// </summary>
	/// <typeparam name="TTYPE">Type of object with 'Get' support.</typeparam>
	public class _GGetVerticesPropertyDescriptorShort<TTYPE> : _GVerticesPropertyDescriptor<TTYPE>
	{
		private string m_strMethodNum;
		private string m_strMethodGet;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		/// <param name="type">Descriptor value type.</param>
		/// <param name="editor">Descriptor editor.</param>
		public _GGetVerticesPropertyDescriptorShort(string name, LocalizableString locName, BuiltinType type, UserInterfaceEditorType editor) :
			base(name, locName, type, editor)
		{
			// Same defaults, but VertexAt must take a short and NumberOfVertices must return a
			// short.
			MethodNum = "NumberOfVertices";
			MethodGet = "VertexAt";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		public _GGetVerticesPropertyDescriptorShort(string name, LocalizableString locName) :
			base(name, locName)
		{
			MethodNum = "NumberOfVertices";
			MethodGet = "VertexAt";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		private _GGetVerticesPropertyDescriptorShort() :
			base("Dummy", new LocalizableString("Dummy"))
		{
			MethodNum = "NumberOfVertices";
			MethodGet = "VertexAt";
		}

		// Get the vertex points
		protected override Point3dCollection getVertices(TTYPE tObj)
		{
			if (tObj == null) return null;

			Point3dCollection pts = new Point3dCollection();
			try
			{
				Type t = tObj.GetType();

				// The unboxing cast needs the count to be exactly a short. The fallback bound is
				// 32767.
				short ii, nMax = short.MaxValue;
				try
				{
					// We must get the number to prevent an infinite loop
					nMax = (short)t.InvokeMember(MethodNum, BindingFlags.GetProperty, null, tObj, null);
				}
				catch (MissingMethodException) { }

				// ii stops below nMax, which is at most short.MaxValue, so ii++ never overflows.
				for (ii = 0; ii < nMax; ii++)
				{
					// The index is boxed as a short, so binding finds a method with a short
					// parameter and not one with an int.
					object[] parms = new object[1] { ii };
					pts.Add((Point3d)t.InvokeMember(MethodGet, BindingFlags.InvokeMethod, null, tObj, parms));
				}
			}
			catch (MissingMethodException) { }
			catch (TargetInvocationException) { }
			catch (Exception ex)
			{
				// Only the AutoCAD runtime exception is caught here, as above.
				string strErr = ex.ErrorStatus.ToString();
			}

			return pts;
		}

		/// <summary>
		/// Name of 'Get' method that returns the number of vertices.
		/// </summary>
		public string MethodNum
		{
			get { return m_strMethodNum; }
			set { m_strMethodNum = value; }
		}

		/// <summary>
		/// Name of 'Get' method that returns the vertex point. The method takes a short argument.
		/// </summary>
		public string MethodGet
		{
			get { return m_strMethodGet; }
			set { m_strMethodGet = value; }
		}
	}

	/// <summary>
	/// The _GEnumVerticesPropertyDescriptor sub-class of _GVerticesPropertyDescriptor
	/// extracts vertices from an enumerable type of vertices.
	/// </summary>
	/// <typeparam name="TTYPE">Type being enumerated over that contains points.</typeparam>
	public class _GEnumVerticesPropertyDescriptor<TTYPE> : _GVerticesPropertyDescriptor<TTYPE>
	{
		private string m_strMethod;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		/// <param name="type">Descriptor value type.</param>
		/// <param name="editor">Descriptor editor.</param>
		public _GEnumVerticesPropertyDescriptor(string name, LocalizableString locName, BuiltinType type, UserInterfaceEditorType editor) :
			base(name, locName, type, editor)
		{
			// The method must return an IEnumerator<Point3d>.
			m_strMethod = "GetEnumerator";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		public _GEnumVerticesPropertyDescriptor(string name, LocalizableString locName) :
			base(name, locName)
		{
			m_strMethod = "GetEnumerator";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		private _GEnumVerticesPropertyDescriptor() :
			base("Dummy", new LocalizableString("Dummy"))
		{
			m_strMethod = "GetEnumerator";
		}

		// Get the vertex points
		protected override Point3dCollection getVertices(TTYPE tObj)
		{
			if (tObj == null) return null;

			Point3dCollection pts = new Point3dCollection();
			try
			{
				object obj = tObj.GetType().InvokeMember(m_strMethod, BindingFlags.InvokeMethod, null, tObj, null);
				if (obj != null)
				{
					// Any other return type throws here, and the bare catch turns that into an
					// empty result.
					IEnumerator<Point3d> i = (IEnumerator<Point3d>)obj;
					if (i != null)
					{
						while (i.MoveNext())
							pts.Add(i.Current);
					}

					// The enumerator is released only after the walk ends.
					PropertyUtilities.disposeOfObject(obj);
				}
			}
			catch { }

			// The bare catch means any failure returns the points gathered so far.
			return pts;
		}

		/// <summary>
		/// Name of method in tObj which returns the vertices via GetEnumerator.
		/// </summary>
		public string Method
		{
			get { return m_strMethod; }
			set { m_strMethod = value; }
		}
	}

	/// <summary>
	/// The _GEnumVerticesPropertyDescriptor sub-class of _GVerticesPropertyDescriptor
	/// extracts vertices from an enumerable type of entities.
	/// </summary>
	/// <typeparam name="TTYPE">Type of class that has a GetEnumerator method.</typeparam>
	/// <typeparam name="TRECTYPE">Type of acdbDBObject/RXObject that has a Position property.</typeparam>
	public class _GEnumVerticesPropertyDescriptor<TTYPE, TRECTYPE> : _GVerticesPropertyDescriptor<TTYPE>
	{
		private string m_strMethod;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		/// <param name="type">Descriptor value type.</param>
		/// <param name="editor">Descriptor editor.</param>
		public _GEnumVerticesPropertyDescriptor(string name, LocalizableString locName, BuiltinType type, UserInterfaceEditorType editor) :
			base(name, locName, type, editor)
		{
			// Each item returned by the enumerator must be an ObjectId.
			m_strMethod = "GetEnumerator";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Name of descriptor.</param>
		/// <param name="locName">Localized descriptor name.</param>
		public _GEnumVerticesPropertyDescriptor(string name, LocalizableString locName) :
			base(name, locName)
		{
			m_strMethod = "GetEnumerator";
		}
		/// <summary>
		/// Constructor
		/// </summary>
		private _GEnumVerticesPropertyDescriptor() :
			base("Dummy", new LocalizableString("Dummy"))
		{
			m_strMethod = "GetEnumerator";
		}

		/// <summary>
		/// Get the vertices by walking a class instance of TTYPE and gathering each TRECTYPE to get the Position property from.
		/// </summary>
		/// <param name="tObj">Instance of class TTYPE to walk and obtain TRECTYPE from.</param>
		/// <returns>Collection of vertices.</returns>
		protected override Point3dCollection getVertices(TTYPE tObj)
		{
			if (tObj == null) return null;

			Point3dCollection pts = new Point3dCollection();
			try
			{
				// NOTE: We're using a 'TTYPE' object and walking the collection to get the
				// the records, which should be of TRECTYPE.

				object obj = tObj.GetType().InvokeMember(m_strMethod, BindingFlags.InvokeMethod, null, tObj, null);
				if (obj != null)
				{
					// NOTE: The basic IEnumerator interface is used here rather
					// than 'IEnumerator(<TRECTYPE>)'.

					IEnumerator i = (IEnumerator)obj;
					if (i != null)
					{
						// All ids are gathered before any object is opened. Each id then gets its
						// own transaction, so a record that fails aborts only its own transaction.
						ObjectIdCollection ids = new ObjectIdCollection();
						while (i.MoveNext())
							ids.Add((ObjectId)i.Current);

						try
						{
							foreach (ObjectId id in ids)
							{
								TransactionManager trMan = null;
								Transaction tr = null;
								object obDb = null;
								try
								{
									trMan = PropertyUtilities.getTransactionManager(id);
									tr = PropertyUtilities.startTransaction(trMan);

									obDb = trMan.GetObject(id, OpenMode.ForRead);
									// Records of another type are skipped, and their transaction
									// still commits.
									if (obDb is TRECTYPE)
									{
										TRECTYPE tCurrent = (TRECTYPE)obDb;
										// Position is read by name, so TRECTYPE needs a Position
										// property that returns a Point3d.
										Point3d pt = (Point3d)tCurrent.GetType().InvokeMember("Position", BindingFlags.GetProperty, null, obDb, null);
										pts.Add(pt);
									}

									// Ends the transaction. Any changes are saved to the drawing file.
									PropertyUtilities.commit(tr);
								}
								catch (Exception ex)
								{
									// The operation failed or was aborted.
									// Abort ends the transaction. Any changes are discarded.
									PropertyUtilities.abort(tr);
								}
								catch (MissingMethodException ex)
								{
									// Same as above.
									PropertyUtilities.abort(tr);
								}
								finally
								{
									// Disposes the Transaction.
									PropertyUtilities.dispose(tr);
								}
							}
						}
						catch (System.Exception ex)
						{
							// Any other exception for one id ends the whole loop here, after the
							// finally has run. Later ids are not read, and the points gathered so
							// far are returned.
							string strErr = ex.Message;
						}
					}

					// The enumerator is released whether or not the walk over the ids succeeded.
					PropertyUtilities.disposeOfObject(obj);
				}
			}
			catch (System.Exception ex)
			{
				string strErr = ex.Message;
			}

			return pts;
		}

		/// <summary>
		/// Name of method in tObj which returns the vertices via GetEnumerator.
		/// </summary>
		public string Method
		{
			get { return m_strMethod; }
			set { m_strMethod = value; }
		}
	}
}
