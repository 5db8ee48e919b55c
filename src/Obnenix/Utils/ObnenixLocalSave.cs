/*
 * Keeps persistent key-value settings in one ObnenixStringData. It is loaded once, on the first
 * Instance call, from PLS.bin under the app's persistent data path and decrypted with
 * ObnenixFile.DecryptDES. Every setter and delete writes the whole store back, encrypted, through
 * Save, so each change reaches disk at once; getters read only the in-memory copy.
 */
using UnityEngine;
using System.IO;

using Obnenix.Utils;

namespace Obnenix.Utils
{
	//
	// ObnenixLocalSave
	//
	// Dealing with save and read the local values.
	//
	//
	public class ObnenixLocalSave {

		//
		// Singleton
		//
		private static ObnenixLocalSave s_instance = null;		
		protected ObnenixLocalSave() {}
		public static ObnenixLocalSave Instance() {
			if( s_instance == null )
			{
				s_instance = new ObnenixLocalSave();
				s_instance.Init();
			}
			return s_instance;
		}

		//
		// Field
		//
		private static string encrypt_key = @"KEY_HERE";
		private static string filePath = string.Empty;

		private ObnenixStringData saveData;
			
		//
		// Init
		//
		protected void Init()
		{
			if(saveData == null)
			{
				// A missing file, empty decrypted text, or any exception while reading or parsing
				// leaves an empty store, so a bad save file starts a fresh one.
				filePath = Application.persistentDataPath + @"/PLS.bin";			
				string data = string.Empty;
								
				try
				{
					if (File.Exists(filePath))
					{
						string encrypt_data = File.ReadAllText(filePath);
						data = ObnenixFile.DecryptDES(encrypt_data, ObnenixLocalSave.encrypt_key);
					}
					
					if (data == null || data == string.Empty)
					{
						saveData = new ObnenixStringData();
					}
					else
					{
						saveData = new ObnenixStringData(data);
					}
				}
				catch( System.Exception ex ) 
				{
					Debug.Log(  "load file  error:"+ex );
					saveData = new ObnenixStringData();
				}
			}
		}
				
		//
		// Access functions
		// 
		
		public void setString( string _key, string _value )
		{
			saveData.setValue(_key, _value);
			this.Save();
		}
		public string getString( string _key )
		{
			// Returns null for a missing key, whereas getInt, getFloat and getBool throw on a
			// missing key because they unbox a null.
			return saveData.getStringValue(_key);
		}
		
		public void setInt( string _key, int _value )
		{
			saveData.setValue( _key, _value );
			this.Save();
		}		
		public int getInt( string _key )
		{
			return saveData.getIntValue( _key );
		}
		
		public void setFloat( string _key, float _value )
		{
			saveData.setValue( _key, _value );
			this.Save();
		}		
		public float getFloat( string _key )
		{
			return saveData.getFloatValue( _key );
		}
		
		public void setBool( string _key, bool _value )
		{
			saveData.setValue( _key, _value );
			this.Save();
		}		
		public bool getBool( string _key )
		{
			return saveData.getBoolValue( _key );
		}
		
		public void setData( string _key, ObnenixStringData _value )
		{
			saveData.setValue( _key, _value );
			this.Save();
		}		
		public ObnenixStringData getData( string _key )
		{
			return saveData.getDataValue( _key );
		}
		
		public bool hasKey( string _key )
		{
			return saveData.hasKeyValue( _key );
		}
		
		public void deleteKey( string _key )
		{
			saveData.removeKeyValue( _key );
			this.Save();
		}
		
		public void deleteAll()
		{
			saveData.removeAll();
			this.Save();
		}
				
		//
		// Save
		//
		public void Save()
		{
			// Writes only when the store's top-level flag is set, and toDataString clears that
			// flag, so a second Save with no change in between writes nothing. A change made
			// directly inside a stored nested data or array does not set the flag, so it reaches
			// disk with the next set or delete.
			if (saveData.isChanged)
			{
				try
				{
					string data = saveData.toDataString();
					string encrypt_data = ObnenixFile.EncryptDES(data, ObnenixLocalSave.encrypt_key);
					File.WriteAllText(filePath,encrypt_data);
				}
				catch( System.Exception ex ) 
				{
					Debug.Log(  "save values  error:" + ex );
				}
			}
		}
		
	}


} // namespace
