/*
 * Reflection-based serializer with a line-based text format. TWriter walks an object's fields
 * recursively, writing primitives and structs as text values and other objects as nested nodes.
 * TTextWriter writes these as '>name:type' to open a node, '-name' to close it, '|name:type=value'
 * for a field and ':type=value' for a bare list value, indented three spaces per level.
 * TTextReader parses that text into a tree of TReaderObject and TReaderField, and
 * TReaderObject.Deserialize turns the tree back into objects by matching field names. Link types
 * are written in full once and afterwards as '@' references to their TLinkId, which the reader
 * resolves through m_dObject.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using System.Linq;

namespace torralor
{
	public class TFile
	{
		public TFile()
		{
		}

		/// <summary>
		/// Writes a root node whose name and type are both the object's type name, with the
		/// object's content undecorated inside it; TReader.Deserialize looks names up under this
		/// root. A null object writes nothing.
		/// </summary>
		public void Save( TWriter xWriter, object xObject )
		{
			if( xObject == null )
			{
				return;
			}

			string sRoot = xWriter.GetTypeName( xObject );

			xWriter.SaveObjectStart( sRoot, sRoot );

			xWriter.Serialize( xObject, false );

			xWriter.SaveObjectEnd( sRoot, sRoot );
		}
	}

	public class TReaderField
	{
		public string				m_sName = string.Empty;
		public string				m_sType = string.Empty;
		public string				m_sValue = string.Empty;

		public TReaderField()
		{
		}

		/// <summary>
		/// The value is always parsed from its recorded type; xObject only serves to report errors.
		/// </summary>
		public object Deserialize( TReaderObject xObject )
		{
			return DeserializePrimitive( m_sType, m_sValue, xObject );
		}

		/// <summary>
		/// Turns the type name the writer recorded into a parsed value. Any exception, including
		/// one from an empty type name, is caught and logged, and every failure returns null.
		/// </summary>
		public static object DeserializePrimitive( string sType, string sValue, TReaderObject xObject )
		{
			try
			{
				// '^' marks an enum written as its number and name, e.g. '2,Name'; only the number
				// before the comma is read, as an int.
				if( sType[ 0 ] == '^' )
				{
					string[] asVal = sValue.Split( new char[] { ',' } );
					if( asVal.Length < 1 )
					{
						xObject.m_xReader.Error( "Invalid enum value '" + sValue + "'" );
						return null;
					}
					return int.Parse( asVal[ 0 ] );
				}

				if( sType == "Boolean" )
				{
					// Only the exact text 'True', as bool.ToString writes it, reads as true.
					return sValue == "True";
				}

				if( sType == "String" )
				{
					return sValue;
				}

				if( sType == "Int32" )
				{
					return int.Parse( sValue );
				}

				if( sType == "Single" )
				{
					return float.Parse( sValue );
				}

				if( sType == "Double" )
				{
					return double.Parse( sValue );
				}

				if( sType == "Vector3" )
				{
					// Expects "(x, y, z)" with invariant-culture numbers as the writer writes it; anything
					// other than three parts is reported and yields null.
					string[] asPos = sValue.Trim( new char[] { '(' } ).Trim( new char[] { ')' } ).Trim().Split( new char[] { ',' } );
					if( asPos.Length != 3 )
					{
						xObject.m_xReader.Error( "Invalid Vector3 value '" + sValue + "'" );
						return null;
					}
					return new Vector3( float.Parse( asPos[ 0 ], CultureInfo.InvariantCulture ), float.Parse( asPos[ 1 ], CultureInfo.InvariantCulture ), float.Parse( asPos[ 2 ], CultureInfo.InvariantCulture ) );
				}

				if( sType == "Vector2" || sType == "Quaternion" || sType == "Color" )
				{
					// Written like Vector3: "(x, y)", "(x, y, z, w)" and "(r, g, b, a)".
					string[] asPart = sValue.Trim( new char[] { '(' } ).Trim( new char[] { ')' } ).Trim().Split( new char[] { ',' } );
					float[] afPart = asPart.Select( x => float.Parse( x, CultureInfo.InvariantCulture ) ).ToArray();
					if( afPart.Length != ( sType == "Vector2" ? 2 : 4 ) )
					{
						xObject.m_xReader.Error( "Invalid " + sType + " value '" + sValue + "'" );
						return null;
					}
					if( sType == "Vector2" )
					{
						return new Vector2( afPart[ 0 ], afPart[ 1 ] );
					}
					if( sType == "Quaternion" )
					{
						return new Quaternion( afPart[ 0 ], afPart[ 1 ], afPart[ 2 ], afPart[ 3 ] );
					}
					return new Color( afPart[ 0 ], afPart[ 1 ], afPart[ 2 ], afPart[ 3 ] );
				}

				if( sType == "DateTime" )
				{
					return DateTime.Parse( sValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind );
				}

				// The other primitives (Int64, Byte, Char, ...) as their ToString wrote them.
				Type xPrimitive = Type.GetType( "System." + sType );
				// Type.GetType resolves e.g. 'Int64' to System.Int64; non-primitive structs not
				// listed above fall through to the error below.
				if( xPrimitive != null && xPrimitive.IsPrimitive )
				{
					return Convert.ChangeType( sValue, xPrimitive );
				}

				xObject.m_xReader.Error( "Unable to deserialize field " + sType + " value '" + sValue + "'" );
			}
			catch
			{
				xObject.m_xReader.Error( "Exception deserializing field " + sType + " with value '" + sValue + "'" );
			}
			return null;
		}
	}

	/// <summary>
	/// One node of the parsed tree: its name and type from the '&gt;' line, with its child nodes
	/// and '|' fields in file order.
	/// </summary>
	public class TReaderObject
	{
		public TReader					m_xReader;
		public TReaderObject			m_xParent;

		public string					m_sName = string.Empty;
		public string					m_sType = string.Empty;
		public List<TReaderObject>		m_axObject = new List<TReaderObject>();
		public List<TReaderField>		m_axField = new List<TReaderField>();

		public TReaderObject()
		{
		}

		public TReaderField FindField( string sName )
		{
			foreach( TReaderField x in m_axField )
			{
				if( x.m_sName == sName )
				{
					return x;
				}
			}

			return null;
		}

		public TReaderObject FindObject( string sName )
		{
			foreach( TReaderObject x in m_axObject )
			{
				if( x.m_sName == sName )
				{
					return x;
				}
			}

			return null;
		}

		private object CreateObject( Type xType )
		{
			return Activator.CreateInstance( xType );
		}

		/// <summary>
		/// Lets a linked object replace itself per reference. A public OnDataInstanceCreate
		/// receives the '@' node, which may hold data written by the writer's OnDataSave(writer,
		/// true). Its return value is stored in the field instead of the shared instance.
		/// </summary>
		private object InstanciateObject( object xObject, TReaderObject xReaderObject )
		{
			Type						xType = xObject.GetType();

			MethodInfo					xInterface = xType.GetMethod( "OnDataInstanceCreate", BindingFlags.Public | BindingFlags.Instance );

			if( xInterface == null )
			{
				return xObject;
			}

			return xInterface.Invoke( xObject, new object[] { xReaderObject } );
		}

		public T Deserialize<T>( string sName )
		{
			return (T) Deserialize( sName, typeof( T ) );
		}

		/// <summary>
		/// Child nodes take precedence over fields of the same name. A field is parsed from its
		/// recorded type, and xType is not consulted. Returns null when neither exists.
		/// </summary>
		public object Deserialize( string sName, Type xType )
		{
			TReaderObject				xObject = FindObject( sName );

			if( xObject != null )
			{
				return xObject.Deserialize( xType );
			}

			TReaderField				xField = FindField( sName );

			if( xField != null )
			{
				return xField.Deserialize( this );
			}

			return null;
		}

		public T Deserialize<T>() where T : class
		{
			return (T) Deserialize( typeof( T ) );
		}

		public object Deserialize( Type xType )
		{
			if( xType == null )
			{
				return null;
			}

			// A list holds one child node per element, as written by the list branch of
			// TWriter.Serialize.
			if( typeof( IList ).IsAssignableFrom( xType ) )
			{
				object						xObj = null;

				Type						xValueType = null;

				// Arrays are recognised by '[]' in the type name and sized to the number of child
				// nodes. Other lists need a parameterless constructor and take their element type
				// from the first generic argument.
				if( xType.Name.IndexOf( "[]" ) > 0 )
				{
					xObj = Activator.CreateInstance( xType, m_axObject.Count );

					xValueType = xObj.GetType().GetElementType();

					for( int i = 0; i < m_axObject.Count; i++ )
					{
						( xObj as IList )[ i ] = m_axObject[ i ].Deserialize( xValueType );
					}
				}
				else
				{
					xObj = CreateObject( xType );

					xValueType = ( xObj as IList ).GetType().GetGenericArguments()[ 0 ];

					foreach( TReaderObject x in m_axObject )
					{
						( xObj as IList ).Add( x.Deserialize( xValueType ) );
					} 
				} 

				return xObj;
			}

			if( xType.IsValueType || xType.IsPrimitive || xType.FullName == "System.String" )
			{
				// Value types and strings are stored as a single unnamed field in their own node. An
				// enum is read as its number, which an enum array only takes as the enum itself.
				object						xValue = TReaderField.DeserializePrimitive( m_axField[ 0 ].m_sType, m_axField[ 0 ].m_sValue, this );
				return xType.IsEnum && xValue != null ? Enum.ToObject( xType, xValue ) : xValue;
			}

			// Other types need a parameterless constructor. Fields are matched by name, public or
			// not; names with no matching field are logged and skipped.
			object						xElement = CreateObject( xType );

			bool						bIsLink = TWriter.HasAttribute<Link>( xElement.GetType(), true ) != null;

			// Fields from '|' lines are set first, then child nodes in file order.
			foreach( TReaderField x in m_axField )
			{
				FieldInfo				xField = xType.GetField( x.m_sName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );

				if( xField == null )
				{
					m_xReader.Error( "Field " + x.m_sName + " not found" );
					continue;
				}

				object					xValue = x.Deserialize( this );

				xField.SetValue( xElement, xValue );
			}

			foreach( TReaderObject x in m_axObject )
			{
				string					sFieldName = x.m_sName;
				
				object					xValue = null;
				
				// '@' names a reference to a linked object already read earlier in the file. That
				// object is registered only when its own m_xLinkId node is reached, so it must
				// come first.
				if( sFieldName != string.Empty && sFieldName[ 0 ] == '@' )
				{
					sFieldName = sFieldName.Substring( 1 );

					FieldInfo				xField = xType.GetField( sFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );

					if( xField == null )
					{
						m_xReader.Error( "Field " + sFieldName + " not found" );
						continue;
					}

					TLinkId					xId = x.Deserialize<TLinkId>();

					if( m_xReader.m_dObject.TryGetValue( xId, out xValue ) == false )
					{
						m_xReader.Error( "Instance " + xId + " not found" );
					}
					else
					{
						object					xObject = InstanciateObject( xValue, x );

						xField.SetValue( xElement, xObject );
					}
				}
				else
				{
					FieldInfo					xField = xType.GetField( sFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );

					if( xField == null )
					{
						m_xReader.Error( "Field " + sFieldName + " not found" );
						continue;
					}

					object						xObject = x.Deserialize( xField.FieldType );

					xField.SetValue( xElement, xObject );

					// Registers a linked object as soon as its id is read. The writer puts
					// m_xLinkId before the other fields, so later references can resolve to it,
					// including ones nested inside this object.
					if( bIsLink && xField.Name == "m_xLinkId" )
					{
						m_xReader.m_dObject.Add( (TLinkId) xObject, xElement );
					}
				}
			}

			// OnDataLoad(node, false) runs after every field is set, so it sees the fully loaded
			// object.
			MethodInfo					xLoaded = xType.GetMethod( "OnDataLoad", BindingFlags.Public | BindingFlags.Instance );

			if( xLoaded != null )
			{
				xLoaded.Invoke( xElement, new object[] { this, false } );
			} 

			return xElement;
		}
	}

	/// <summary>
	/// Builds the node tree from a stream and owns the link table shared by every node it creates.
	/// </summary>
	public class TReader
	{
		public TReaderObject						m_xRoot;
		private TReaderObject						m_xActiveObject;

		public Dictionary<TLinkId, object>			m_dObject = new Dictionary<TLinkId, object>();

		/// <summary>
		/// Read is virtual and runs from this constructor, before a derived constructor's body. An
		/// override can therefore rely only on field initialisers.
		/// </summary>
		public TReader( Stream xStream )
		{
			m_xRoot = new TReaderObject();
			m_xActiveObject = m_xRoot;

			Read( xStream );
		}

		public void Error( string sError )
		{
			Debug.LogError( sError );
		}

		public object Deserialize( string sName, Type xType )
		{
			// m_axObject[0] is the root node that TFile.Save writes, and the name is looked up
			// among its child nodes. Indexing throws if the stream held no nodes.
			TReaderObject			xObject = m_xRoot.m_axObject[ 0 ].FindObject( sName );

			if( xObject == null )
			{
				return null;
			}

			return xObject.Deserialize( xType );
		}

		public void AddLink( TLinkId xLinkId, object xObject )
		{
			// A duplicate id is logged, and the first object is kept.
			if( m_dObject.ContainsKey( xLinkId ) )
			{
				Error( "AddLink: key '" + xLinkId + "' already exists" );
				return;
			}

			m_dObject.Add( xLinkId, xObject );
		}

		/// <summary>
		/// Appends a child to the active node and makes it active. CloseObject steps back to the
		/// parent, so '&gt;' and '-' lines must pair up.
		/// </summary>
		public void CreateObject( string sName, string sType )
		{
			TReaderObject			xObject = new TReaderObject();
			xObject.m_sName = sName;
			xObject.m_sType = sType;

			xObject.m_xReader = this;

			xObject.m_xParent = m_xActiveObject;
			m_xActiveObject.m_axObject.Add( xObject );

			m_xActiveObject = xObject;
		}

		public void CloseObject()
		{
			m_xActiveObject = m_xActiveObject.m_xParent;
		}

		public void CreateField( string sName, string sType, string sValue )
		{
			TReaderField			xField = new TReaderField();
			xField.m_sName = sName;
			xField.m_sType = sType;
			xField.m_sValue = sValue;

			m_xActiveObject.m_axField.Add( xField );
		}

		public virtual void Read( Stream xStream )
		{
		}
	}

	public class TTextReader : TReader
	{
		int			m_iLine;

		public TTextReader( Stream xStream ) : base( xStream )
		{

		}

		public void Error()
		{
		}

		/// <summary>
		/// The first character of each trimmed line selects the action, and the rest is its
		/// content; the writer's indentation has no meaning here.
		/// </summary>
		public override void Read( Stream xStream )
		{
			StreamReader reader = new StreamReader( xStream );
			m_iLine = 0;
			while( !reader.EndOfStream )
			{
				string				sLine = reader.ReadLine();
				m_iLine++;

				sLine = sLine.Trim();

				char				cType = sLine[ 0 ];
				sLine = sLine.Substring( 1 );

				if( cType == '>' )
				{
					string[]		asObject = sLine.Split( new char[] { ':' } );

					if( asObject.Length != 2 )
					{
						Error();
					}
					else
					{
						CreateObject( asObject[ 0 ], asObject[ 1 ] );
					}
				}
				else if( cType == '-' )
				{
					CloseObject();
				}
				else if( cType == ':' )
				{
					// A bare value becomes an unnamed node holding one unnamed field, the shape
					// TReaderObject.Deserialize expects for a value-type list element.
					string[]		asStringValue = sLine.Split( new char[] { '=' }, 2 );
					if( asStringValue.Length != 2 )
					{
						Error();
					}
					else
					{
						CreateObject( string.Empty, string.Empty );
						CreateField( string.Empty, asStringValue[ 0 ], asStringValue[ 1 ] );
						CloseObject();
					}
				}
				else if( cType == '|' )
				{
					// The name ends at the first ':' and the type at the next '=', so the value
					// may contain either character.
					string[]		asField = sLine.Split( new char[] { ':' }, 2 );
					if( asField.Length == 2 )
					{
						string[]	asTypeValue = asField[ 1 ].Split( new char[] { '=' }, 2 );
						asField = asTypeValue.Length == 2 ? new string[] { asField[ 0 ], asTypeValue[ 0 ], asTypeValue[ 1 ] } : asField;
					}
					if( asField.Length != 3 )
					{
						Error();
					}
					else
					{
						CreateField( asField[ 0 ], asField[ 1 ], asField[ 2 ] );
					}
				}

			}
		}
	}

	public class TTextWriter : TWriter
	{
		int						m_iLevel;
		string					m_sLevelStringOffset = string.Empty;

		public TTextWriter( Stream xStream ) : base( xStream )
		{
		}

		/// <summary>
		/// Each line is prefixed with the current indentation and ends with a newline.
		/// </summary>
		public void SaveString( string sText )
		{
			sText = m_sLevelStringOffset + sText + '\n';

			// Written as UTF-8, which the reader's StreamReader reads by default.
			byte[] bytes = Encoding.UTF8.GetBytes( sText );
			m_xStream.Write( bytes, 0, bytes.Length );
		}

		public override void SaveObjectStringValue( string sName, string sType, string sValue, bool bNameSaved = false, bool bArray = false )
		{
			string				sSave = string.Empty;

			// Equal name and type mark a list element or bare value, written as ':' so the reader
			// wraps it in its own node; an enum element's type carries the '^' mark.
			if( sName == sType || ( bArray && '^' + sName == sType ) )
			{
				sSave = ':' + sType + '=' + sValue;
			}
			else
			{
				sSave = '|' + sName + ':' + sType + '=' + sValue;
			}

			SaveString( sSave );
		}

		public override string GetEnumStringValue( object xObject )
		{
			return ( (int)xObject ) + "," + xObject.ToString();
		}

		/// <summary>
		/// The opening line uses the outer indentation, and the level is raised after it.
		/// SaveObjectEnd lowers it first, so each '-' line lines up with its '&gt;' line: a root at
		/// column 0 has its children at column 3.
		/// </summary>
		public override void SaveObjectStart( string sName, string sType )
		{
			m_iLevel += 1;

			SaveString( '>' + sName + ':' + sType );

			m_sLevelStringOffset = new string( ' ', m_iLevel * 3 );
		}

		public override void SaveObjectEnd( string sName, string sType )
		{
			m_iLevel -= 1;
			m_sLevelStringOffset = new string( ' ', m_iLevel * 3 );

			SaveString( '-' + sName );
		}
	}

	/// <summary>
	/// Drives the recursive walk; the text layout comes from the overrides in TTextWriter.
	/// </summary>
	public class TWriter
	{
		protected Stream							m_xStream;

		/// <summary>
		/// Linked objects already written in full, keyed by TLinkId; a later encounter is written
		/// as a reference.
		/// </summary>
		private Dictionary<TLinkId, object>			m_dObject = new Dictionary<TLinkId, object>();
		/// <summary>
		/// Objects currently being written. An object met again while it is still being written is
		/// skipped, which ends reference cycles.
		/// </summary>
		private List<object>						m_axObjectStack = new List<object>();

		public TWriter( Stream xStream )
		{
			m_xStream = xStream;
		}

		public void AddLink( TLinkId xLinkId, object xObject )
		{
			if( m_dObject.ContainsKey( xLinkId ) )
			{
				Debug.LogError( "Trying to add second TLinkId when one already exists! [" + xLinkId.ToString() + "]" );
				return;
			}

			m_dObject.Add( xLinkId, xObject );
		}

		public virtual string GetTypeName( object xObject )
		{
			return xObject.GetType().Name;
		}

		public virtual void SaveObjectStart( string sName, string sType )
		{
		}

		public virtual void SaveObjectEnd( string sName, string sType )
		{
		}

		public virtual void SaveObjectStringValue( string sName, string sType, string sValue, bool bNameSaved = false, bool bArray = false )
		{
		}

		public virtual string GetEnumStringValue( object xObject )
		{
			return xObject.ToString();
		}

		/// <summary>
		/// Returns true when xObject was written as one text value: any value type, primitive,
		/// string or DateTime. Returns false for other objects, which the caller then writes as a
		/// node.
		/// </summary>
		public virtual bool SaveObjectValue( string sName, string sType, object xObject, bool bNameSaved = false, bool bArray = false )
		{
			Type						xType = xObject.GetType();

			// Structs are written with ToString, the Unity vectors, quaternions and colours in full
			// precision and DateTime in round-trip form; the reader only parses the types it lists.
			if( xObject.GetType().IsValueType ||
				xObject.GetType().IsPrimitive ||
				sType == "String" ||
				sType == "DateTime" )
			{
				string					sValue = string.Empty;

				if( xType.IsEnum )
				{
					// The '^' prefix makes the reader parse the value as an enum number.
					sType = '^' + sType;
					sValue = GetEnumStringValue( xObject );
				}
				else if( xObject is Vector3 )
				{
					Vector3				xVec = (Vector3) xObject;
					sValue = "(" + xVec.x.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xVec.y.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xVec.z.ToString( "R", CultureInfo.InvariantCulture ) + ")";
				}
				else if( xObject is Vector2 )
				{
					Vector2				xVec = (Vector2) xObject;
					sValue = "(" + xVec.x.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xVec.y.ToString( "R", CultureInfo.InvariantCulture ) + ")";
				}
				else if( xObject is Quaternion )
				{
					Quaternion			xRot = (Quaternion) xObject;
					sValue = "(" + xRot.x.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xRot.y.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xRot.z.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xRot.w.ToString( "R", CultureInfo.InvariantCulture ) + ")";
				}
				else if( xObject is Color )
				{
					Color				xColor = (Color) xObject;
					sValue = "(" + xColor.r.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xColor.g.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xColor.b.ToString( "R", CultureInfo.InvariantCulture ) + ", " + xColor.a.ToString( "R", CultureInfo.InvariantCulture ) + ")";
				}
				else if( xObject is DateTime )
				{
					sValue = ( (DateTime) xObject ).ToString( "o", CultureInfo.InvariantCulture );
				}
				else if( xObject is float )
				{
					sValue = ( (float) xObject ).ToString( "R" );
				}
				else
				{
					sValue = xObject.ToString();
				}

				SaveObjectStringValue( sName, sType, sValue, bNameSaved, bArray );

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the first attribute of type T, or null when there is none.
		/// </summary>
		public static T HasAttribute<T>( FieldInfo xField, bool bInherited = false ) where T : class
		{
			object[]					axProperty = xField.GetCustomAttributes( typeof( T ), bInherited );

			if( axProperty == null || axProperty.Length == 0 )
			{
				return default( T );
			}

			return (T) axProperty[ 0 ];
		}

		public static T HasAttribute<T>( Type xType, bool bInherited = false ) where T : class
		{
			object[]					axProperty = xType.GetCustomAttributes( typeof( T ), bInherited );

			if( axProperty == null || axProperty.Length == 0 )
			{
				return default( T );
			}

			return (T) axProperty[ 0 ];
		}

		/// <summary>
		/// Writes xObject and, recursively, its fields. bDecorate wraps the output in a node named
		/// sFieldName, and bNameSaved writes a value under sFieldName instead of its type name.
		/// xCallbackLast runs after the fields, before the node closes.
		/// </summary>
		public virtual void Serialize( object xObject, bool bNameSaved = false, bool bDecorate = false, string sFieldName = "", Action xCallbackLast = null )
		{
			if( xObject == null )
			{
				return;
			}

			if( m_axObjectStack.Contains( xObject ) )
			{
				return;
			}

			m_axObjectStack.Add( xObject );

			try
			{

				Type xType = xObject.GetType();

				bool						bIsLink = false;

				// A linked object already written is emitted as a reference only. On first sight
				// it is recorded and written in full, with its id.
				if( HasAttribute<Link>( xObject.GetType(), true ) != null )
				{
					if( SaveReference( xObject, sFieldName ) )
					{
						return;
					}
					bIsLink = true;
				}

				string						sTypeName = GetTypeName( xObject );

				if( typeof( IList ).IsAssignableFrom( xType ) )
				{
					if( bDecorate )
					{
						SaveObjectStart( sFieldName, sTypeName );
					}

					// Elements are written decorated but unnamed. Value elements become ':' lines,
					// and objects become nodes with an empty name.
					foreach( object x in xObject as IList )
					{
						Serialize( x, false, true );
					}

					if( bDecorate )
					{
						SaveObjectEnd( sFieldName, sTypeName );
					}
				}
				else
				{
					if( SaveObjectValue( ( bNameSaved && sFieldName != string.Empty ) ? sFieldName : sTypeName, xType.Name, xObject, bNameSaved, bDecorate ) )
					{
						return;
					}

					if( bDecorate )
					{
						SaveObjectStart( sFieldName, sTypeName );
					}

					// The id goes first so that the reader can register the object before reading
					// its other fields.
					if( bIsLink )
					{
						FieldInfo				xLinkFieldVar = xType.GetField( "m_xLinkId" );
						if( xLinkFieldVar == null )
						{
							return;
						}

						object					xLinkVar = xLinkFieldVar.GetValue( xObject );
						Serialize( xLinkVar, true, true, xLinkFieldVar.Name );
					}

					MethodInfo				xInterface = null;

					xInterface = xType.GetMethod( "OnDataSave", BindingFlags.Public | BindingFlags.Instance );

					bool					bSerializeVariables = true;

					if( xInterface != null )
					{
						// A public OnDataSave(writer, false) may write custom data and returns
						// whether the fields are also written by reflection.
						bSerializeVariables = (bool) xInterface.Invoke( xObject, new object[] { this, false } );
					}

					if( bSerializeVariables )
					{
						FieldInfo[]			axFields = xObject.GetType().GetFields( BindingFlags.NonPublic |
																					BindingFlags.Instance |
																					BindingFlags.Public );

						foreach( FieldInfo x in axFields )
						{
							// m_xLinkId was already written above.
							if( x.Name == "m_xLinkId" )
							{
								continue;
							}

							// Fields marked XmlIgnore are skipped, as are null fields.
							if( HasAttribute<XmlIgnoreAttribute>( x ) != null )
							{
								continue;
							}

							object				xFieldVar = x.GetValue( xObject );

							if( xFieldVar == null )
							{
								continue;
							}

							string							sVarName = x.Name;
							string							sVarTypeName = GetTypeName( xFieldVar );

							// Simple values become '|' lines named after the field; anything else
							// becomes a nested node with that name.
							if( SaveObjectValue( sVarName, sVarTypeName, xFieldVar ) == false )
							{
								Serialize( xFieldVar, true, true, sVarName );
							}
						}
					}

					if( xCallbackLast != null )
					{
						xCallbackLast();
					}

					if( bDecorate )
					{
						SaveObjectEnd( sFieldName, sTypeName );
					}
				}
			}
			finally
			{
				// Pops this object on every exit path, including the early returns.
				m_axObjectStack.RemoveAt( m_axObjectStack.Count - 1 );
			}
		}

		/// <summary>
		/// Returns true when the object's id was already recorded and a reference has been written.
		/// The reference is a node named '@' plus the field name, holding the TLinkId and then
		/// whatever OnDataSave(writer, true) adds for the reader's OnDataInstanceCreate. Otherwise
		/// it records the object and returns false; types without a public m_xLinkId field always
		/// return false.
		/// </summary>
		public bool SaveReference( object xObject, string sFieldName )
		{
			Type						xType = xObject.GetType();
			FieldInfo					xLinkFieldVar = xType.GetField( "m_xLinkId" );

			if( xLinkFieldVar == null )
			{
				return false;
			}

			TLinkId						xLinkId = (TLinkId) xLinkFieldVar.GetValue( xObject );

			if( m_dObject.ContainsKey( xLinkId ) )
			{
				Serialize( xLinkId, true, true, '@' + sFieldName, () =>
				{
					MethodInfo				xInterface = xType.GetMethod( "OnDataSave", BindingFlags.Public | BindingFlags.Instance );
					if( xInterface != null )
					{
						xInterface.Invoke( xObject, new object[] { this, true } );
					}
					return;
				} );

				return true;
			}
			else
			{
				m_dObject.Add( xLinkId, xObject );
			}

			return false;
		}
	}
}
