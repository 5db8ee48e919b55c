/*
 * Holds typed values under string keys and converts them to and from a compact text form. Each
 * entry is written as key:value; with strings in square brackets, nested ObnenixStringData in
 * braces, and arrays as elements each followed by a comma. Ints, bools (True or False) and floats
 * are written bare, and a float always contains a '.'. fromStringData reads the text back one
 * character at a time with a small state machine kept in fields, storing an entry at each ';' and
 * an array element at each ','. isChanged lets toDataString reuse its last output and lets callers
 * skip saving.
 */
using System;
using System.Text;
using System.Collections;

namespace Obnenix.Utils
{
	//
	// ObnenixStringData
	//
	// Dealing with convert from string and to stirng.
	//
	//
	public class ObnenixStringData
	{
		/// <summary>
		/// Set by every set, remove and parse; cleared only when toDataString rebuilds the text.
		/// </summary>
		public bool isChanged = false;
		
		private Hashtable values = new Hashtable();
		
		/// <summary>
		/// The last text built by toDataString, returned again while nothing has changed.
		/// </summary>
		private string formatString = string.Empty;
		
		//
		// convert from string
		private bool isKeyField = true;
		/// <summary>
		/// Parser state: which part of the current entry the next ordinary character belongs to.
		/// </summary>
		private bool isValueField = false;
		private bool isArrayValueField = false;
		private bool isDataField = false;
		private bool isStringValueField = false;

		/// <summary>
		/// Text collected for the current key, plain value, array element, nested data and
		/// bracketed string.
		/// </summary>
		private StringBuilder nkey = new StringBuilder( string.Empty );
		private StringBuilder nvalue = new StringBuilder( string.Empty );
		private StringBuilder narrValue = new StringBuilder( string.Empty );
		private StringBuilder ndataValue = new StringBuilder( string.Empty );
		private StringBuilder nstrValue = new StringBuilder( string.Empty );
		
		/// <summary>
		/// Nested data parsed at its closing brace, waiting for the ',' or ';' that stores it.
		/// </summary>
		private ObnenixStringData ndataone = null;		
		
		private ArrayList narrList = null;
		
		/// <summary>
		/// Brace depth, so braces inside a nested data are copied into its text instead of closing
		/// it.
		/// </summary>
		private int ndataFieldLength;
		
		private const char keyValue_SplitChar = ':';	
		const char arrayValue_SplitChar = ',';
		
		const char stringValue_Left_SplitChar = '[';
		const char stringValue_Right_SplitChar = ']';

		private const char node_SplitChar = ';';
		
		const char data_Left_SplitChar = '{';
		const char data_Right_SplitChar = '}';

		
		public ObnenixStringData()
		{}	
		public ObnenixStringData( string _data_str )
		{
			fromStringData( _data_str );
		}

		/// <summary>
		/// Reading a missing key gives null; writing adds or replaces the value and sets isChanged.
		/// </summary>
		public object this[string key]
		{
			get 
			{
				return getObject(key);
			}
			set
			{
				setObject(key, value);
			}
		}

		public void setValue( string _key, int _value )
		{
			this.setObject( _key, _value );
		}
		public void setValue( string _key, bool _value )
		{
			this.setObject( _key, _value );
		}
		public void setValue( string _key, float _value )
		{
			this.setObject( _key, _value );
		}
		public void setValue( string _key, string _value )
		{
			this.setObject( _key, _value );
		}		
		public void setValue( string _key, ObnenixStringData _data )
		{
			this.setObject( _key, _data );
		}
		
		/// <summary>
		/// The array overloads copy the elements into a new ArrayList, so later changes to the
		/// caller's array are not seen; a null array stores an empty list.
		/// </summary>
		public void setArray( string _key, int[] _value )
		{
			object[] obj_array = null;
			
			if( _value != null )
			{
				obj_array = new object[_value.Length];
				_value.CopyTo( obj_array, 0 );
			}
			
			this.setObjectArray( _key, obj_array );
		}
		
		public void setArray( string _key, bool[] _value )
		{
			object[] obj_array = null;
			
			if( _value != null )
			{
				obj_array = new object[_value.Length];
				_value.CopyTo( obj_array, 0 );
			}
			
			this.setObjectArray( _key, obj_array );
		}
		
		public void setArray( string _key, float[] _value )
		{
			object[] obj_array = null;
			
			if( _value != null )
			{
				obj_array = new object[_value.Length];
				_value.CopyTo( obj_array, 0 );
			}
			
			this.setObjectArray( _key, obj_array );
		}
		
		public void setArray( string _key, string[] _value )
		{
			object[] obj_array = null;
			
			if( _value != null )
			{
				obj_array = new object[_value.Length];
				_value.CopyTo( obj_array, 0 );
			}
			
			this.setObjectArray( _key, obj_array );
		}
		
		public void setArray( string _key, ObnenixStringData[] _value )
		{
			object[] obj_array = null;
			
			if( _value != null )
			{
				obj_array = new object[_value.Length];
				_value.CopyTo( obj_array, 0 );
			}
			
			this.setObjectArray( _key, obj_array );
		}
		
		
		public int[] getIntArray( string _key )
		{
			ArrayList temp_arr = getObject( _key ) as ArrayList;
			
			if( temp_arr != null )
			{
				// ToArray throws InvalidCastException when an element is not an int; for example,
				// an element written as 2.5 reads back as a float.
				return temp_arr.ToArray( typeof( int ) ) as int[];
			}
			
			return null;
		}
		
		
		public bool[] getBoolArray( string _key )
		{
			ArrayList temp_arr = getObject( _key ) as ArrayList;
			
			if( temp_arr != null )
			{
				return temp_arr.ToArray( typeof( bool ) ) as bool[];
			}
			
			return null;
		}
		
		
		public float[] getFloatArray( string _key )
		{
			ArrayList temp_arr = getObject( _key ) as ArrayList;
			
			if( temp_arr != null )
			{
				return temp_arr.ToArray( typeof( float ) ) as float[];
			}
			
			return null;
		}
		
		
		public string[] getStringArray( string _key )
		{
			ArrayList temp_arr = getObject( _key ) as ArrayList;
			
			if( temp_arr != null )
			{
				return temp_arr.ToArray( typeof( string ) ) as string[];
			}
			
			return null;
		}
		
		
		public ObnenixStringData[] getDataArray( string _key )
		{
			ArrayList temp_arr = getObject( _key ) as ArrayList;
			
			if( temp_arr != null )
			{
				return temp_arr.ToArray( typeof( ObnenixStringData ) ) as ObnenixStringData[];
			}
			
			return null;
		}
		
		
		public int getIntValue( string _key )
		{
			// Unboxing needs the exact stored type: a missing key throws NullReferenceException,
			// and a value parsed from 3 is an int, so getFloatValue on it throws
			// InvalidCastException.
			return (int)getObject( _key );
		}
		
		
		public bool getBoolValue( string _key )
		{
			return (bool)getObject( _key );
		}
		
		
		public float getFloatValue( string _key )
		{
			return (float)getObject( _key );
		}
		
		
		public string getStringValue( string _key )
		{
			string ostr = getObject( _key ) as string;
			
			if( ostr == null )
			{
				return null;
			}
			
			return ostr;
		}
		
		
		public ObnenixStringData getDataValue( string _key )
		{
			return getObject( _key ) as ObnenixStringData;
		}
		
		private void setObjectArray( string _key, object[] _value )
		{
			ArrayList narr = new ArrayList();
			
			if( _value != null && _value.Length > 0 )
			{
				for( int i = 0; i < _value.Length; i++ )
				{
					narr.Add( _value[i] );
				}
			}
			
			this.setObject( _key, narr );
		}
		
		/// <summary>
		/// Adds a new key or replaces an existing one; every call marks the data changed, even when
		/// the value is the same.
		/// </summary>
		private void setObject( string _key, object _value )
		{
			if( values.ContainsKey( _key ) )
			{
				values[_key] = _value;
			}
			else
			{
				values.Add( _key, _value );
			}
			isChanged = true;
		}
		
		public object getObject( string _key )
		{		
			if( values.ContainsKey( _key ) )
			{
				return values[_key];
			}
			
			return null;		
		}
		
		
		public bool hasKeyValue( string _key )
		{
			return values.Contains( _key );
		}
		
		/// <summary>
		/// Marks the data changed even when the key was absent.
		/// </summary>
		public void removeKeyValue( string _key )
		{	
			values.Remove( _key );
			isChanged = true;
		}
		public void removeAll()
		{	
			values.Clear ();
			isChanged = true;
		}
		
		//
		// convert to data string
		//
		public virtual string toDataString()
		{
			// a nested data or array changes through its own reference, without this one's flag
			bool hasNested = false;
			foreach( object v in values.Values )
				hasNested |= v is ObnenixStringData || v is ArrayList;

			if( ! isChanged && ! hasNested )
				return formatString;
			else
				isChanged = false;

			// Keys follow the Hashtable's enumeration order, which need not match insertion order;
			// the parser does not depend on the order.
			StringBuilder class_str = new StringBuilder( string.Empty );
			
			System.Collections.IEnumerator etor = values.Keys.GetEnumerator();
			
			while ( etor.MoveNext() )
			{
				string key = (string)etor.Current;
				
				class_str.Append( key );
				class_str.Append( keyValue_SplitChar );
				
				// For example, a = 3, s = "hi" and an int array n of 1 and 2 give
				// a:3;s:[hi];n:1,2,; with the entries in some order.
				class_str.Append( getObjectString( values[key] ) );
				class_str.Append( node_SplitChar );
			}
			
			formatString = class_str.ToString();
			
			return formatString;
		}
		
		
		
		private string getObjectString( object _obj )
		{			
			StringBuilder value_str = new StringBuilder( string.Empty );
			
			ObnenixStringData oneData = _obj as ObnenixStringData;
			
			ArrayList array = _obj as  ArrayList;
			
			string str = _obj as  string;
			
			if( oneData != null )
			{
				value_str.Append( data_Left_SplitChar );
				value_str.Append( oneData.toDataString() );
				value_str.Append( data_Right_SplitChar );
			}
			else if( array != null )
			{
				// Every element, the last one included, is followed by a comma, and that comma is
				// what makes the parser start an array at its first ','.
				for( int i = 0; i < array.Count; i++ )
				{
					value_str.Append( getObjectString( array[i] ) );
					value_str.Append( arrayValue_SplitChar );	
				}			
			}
			
			else if( str != null )
			{
				// No escaping is done: the reader ends a string at the first ']', so a stored
				// string must not contain ']'.
				value_str.Append( stringValue_Left_SplitChar );
				
				value_str.Append( str );
				
				value_str.Append( stringValue_Right_SplitChar );
			}			
			else if( _obj is float )
			{
				// Round-trip digits in the invariant culture, with a "." so the reader takes it as a float
				string f = ((float)_obj).ToString( "R", System.Globalization.CultureInfo.InvariantCulture );
				int e = f.IndexOf( 'E' );
				value_str.Append( f.Contains( "." ) ? f : f.Insert( e < 0 ? f.Length : e, ".0" ) );
			}
			else
			{
				// Ints and bools use their default text, so bools come out as True or False, the
				// forms the parser checks for.
				value_str.Append( _obj );
			}			
			
			return value_str.ToString();
		}

		
		//
		// convert from string
		//
 		public virtual void fromStringData( string _data_str )
 		{
			// Only the values are cleared first; each entry in the text must end with ';',
			// otherwise the last entry is never stored.
			this.values.Clear();
			
			for (int i = 0; i < _data_str.Length; i++)
			{
				switch (_data_str[i])
				{
				case keyValue_SplitChar:
					
					if (isStringValueField)
					{	//handle string values
						nstrValue.Append(_data_str[i]);
					}
					else if (isDataField)
					{
						ndataValue.Append(_data_str[i]);
					}
					else
					{	//handle normal key values
						// A ':' outside strings and nested data ends the key; from here on,
						// ordinary characters go to the value.
						isKeyField = false;
						isValueField = true;
					}
					break;
					
				case arrayValue_SplitChar:
					
					if (isStringValueField)
					{	//handle string values
						nstrValue.Append(_data_str[i]);
					}
					else if (isDataField)
					{
						ndataValue.Append(_data_str[i]);
					}
					else
					{
						// The first ',' of an entry turns it into an array, and the element just
						// read, held in nvalue, nstrValue or ndataone, is added now.
						if (!isArrayValueField)
						{
							this.narrList = new ArrayList();
							isArrayValueField = true;
						}
						
						this.parseAddOneArrayObject();
					}
					break;
					
					
				case stringValue_Left_SplitChar:
					
					if (isStringValueField)
					{	//handle string values
						nstrValue.Append(_data_str[i]);
					}
					else if (isDataField)
					{
						ndataValue.Append(_data_str[i]);
					}
					else
					{	//handle normal key values
						// Inside brackets, every special character except ']' is kept as text.
						isStringValueField = true;
					}					
					break;
					
				case stringValue_Right_SplitChar:
					
					if (isDataField)
					{
						ndataValue.Append(_data_str[i]);
					}
					else
					{	//handle normal key values
						isStringValueField = false;
					}					
					break;
					
					
				case node_SplitChar:
					
					if (isStringValueField)
					{	//handle string values
						nstrValue.Append(_data_str[i]);
					}
					else if (isDataField)
					{
						ndataValue.Append(_data_str[i]);
					}
					else
					{	//handle normal key values
						// A ';' outside strings and nested data stores the current entry.
						this.parseAddOneObject();
					}					
					break;
					
				case data_Left_SplitChar:
					
					if (isStringValueField)
					{	//handle string values
						nstrValue.Append(_data_str[i]);
					}
					else
					{
						// Each '{' raises the depth; only the outermost one opens the data, and
						// inner ones are copied into its text.
						this.ndataFieldLength += 1;
						
						if (isDataField)
						{
							ndataValue.Append(_data_str[i]);
						}
						else
						{
							isDataField = true;
						}
					}					
					break;
					
				case data_Right_SplitChar:
					
					if (isStringValueField)
					{	//handle string values
						nstrValue.Append(_data_str[i]);
					}
					else
					{
						this.ndataFieldLength -= 1;
						
						// A '}' that brings the depth back to 0 closes the data and parses its
						// text recursively, so d:{x:1;}; stores under d a data holding x = 1.
						if (ndataFieldLength != 0 && isDataField)
						{
							ndataValue.Append(_data_str[i]);
						}
						else
						{
							isDataField = false;
							ndataone = new ObnenixStringData(ndataValue.ToString());
							ndataValue = new StringBuilder(string.Empty);
						}
					}
					break;
					
					
				default:
					
					
					if (isKeyField)
					{
						nkey.Append(_data_str[i]);
					}
					
					// One character can feed several buffers at once; string text, for example,
					// also lands in nvalue. The store steps check ndataone and nstrValue before
					// nvalue, so a string or nested data wins.
					if (isValueField)
					{
						nvalue.Append(_data_str[i]);
					}
					
					if (isArrayValueField)
					{
						narrValue.Append(_data_str[i]);
					}
					
					if (isDataField)
					{
						ndataValue.Append(_data_str[i]);
					}
					
					if (isStringValueField)
					{
						nstrValue.Append(_data_str[i]);
					}
					break;
				}
			}
			
		}
		
		private void parseAddOneObject()
		{
			// Chooses the stored type in this order: array, nested data, bracketed string, empty
			// text as an empty string, True or False as a bool, text with a '.' as a float in the
			// invariant culture, and anything else as an int, which throws FormatException on
			// other text.
			if (isArrayValueField)
			{
				this.setObject(nkey.ToString(), narrList);
				//删除
				isArrayValueField = false;
				narrList = null;
			}
			else if (ndataone != null)
			{
				this.setValue(nkey.ToString(), ndataone);
				//删除
				ndataone = null;
			}			
			else if (nstrValue.ToString() != string.Empty)
			{
				this.setValue(nkey.ToString(), nstrValue.ToString());
				
				nstrValue = new StringBuilder(string.Empty);
			}				
			else if (nvalue.ToString() == string.Empty)
			{
				this.setValue(nkey.ToString(), string.Empty);
			}
			else if (nvalue.ToString() == "True" || nvalue.ToString() == "False")
			{
				this.setValue(nkey.ToString(), System.Convert.ToBoolean(nvalue.ToString()));
			}					
			else if (nvalue.ToString().Contains("."))
			{
				this.setValue(nkey.ToString(), System.Convert.ToSingle(nvalue.ToString(), System.Globalization.CultureInfo.InvariantCulture));
			}
			else
			{
				this.setValue(nkey.ToString(), System.Convert.ToInt32(nvalue.ToString()));
			}
			
			// Resets the key and value state for the next entry; nstrValue was already reset in
			// the branch that used it.
			isKeyField = true;
			isValueField = false;
			
			nkey = new StringBuilder(string.Empty);
			nvalue = new StringBuilder(string.Empty);
		}
		private void parseAddOneArrayObject()
		{
			// Uses the same type order as parseAddOneObject, without the array case.
			if( ndataone != null )
			{
				narrList.Add( ndataone);
				//delete 
				ndataone = null;
			}
			else if( nstrValue.ToString() != string.Empty ) // string type
			{
				narrList.Add( nstrValue.ToString() );
				nstrValue = new StringBuilder( string.Empty );
				nvalue = new StringBuilder( string.Empty );
			}
			else
			{
				if( nvalue.ToString() == string.Empty ) // string empty
				{
					narrList.Add( string.Empty );				
				}			
				else if( nvalue.ToString() == "True" || nvalue.ToString() == "False" )
				{
					narrList.Add( System.Convert.ToBoolean( nvalue.ToString() ) );
				}
				else if( nvalue.ToString().Contains(".") )
				{
					narrList.Add( System.Convert.ToSingle( nvalue.ToString(), System.Globalization.CultureInfo.InvariantCulture ) );
				}
				else
				{
					narrList.Add( System.Convert.ToInt32( nvalue.ToString() ) );
				}
				nvalue = new StringBuilder( string.Empty );
			}		
		}

	} // class

} // namespace
