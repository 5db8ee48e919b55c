/*
 * Creates one persistent GlobalData object on demand, loads the Config asset and, on the first
 * launch only, copies the sync files bundled in StreamingAssets into persistentDataPath. On
 * desktop the copy is a direct folder merge. iOS unzips one pack on a worker thread. Android
 * downloads pack.zip, pack1.zip, pack2.zip and so on in turn until one download fails. bFilesOver
 * reports the copy's progress, and a saved flag stops it from running again. Init then builds the
 * version string and adds the debug-info and console components, which read the Config.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;



using Obnenix.Lib;
using Obnenix.Utils;
using Obnenix.Network;

// global data mgr for game
//global datamgr=====================================================
namespace Obnenix.Global 
{
	/// <summary>
	/// Settings asset read from Resources; platform, channel and language are zero-based numbers
	/// that RefreshGameVersion writes one-based.
	/// </summary>
	[System.Serializable]
	public class Config:ScriptableObject
	{
		public int GameCode;
		public string GameName = string.Empty; //game name
		public string version_number = string.Empty; //game ver number
		public string gameVersion = string.Empty;	//game full version info
		public int publishchannel = 1000; //publish channel,1000 for PC
		//publish platform
		public int platform;
		public string[] platforms = new string[]{"iOS", "iPhone", "iPad", "Android"};

		public PayVersion payVersion;

		public int channel;
		public string[] channels = new string[]{"Test","AppStore","GooglePlay"};


		//connect server
		public ConnectionType connection_type;
		public string[] IntranetServer;	//Lan
		public string[] PublicServer;	//WAN
		public string[] OfficialServer;
		

		//app path
		public string localFilePath;
		public string[] writeFileFolderList;
		
		//sync data path
		public string[] syncFileFolderPath;
		

		//display lang
		public string languageFIlePath;
		public int language;
		public string[] languages = new string[] { "ch", "en", "jp" };


		public bool showDebugInfo;
		public bool showConsole;
		
		public static Config loadConfigFromLocal()
		{
			// Returns null when no Config asset named config is found, but Init uses the result at
			// once, so the asset must exist.
			UnityEngine.Object obj = Resources.Load ("config",typeof(Config));
			return obj as Config;
		}
		
		public void RefreshGameVersion()
		{
			DateTime t = DateTime.Now;
			// With GameName "G", version_number "1.0", platform 0, channel 1 and language 0 this
			// gives "G.1.0.1.2.1." followed by the local year, two-digit month and two-digit day.
			this.gameVersion = this.GameName
				+ "." 
				+ this.version_number 
				+ "." 
				+ (this.platform + 1) 
					+ "." + (this.channel+1) 
						+ "." + (this.language+1) 
							+ "." + t.Year + String.Format("{0:00}", t.Month) + String.Format("{0:00}", t.Day);
		}
		
		public void RefreshLocalFilePath()
		{
			// Ends with a slash so file names can be appended directly.
			this.localFilePath = Application.persistentDataPath + "/";
		}
	}
	
	public class GlobalData : MonoBehaviour 
	{
		const string COMMON_SYNC_FILE_FOLDER = "sync";

		const string LOCAL_FILE_WRITE_KEY = "LocalFileGetState";
		const string LOCAL_FILE_PATH = "localFile/";
		const string LOCAL_FILE_CONFIG = "localfileconfig";
		const string LANG_FILE_PREFIX = "lang_";
		

		public static long serverTimeWhenStartUser = 0;
		public static int localTimeWhenStartUser = 0;
		
		public Config m_config;
		
		public AllocationStats appDebugInfo;
		public ObnenixConsole appConsole;
		
		/// <summary>
		/// 0 means the bundled files are not yet copied, 2 means a pack is being unpacked, and 1
		/// means the copy is over, whether or not it worked.
		/// </summary>
		public int bFilesOver = 0;
		
		protected static GlobalData s_one;
		
		/// <summary>
		/// Builds the object and runs Init only on the first call; after OnApplicationQuit,
		/// CreateBindingGameObject gives null, so this returns null and Init is skipped.
		/// </summary>
		public static GlobalData GetOne()
		{
			if(s_one == null)
			{
				s_one = CreateBindingGameObject<GlobalData>("GlobalData");
				if(s_one != null)
				{
					s_one.Init();
				}
			}
			return s_one;
		}

		protected void Init()
		{
			// Set before any other step, so every later file call sees the encrypted-file root.
			ObnenixFile.encryptLocalPath = Application.persistentDataPath; 

			//load config file
			this.m_config = Config.loadConfigFromLocal();
			// Overwrites any path stored in the asset with the current device's
			// persistentDataPath.
			this.m_config.RefreshLocalFilePath();
			//local file
			WriteLocalFileWhenAppStart();

			//local display language
			refreshLanguageLocalization ();
		
			//game version
			this.m_config.RefreshGameVersion();

			
			
			// Added after RefreshGameVersion so the registered GameVersion entry holds the
			// finished string.
			this.appDebugInfo = this.transform.gameObject.AddComponent<AllocationStats>();
			this.appDebugInfo.show = this.m_config.showDebugInfo;
			
			this.appDebugInfo.RegisterDebugInfo("GameVersion",this.m_config.gameVersion);
			
			this.appConsole = this.transform.gameObject.AddComponent<ObnenixConsole>();
			this.appConsole.show = this.m_config.showConsole;
			
			MainThreadEventPoster.Create();
			
		}


		public void refreshLanguageLocalization()
		{
			if (this.m_config.languages != null && this.m_config.languages.Length > 0) {
			}
		}



		/// <summary>
		/// Picks the server list for the configured connection type; any other type gives null.
		/// </summary>
		public string[] getServerAddress()
		{
			if (this.m_config.connection_type == ConnectionType.Intranet) {
				return this.m_config.IntranetServer;
			} else if (this.m_config.connection_type == ConnectionType.PublicTest) {
				return this.m_config.PublicServer;
			} else if (this.m_config.connection_type == ConnectionType.Official) {
				return this.m_config.OfficialServer;
			} else {
				return null;
			}
		}
		

		void Start()
		{
			
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Application.targetFrameRate = 60;
			}
			
			// Keeps the object across scene loads, so s_one stays valid after the first scene.
			DontDestroyOnLoad(this);
		}

		//write local file
		void WriteLocalFileWhenAppStart()
		{
			// A missing key counts as not yet written, so the copy runs on a fresh install.
			bool wrote = false;
			if (ObnenixLocalSave.Instance ().hasKey (LOCAL_FILE_WRITE_KEY)) {
				wrote = ObnenixLocalSave.Instance ().getBool (LOCAL_FILE_WRITE_KEY);
			}
			this.bFilesOver = wrote?1:0;
			if (!wrote) {
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					//zip File
					StartCoroutine(IosSync());

				} else if (Application.platform == RuntimePlatform.Android) {
					StartCoroutine(AndroidSync(0));
				} else {
					// Desktop copy is synchronous: it merges the folder and marks the job done in
					// the same call.
					string _from = Application.streamingAssetsPath  + "/SyncFiles/";
					string _to = Application.persistentDataPath + "/";
					ObnenixFile.MergeFolder(_from,_to);
					ObnenixLocalSave.Instance().setBool(LOCAL_FILE_WRITE_KEY, true);
					this.bFilesOver = 1;
				}
			}
		}
		
		
		
		void DeleteFile(string _fPath)
		{
			if (File.Exists (_fPath)) {
				File.Delete (_fPath);
			}
		}
		
		
		/// <summary>
		/// Copies pack.zip out of StreamingAssets, then unzips it into persistentDataPath on a
		/// worker thread. A missing pack calls syncCallBack with null, which still sets the written
		/// flag. The worker's 0 or -1 reaches syncCallBack as its argument.
		/// </summary>
		IEnumerator IosSync()
		{
			string filePath = Application.streamingAssetsPath + "/SyncFiles/pack.zip";
			string _localPath = Application.persistentDataPath + "/pack.zip";
			yield return null;
			
			
			if(!File.Exists(filePath))
			{
				syncCallBack (null);
			}
			else
			{
				this.bFilesOver = 2;
				// Application paths are read here, on the main thread, not in the worker below.
				string _localDir = Application.persistentDataPath + "/";
				
				Func<object, object> work = delegate(object _param)
				{
					Debug.Log(" PATH ::: "+filePath);

					if (File.Exists(_localPath)) {
						DeleteFile (_localPath);
					}
					try {
						// File.Copy fails if the destination exists, which is why any old copy is
						// deleted first.
						File.Copy (filePath, _localPath);
					} catch (System.Exception e) {
						Debug.Log(" Exception :: " + e);
						// -1 makes syncCallBack leave the written flag unset, so the copy is tried
						// again on the next start.
						return -1;
					}
					ZipManager.Instance().UnZip(_localPath, _localDir);
					
					DeleteFile(_localPath);
					
					return 0;
				};
				ObnenixThread.Create(work, null, syncCallBack);
			}
		}
		
		
		/// <summary>
		/// Index 0 reads pack.zip and index n reads pack{n}.zip, so index 2 reads pack2.zip. Each
		/// successful pack starts the next index through SyncPartNext. WWW is used because
		/// Android's StreamingAssets sit inside the package, where File calls can't reach them.
		/// </summary>
		IEnumerator AndroidSync(int _index)
		{
			currentIndex = _index;
			
			string filePath = Application.streamingAssetsPath + "/SyncFiles/pack.zip";
			string _localPath = Application.persistentDataPath + "/pack.zip";
			if(_index > 0)
			{
				filePath = Application.streamingAssetsPath + "/SyncFiles/pack"+_index+".zip";
				_localPath = Application.persistentDataPath + "/pack"+_index+".zip";
				
			}
			this.www = new WWW(filePath);
			yield return this.www;
			
			
			
			// The chain ends at the first failed download, normally the first missing packN.zip,
			// and then syncCallBack(null) marks the copy as written.
			if(string.IsNullOrEmpty(this.www.error))
			{
				this.bFilesOver = 2;
				// The download's bytes and the application paths are read here, on the main thread; the
				// download is disposed in SyncPartNext, on the main thread too.
				byte[] _bytes = this.www.bytes;
				string _localDir = Application.persistentDataPath + "/";
				
				Func<object, object> work = delegate(object _param)
				{
					Debug.Log(" PATH ::: "+filePath);

					if (File.Exists(_localPath)) {
						DeleteFile (_localPath);
					}
					
					if (ObnenixFile.WriteFileContent(_localPath, _bytes) != 0)
						return -1;
					
					ZipManager.Instance().UnZip(_localPath, _localDir);
					
					DeleteFile(_localPath);
					return 0;
				};
				
				ObnenixThread.Create(work, null, SyncPartNext);
			}
			else
			{
				syncCallBack(null);
			}
		}
		
		/// <summary>
		/// Runs after one Android pack. It frees the download and unused memory before reading the
		/// next pack, so only one pack's bytes are held at a time; currentIndex is the pack just
		/// handled.
		/// </summary>
		private int SyncPartNext(object _obj)
		{
			if(this.www != null)
			{
				this.www.Dispose();
				this.www = null;
			}
			
			Resources.UnloadUnusedAssets();
			GC.Collect();
			
			// -1: the pack could not be written; stop, and write the files again next start.
			if ((-1).Equals(_obj))
				return syncCallBack(_obj);
			StartCoroutine(AndroidSync(currentIndex+1));
			
			return 0;
		}
		
		/// <summary>
		/// Reached with null at the end of the chain or for a missing pack, with 0 when the iOS
		/// unzip works, and with -1 when writing fails.
		/// </summary>
		private int syncCallBack(object _obj)
		{
			if (this.www != null) {
				this.www.Dispose ();
				Resources.UnloadUnusedAssets ();
				this.www = null;
				GC.Collect ();
			}
			
			this.bFilesOver = 1;
			// -1: the bundled pack could not be copied or written, so it is not marked as written.
			if (!(-1).Equals(_obj))
				ObnenixLocalSave.Instance().setBool(LOCAL_FILE_WRITE_KEY, true);
			return 0;
		}
		
		/// <summary>
		/// Shared by the Android coroutine and its callbacks: the index of the pack in progress and
		/// its download.
		/// </summary>
		int currentIndex = 0;
		WWW www;
		
		
		
		//delay
		public void delayToDoEverything(float _delay,Func<int> _func)
		{
			// When the object is inactive nothing is started, so _func never runs; the coroutine
			// runs on CoroutineManager.Instance, not on this object.
			if(this.gameObject.activeInHierarchy)
			{
				CoroutineManager.Instance.StartCoroutine(_delayToDoEverything(_delay, _func));
			}
		}
		IEnumerator _delayToDoEverything(float _delay,Func<int> _func)
		{
			yield return new WaitForSeconds(_delay);
			
			_func();
		}
		


		
		
		/// <summary>
		/// Static so CreateBindingGameObject can refuse new objects once shutdown has begun.
		/// </summary>
		private static bool isApplicationQuit = false;

		void OnApplicationQuit()
		{
			isApplicationQuit = true;
		}
		
		/// <summary>
		/// Makes a named GameObject under _parent with unit scale and zero local position, then
		/// adds T; after quit it creates nothing and returns null.
		/// </summary>
		public static T CreateBindingGameObject<T>(string name,Transform _parent = null) where T : MonoBehaviour,new()
		{
			if(isApplicationQuit)return null;
			GameObject _go = new GameObject(name);
			_go.transform.parent = _parent;
			_go.transform.localScale = Vector3.one;
			_go.transform.localPosition = Vector3.zero;
			T _t = _go.AddComponent<T>();
			return _t;
		}
		
		
	}
}
