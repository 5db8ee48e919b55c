/*
 * Static helpers for the local file system: writing, reading and checking files, creating,
 * deleting and recursively merging folders, and queuing a download on the main thread. The DES
 * helpers work through temporary files under encryptLocalPath, which must be set before they are
 * called. The byte versions write the input to one temp file, let DESFileClass transform it into a
 * second, read that back and delete both. The string versions wrap them with UTF-8 and Base64, and
 * every DES helper returns its input unchanged on any exception.
 */
using UnityEngine;
using System.IO;
using System;
using Frankfort.Threading;
using Obnenix.Lib;

namespace Obnenix.Utils
{
	public class ObnenixFile{

		private static ObnenixFile s_instance = null;
		
		protected ObnenixFile() {}
		
		/// <summary>
		/// Creates the single instance on first call; every other member is static and does not
		/// need it.
		/// </summary>
		public static ObnenixFile Instance() {
			if( s_instance == null )
			{
				s_instance = new ObnenixFile();				
			}
			return s_instance;
		}

		//
		// write file
		//
		// _return 0:~
		//
		public static int WriteFileContent( string _path, byte[] _content )
		{
			Debug.Log( "~~~~~~~~~~~~WriteFileContent~~~~~~~~~~~~" );
			// Returns -1 for null content, -2 when creating the folder or writing fails, and 0 on
			// success.
			if( _content == null )
				return -1;

			// Expects '/' separators: the folder is everything before the last '/', so a/b/c.dat
			// gives a/b.
			string folder_path = _path.Substring( 0, _path.LastIndexOf('/') );
			try
			{
				if( ! Directory.Exists( folder_path ) )
				{
					Directory.CreateDirectory( folder_path );
				}
				File.WriteAllBytes( _path, _content );
				Debug.Log( "~~~~~~~~~~~~WriteFileContent Over~~~~~~~~~~~~" );
			}
			catch( Exception e)
			{
				Debug.Log( "write file " + _path + " error:" + e.ToString() );
				return -2;
			}
			return 0;
		}
		
		//
		// file exists or not
		//
		// _return true:exists false:not 
		//
		public static bool isFileExists( string _path )
		{
			if( File.Exists( _path ) ) 
				return true;
			return false;
		}
		
		//
		// read from a file
		//
		// _return null:not exists
		//		
		public static byte[] ReadFileContent( string _path )
		{
			// Returns null, not an empty array, when the file is missing.
			if( isFileExists( _path ) )
			{
				return File.ReadAllBytes( _path );
			}		
			
			return null;
		}

		//
		// make dirs if not exists
		//
		// _return 0:~
		//
		public static int MkDirs( string _path )
		{
			if( Directory.Exists( _path ) )
				return 0;			
			Directory.CreateDirectory( _path );			
			return 0;
		}
		
		//
		// remove dirs if exists
		//
		// _return 0:~
		//
		public static int RmDirs( string _path )
		{
			if( ! Directory.Exists( _path ) )
				return 0;		
			
			// Deletes recursively, contents included; both folder helpers always return 0.
			Directory.Delete( _path, true );
			
			return 0;
		}

		//		_path = D:\\sqoop\\1.dat
		//		_return = D:\\sqoop

		public static string GetPath( string _path )
		{
			return Path.GetDirectoryName( _path );		

		}

		public static int DownloadFile( string _url, Action<string, byte[]> _completeEvent = null )
		{
			// Only queues the download: DownloadFile returns 0 at once, and the bytes arrive later
			// through _completeEvent.
			Loom.DispatchToMainThread(delegate { 
				
				LoadFileWWW.Create( _url, false, string.Empty, _completeEvent );
				
			} , false, true);
				
			return 0;
		}
		
		//
		// merge folders, _src -add-merge->_obj
		// 
		// _return 0:~
		//		
		public static int MergeFolder( string _src, string _obj )
		{
			// The destination is created even when the source is missing and -1 is returned.
			if( ! Directory.Exists( _obj ) )
				Directory.CreateDirectory( _obj );
			
			if( ! Directory.Exists( _src ) )
			{
				Debug.Log( "~~~~~~~~~~ MergeFolder ~~~~~~~~"+_src+" doesn't Exists !!");
				return -1;
			}
			
			DirectoryInfo sourceFolder = new DirectoryInfo( _src );
			
			foreach (FileInfo file in sourceFolder.GetFiles ()) 
			{
				// A destination file with the same name is replaced; files that exist only in the
				// destination are kept.
				if( File.Exists( Path.Combine (_obj, file.Name)))
					File.Delete( Path.Combine (_obj, file.Name));
				
				file.CopyTo (Path.Combine (_obj, file.Name));
				
				Debug.Log( "~~~~~~~~~~ file.CopyTo ~~~~~~~~" + Path.Combine (_obj, file.Name) );
			}
			
			// Each subfolder is merged the same way; the return values of these calls are not
			// checked.
			foreach (DirectoryInfo subFolder in sourceFolder.GetDirectories ()) 
			{
				MergeFolder( 
				            
				            Path.Combine (_src, subFolder.Name), 		
				            
				            Path.Combine (_obj, subFolder.Name)		
				            
				            );		
			}
			
			return 0;
		}

		public static string EncryptDES(string encryptString, string encryptKey)
		{
			try
			{
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(encryptString);
				return Convert.ToBase64String(ObnenixFile.EncryptDES(bytes, encryptKey));
			}
			catch
			{
				return encryptString;
			}
		}

		public static string DecryptDES(string decryptString, string decryptKey)
		{
			try
			{
				byte[] inputByteArray = Convert.FromBase64String(decryptString);
				return System.Text.Encoding.UTF8.GetString(ObnenixFile.DecryptDES(inputByteArray, decryptKey));
			}
			catch
			{
				return decryptString;
			}
		}

		public static string encryptLocalPath = string.Empty;

		private static object lockObj = new object ();
		
		private static int encryptIndex = 0;
		
		/// <summary>
		/// Hands out 1 to 1000 and then 0 again, under a lock so that concurrent calls get
		/// different numbers: after 1000, the next increment reaches 1001 and is reset to 0.
		/// </summary>
		private static int GetTempIndex()
		{
			int index;
			lock (lockObj) 
			{
				encryptIndex++;
				if (ObnenixFile.encryptIndex > 1000)
				{
					ObnenixFile.encryptIndex = 0;
				}
				index = ObnenixFile.encryptIndex;
			}

			return index;
		}
		
		public static byte[] EncryptDES(byte[] inputByteArray, string encryptKey)
		{
			try
			{
				// Each call gets its own pair of temp files, tmpN for the encrypted result and
				// tmpN.bin for the plain bytes; leftover files with the same names are removed
				// first.
				string filePath = encryptLocalPath + "/tmp" + GetTempIndex();
				File.Delete(filePath);
				File.Delete(filePath + ".bin");

				File.WriteAllBytes(filePath + ".bin", inputByteArray);
				DESFileClass.EncryptFile(filePath + ".bin", filePath, encryptKey);

				byte[] outByteArray = File.ReadAllBytes(filePath);
				File.Delete(filePath);
				File.Delete(filePath + ".bin");
				return outByteArray;
			}
			catch
			{
			    return inputByteArray;
			}
		}

		public static byte[] DecryptDES(byte[] inputByteArray, string decryptKey)
		{
			try
			{
				string filePath = encryptLocalPath + "/tmp" + GetTempIndex();
				File.Delete(filePath);
				File.Delete(filePath + ".bin");

				// The roles are reversed from EncryptDES: tmpN holds the encrypted input and
				// tmpN.bin receives the decrypted bytes.
				File.WriteAllBytes(filePath, inputByteArray);
				DESFileClass.DecryptFile(filePath, filePath + ".bin", decryptKey);

				byte[] outByteArray = File.ReadAllBytes(filePath + ".bin");
				File.Delete(filePath);
				File.Delete(filePath + ".bin");
				return outByteArray;
			}
			catch
			{
				return inputByteArray;
			}
		}

		public static void CleanEncryptTempFiles()
		{
			DirectoryInfo folder = new DirectoryInfo(encryptLocalPath);
			FileInfo[] files = folder.GetFiles();
			foreach(FileInfo fileInfo in files)
			{
				// Removes every file whose name contains tmp, not only the ones the DES helpers
				// created.
				if (fileInfo.Name.Contains("tmp"))
				{
					fileInfo.Delete();
				}
			}
		}
	}

} // namespace
