/*
 * Brings groups of remote files up to date, one group at a time. ObnenixSyncSystem steps through
 * the groups from Update. Each group's ObnenixSyncPack runs ObnenixSyncObject.Sync on a worker
 * thread and reports back through its currentState. Sync compares the version saved in config.txt
 * with the requested one, downloads every "name,url" entry into tmp, unzips it and applies that
 * archive's __info.txt. Only then does it merge tmp into sync and save the version, so a failed
 * group leaves the old version and is retried later.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading;


using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.Events;

using Obnenix.Global;
using Obnenix.Sync;
using Obnenix.Lib;
using Obnenix.Utils;

namespace Obnenix.Sync
{
    public class ObnenixSyncObject
	{
		string m_path = string.Empty;
		/// <summary>
		/// Number of ';'-separated entries in the sync string and how many of them are finished.
		/// </summary>
		public int totalSyncCount;
		public int curSyncCount;

		public long curBytesDown;
		public long curFileBytesToDown;

		public string syncMsg;

		/// <summary>
		/// Sync polls these flags, and OnDownComplete or MarkFailed clears isDowning so the loop
		/// can move on.
		/// </summary>
		bool isDowning = false;
		bool isFailed = false;
		int curVer;
		string curSyncStr = string.Empty;

		/// <summary>
		/// Target of the download in progress and its extension, which OnDownComplete uses to find
		/// the unzipped folder.
		/// </summary>
		string curWritePath = string.Empty;
		string curFileExt = string.Empty;

		/// <summary>
		/// With isEncrypt set, listed files whose extension is not in encryptExtFilter are
		/// DES-encrypted with encryptKey by MoveRenameFiles.
		/// </summary>
		bool isEncrypt = true;
		string encryptKey = "REPLACE_WITH_KEY";
		string encryptExtFilter = ".mp3|.wav|.ogg";

		//log file
		string logPath = string.Empty;
		public ObnenixSyncObject()
	    {
            
        }


		/// <summary>
		/// Reads {_path}/config.txt as JSON; a missing file counts as version 0, so any requested
		/// version above 0 needs an update.
		/// </summary>
		public static int GetVer(string _path)
		{
			byte[] _readBytes = ObnenixFile.ReadFileContent(_path+"/config.txt");
			if(_readBytes == null)
			{
				//config doesn't exist.
				return 0;
			}

			string getStr = System.Text.Encoding.UTF8.GetString(_readBytes);
			ObnenixSyncConfig getConfig = global::Obnenix.Utils.JsonSerializer.Decode<ObnenixSyncConfig>(getStr);
			return getConfig.ver;
		}

		/// <summary>
		/// True only when the saved version is strictly lower: saved 3 with requested 3 gives
		/// false, and requested 4 gives true.
		/// </summary>
		public static bool ifNeedUpdate(string _path,int _ver)
		{
 
			int oldVer = GetVer(_path);
			if(oldVer >= _ver)
			{
				return false;
			}
			
			return true;
		}



		/// <summary>
		/// Counts the ';'-separated entries up front so ObnenixSyncSystem can size its progress; an
		/// empty string leaves the count at 0.
		/// </summary>
		public static ObnenixSyncObject Create(string _path, int _ver, string _syncstr, string _logPath)
		{		
			ObnenixSyncObject _syncOne = new ObnenixSyncObject();
			_syncOne.m_path = _path;
			_syncOne.curVer = _ver;
			_syncOne.curSyncStr = _syncstr;
			

			_syncOne.logPath = _logPath + "/log.txt";

			if(! string.IsNullOrEmpty(_syncstr))
			{
				string[] allsyncs = _syncstr.Split(';');
				_syncOne.totalSyncCount = allsyncs.Length;
			}
			return _syncOne;	
		}


		/// <summary>
		/// Final home of the synced files; delete entries in __info.txt act here.
		/// </summary>
		public string getSyncFilePath()
		{
			return m_path+"/sync/";
		}


		public int GetVer()
		{
			return GetVer(this.m_path);
		}



		public int SaveVer(int _ver)
		{
			ObnenixSyncConfig t_syncConfig = new ObnenixSyncConfig();
			t_syncConfig.ver = _ver;
			string encodeStr = Obnenix.Utils.JsonSerializer.Encode(t_syncConfig);
			Obnenix.Utils.ObnenixFile.WriteFileContent(m_path+"/config.txt",System.Text.Encoding.UTF8.GetBytes(encodeStr));
			return 0;	
		}
		
		public bool ifNeedUpdate(int _ver)
		{
			int oldVer = GetVer();
			if(oldVer >= _ver)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Called when a download ends. On success it writes the data to curWritePath and unzips it
		/// into tmp, for example tmp/p1.zip. It then deletes the archive and merges the folder
		/// named by the path without its extension, tmp/p1, into tmp. Only an error message equal
		/// to the empty string counts as success.
		/// </summary>
		private void OnDownComplete(string errorMsg,byte[] data)
		{
			bool failed = false;
			if(errorMsg == string.Empty)
			{
				Console.WriteLine("write file to path---- "+curWritePath);
				if(Obnenix.Utils.ObnenixFile.WriteFileContent(curWritePath, data) != 0)
				{
					DeleteFile(curWritePath);
					failed = true;
				}
			}
			else
			{
				failed = true;
				Console.WriteLine("download file error,path ---- "+ errorMsg);
			}

			if (failed)
			{
				MarkFailed();
				return;
			}
				

			string extBody = curWritePath.Substring(0,curWritePath.Length - curFileExt.Length);
			try{
				Obnenix.Utils.ZipManager.Instance().UnZip(curWritePath,m_path+"/tmp/");
			}
			catch(Exception)
			{
				MarkFailed();
				return;
			}
			DeleteFile(curWritePath);
			MoveRenameFiles(extBody, m_path + "/tmp/");

			// isDowning is cleared last, after the counters, so Sync moves on only when the entry
			// is fully handled.
			curSyncCount ++;
			curBytesDown = 0;
			curFileBytesToDown = 0;
			isDowning = false;
		}

		// A download or unzip failed: Sync stops and returns -1.
		private void MarkFailed()
		{
			curBytesDown = 0;
			curFileBytesToDown = 0;
			isFailed = true;
			isDowning = false;
		}

		/// <summary>
		/// __info.txt is JSON whose values are ';'-separated pairs. "target,delete" removes target
		/// from the sync folder. "target,source" reads source from tmp, writes it as target,
		/// encrypted or plain, and deletes source. Malformed pairs and missing sources are skipped.
		/// </summary>
		void MoveRenameFiles(string _from, string _to)
		{
			Obnenix.Utils.ObnenixFile.MergeFolder(_from, _to);

			Obnenix.Utils.ObnenixFile.RmDirs(_from);

			byte[] updateCodes = Obnenix.Utils.ObnenixFile.ReadFileContent(_to + "__info.txt");
			if(updateCodes == null)
				return;
			string updateStr = System.Text.Encoding.UTF8.GetString(updateCodes);

			LogWriter.Write(logPath, "Update List ---> " + updateStr);



			if(string.IsNullOrEmpty(updateStr))
				return;
			Hashtable updateTable = Obnenix.Utils.JsonSerializer.Decode<Hashtable>(updateStr);
			
			if(updateTable == null)
				return;
			foreach(string fkey in updateTable.Keys)
			{
				string tmpStr = updateTable[fkey].ToString();
				string[] fileEntries = tmpStr.Split(';');
				int fileEntryCount = fileEntries.Length;
				for(int j = 0;j < fileEntryCount;j ++)
				{
					if(string.IsNullOrEmpty(fileEntries[j]))
						continue;
					string[] entry = fileEntries[j].Split(',');
					if(entry.Length != 2)
						continue;

					if(entry[1].Equals("delete"))
					{
						// Entries that resolve outside the folder, for example through "../", are
						// skipped.
						if(IsUnderFolder(getSyncFilePath(), entry[0]))
						{
							DeleteFile(getSyncFilePath() + entry[0]);
						}
					}
					else
					{
						if(!IsUnderFolder(_to, entry[0]) || !IsUnderFolder(_to, entry[1]))
						{
							continue;
						}
						string thisFExt = GetFileExt(entry[0]);
						byte[] _fileResBytes = Obnenix.Utils.ObnenixFile.ReadFileContent(_to+entry[1]);
						if(_fileResBytes == null)
						{
							continue;
						}

						if(isEncrypt)
						{
							if(thisFExt == string.Empty || !encryptExtFilter.Contains(thisFExt))
							{
								// Encrypted copies lose their extension: "img/a.png" is written as
								// "img/a", while "bgm.ogg" stays as is.
								Obnenix.Utils.ObnenixFile.WriteFileContent(_to + GetFileBody(entry[0]),Obnenix.Utils.ObnenixFile.EncryptDES(_fileResBytes,encryptKey));
							}
							else
							{
								Obnenix.Utils.ObnenixFile.WriteFileContent(_to + entry[0],_fileResBytes);
							}
						}
						else
						{
							Obnenix.Utils.ObnenixFile.WriteFileContent(_to+entry[0],_fileResBytes);
						}

						DeleteFile(_to+entry[1]);
					}
				}
			}


			DeleteFile(_to + "__info.txt");
		}
		
		
		/// <summary>
		/// Compares full paths, and the base gets exactly one trailing separator, so "/d/tmp2/x"
		/// does not match "/d/tmp/". With folder "/d/tmp/" and name "../x" the target is "/d/x",
		/// which gives false. Paths that can't be resolved also give false.
		/// </summary>
		private static bool IsUnderFolder(string _folder, string _name)
		{
			try
			{
				string baseFull = Path.GetFullPath(string.IsNullOrEmpty(_folder) ? "." : _folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string targetFull = Path.GetFullPath(_folder + _name);
				return targetFull.StartsWith(baseFull, StringComparison.Ordinal);
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// A dot at index 0 is not treated as an extension, so ".cfg" has no extension and keeps
		/// its whole name as body.
		/// </summary>
		private string GetFileExt(string _fName)
		{
			int extIndex = _fName.LastIndexOf('.');
			if(extIndex >0)
			{
				return _fName.Substring(extIndex);
			}
			return string.Empty;
		}

		private string GetFileBody(string _fName)
		{
			int extIndex = _fName.LastIndexOf('.');
			if(extIndex >0)
			{
				return _fName.Substring(0,extIndex);
			}
			return _fName;
		}

		private void DeleteFile(string _fPath)
		{
			if (File.Exists (_fPath)) {
				File.Delete (_fPath);
			}
		}




		/// <summary>
		/// Runs on a worker thread and returns 1 when no update is needed, 0 when every entry is
		/// applied and -1 on failure. tmp is emptied first so leftovers from an earlier run are not
		/// merged. Entries whose url is "delete", or whose name resolves outside tmp, are only
		/// counted.
		/// </summary>
		public int Sync()
		{

			if(! this.ifNeedUpdate(this.curVer))
			{
				return 1;
			}

			try
			{

				{
					Debug.Log("<<<-------curSyncStr----->>> "+curSyncStr);
					LogWriter.Write(this.logPath, curSyncStr);
				}


				string[] allSyncs = curSyncStr.Split(';');
				Obnenix.Utils.ObnenixFile.RmDirs(m_path + "/tmp");
				
				this.totalSyncCount = allSyncs.Length;
				this.curSyncCount = 0;
				this.isDowning = false;
				this.isFailed = false;



				
				while(curSyncCount<totalSyncCount)
				{
					if(isDowning)
					{
						// Waits in 50 ms steps until OnDownComplete or MarkFailed clears
						// isDowning.
						System.Threading.Thread.Sleep(50);
						continue;
					}
					if(isFailed)
					{
						return -1;
					}


					// An entry without a comma throws here, and the catch below turns that into
					// -1.
					string curFileName = allSyncs[curSyncCount].Split(',')[0];
					string curFileURL = allSyncs[curSyncCount].Split(',')[1];
					Debug.Log("<<<---------Load count---------->>>"+curSyncCount+"/"+totalSyncCount);
					
					Debug.Log("<<<---------file info--------->>> " + curFileName + "-->"+ curFileURL);
					if(curFileURL != "delete" && IsUnderFolder(m_path+"/tmp/", curFileName))
					{
						Console.WriteLine("Download file ---- "+curFileName);
						string thisDirPath = Obnenix.Utils.ObnenixFile.GetPath(m_path+"/tmp/"+ curFileName);
						Obnenix.Utils.ObnenixFile.MkDirs(thisDirPath);
						syncMsg = "download file:"+curFileName;
						isDowning = true;
						int extIndex = curFileName.LastIndexOf('.');
						if(extIndex >0)
						{
							this.curWritePath = m_path+"/tmp/"+curFileName;
							// Keeps the extension, such as ".zip", so OnDownComplete can strip it
							// to find the unzipped folder.
							curFileExt = curFileName.Substring(extIndex);
						}
						else
						{
							this.curWritePath = m_path+"/tmp/"+curFileName;
							curFileExt = string.Empty;
						}
						Obnenix.Utils.ObnenixFile.DownloadFile(curFileURL, OnDownComplete);
					}
					else
					{
						curSyncCount ++;
						curBytesDown = 0;
						curFileBytesToDown = 0;
					}
				}
				// The version is saved last, so a failure before this line leaves the old version
				// and the group is synced again.
				Obnenix.Utils.ObnenixFile.MergeFolder(m_path+"/tmp/", getSyncFilePath());
				Obnenix.Utils.ObnenixFile.RmDirs(m_path+"/tmp");
				SaveVer(this.curVer);
			}
			catch(Exception e)
			{
				syncMsg = e.ToString();
				return -1;
			}

			return 0;
			
		}

	}








	/// <summary>
	/// One group's sync: currentState stays S_None until Sync is called, becomes S_SyncFile on the
	/// worker, and ends as success, no-need or failed.
	/// </summary>
	public class ObnenixSyncPack:MonoBehaviour
	{
		public enum SyncState
		{
			S_None,S_SyncStart,S_SyncFile,S_SyncNoNeed,S_SyncFailed,S_SyncSuccess
		};

		public SyncState  currentState;

		public ObnenixSyncObject syncInstance;

		public string localSavePath = string.Empty;

		public ObnenixSyncPack()
		{
			currentState = SyncState.S_None;
		}

		
		public static bool ifNeedUpdate(string _path,int _ver)
		{
			string myWritePath = Application.persistentDataPath + "/" + _path +"/";
			return ObnenixSyncObject.ifNeedUpdate(myWritePath, _ver);
		}

		public static ObnenixSyncPack createInstance(string _path,int _ver,string _syncstr)
		{
			GameObject _go = new GameObject ("ObnenixSyncObject",new System.Type[]{typeof(ObnenixSyncPack)});
			ObnenixSyncPack _com = _go.GetComponent<ObnenixSyncPack>();
			_com.localSavePath = Application.persistentDataPath + "/" + _path +"/";
			// Every group writes its log to log.txt at the persistentDataPath root.
			_com.syncInstance = ObnenixSyncObject.Create(_com.localSavePath, _ver, _syncstr, Application.persistentDataPath);
			return _com;
		}
		
		public void removeInstance()
		{
			Destroy(this.gameObject);
		}



		void OnGUI()
		{
			// The sync message is only drawn in the editor.
			if(ObnenixSys.GetOSType() == OSType.UnityEditor)
			{
				if(this.syncInstance != null)
				{
					GUILayout.Label(this.syncInstance.syncMsg);
				}
			}
		}






		public bool isSyncSuccess()
		{
			return currentState == SyncState.S_SyncSuccess;
		}
		
		public void Sync()
		{

			// Leaving S_None at once stops ObnenixSyncSystem.Update from starting this group a
			// second time.
			currentState = SyncState.S_SyncStart;

			Func<object, object> work = delegate(object _param)
			{
				currentState = SyncState.S_SyncFile;
				return this.syncInstance.Sync();
			};
			ObnenixThread.Create(work, null, syncCallBack);
		}
		
		private int syncCallBack(object _obj)
		{
			// ObnenixSyncObject.Sync only returns 0, 1 or -1; any other value would leave the
			// state unchanged.
			int theRes = Convert.ToInt32(_obj);
			switch(theRes)
			{
				case 0:
				currentState = SyncState.S_SyncSuccess;
				break;
			case 1:
				currentState = SyncState.S_SyncNoNeed;
				break;
			case -1:
				currentState = SyncState.S_SyncFailed;
				break;
			}
			return 0;
		}
		
	}



	/// <summary>
	/// One group: name is its folder under persistentDataPath, version is the target version, and
	/// files is the ';'-separated "name,url" list.
	/// </summary>
	public class ObnenixSyncPackData
	{
		public string name;
		public int version;
		public string files;
	}

	
	public class ObnenixSyncSystem:MonoBehaviour
	{
		public int totalSyncCount;
		public int currentSyncCount;
		/// <summary>
		/// Entries in groups that are already finished, added to the current group's count for the
		/// overall progress.
		/// </summary>
		int lastSyncCount;
		
		public float currentSyncProgress;
		
		public int totalSyncIndexCount;
		public int currentSyncIndex;
		
		bool syncSuccess;
		
		ObnenixSyncPackData[] objDatas;
		ObnenixSyncPack[] syncObjs;
	
		System.Action overBack;
		public bool isSyncOK
		{
			get{
				return syncSuccess;
			}
		}
		
		
		public ObnenixSyncPackData curSyncPackData
		{
			get{
				if(this.objDatas == null)
				{
					return null;
				}
				
				// Past the last group there is no current group, so these return null once the
				// sync is over.
				if(this.currentSyncIndex >= totalSyncIndexCount)
				{
					return null;
				}
				return this.objDatas[currentSyncIndex];
			}
		}
		public ObnenixSyncPack curSyncPack
		{
			get{
				if(this.syncObjs == null)
				{
					return null;
				}
				
				if(this.currentSyncIndex >= totalSyncIndexCount)
				{
					return null;
				}
				return this.syncObjs[currentSyncIndex];
			}
		}
		
		
		/// <summary>
		/// True when any group's saved version is below its requested one; null or empty gives
		/// false.
		/// </summary>
		public static bool ifNeedUpdate(ObnenixSyncPackData[] _datas)
		{
			
			
			if(_datas != null && _datas.Length > 0)
			{
				for(int i=0;i<_datas.Length;i++)
				{
					if(ObnenixSyncPack.ifNeedUpdate(_datas[i].name,_datas[i].version))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		
		
		public static ObnenixSyncSystem createInstance()
		{
			GameObject _go = new GameObject ("ObnenixSyncPack",new System.Type[]{typeof(ObnenixSyncSystem)});
			ObnenixSyncSystem _com = _go.GetComponent<ObnenixSyncSystem>();
			return _com;
		}
		
		public void removeInstance()
		{
			Destroy(this.gameObject);
		}	
		
		/// <summary>
		/// Creates every group's component up front and sums their entry counts; Update then runs
		/// the groups in order. With no groups, _back runs at once and isSyncOK stays false.
		/// </summary>
		public void Sync(ObnenixSyncPackData[] _datas, System.Action _back = null)
		{
			objDatas = _datas;
			overBack = _back;
			
			if(objDatas!= null && objDatas.Length>0)
			{
				this.syncObjs = new ObnenixSyncPack[this.objDatas.Length];
				this.syncSuccess = false;
				
				this.totalSyncIndexCount = this.objDatas.Length;
				this.currentSyncIndex = 0;
				this.totalSyncCount = 0;
				this.currentSyncCount = 0;
				this.lastSyncCount = 0;
				
				for(int i = 0; i < this.syncObjs.Length; i ++)
				{
					this.syncObjs[i] = ObnenixSyncPack.createInstance(objDatas[i].name, objDatas[i].version, objDatas[i].files);
					this.totalSyncCount += this.syncObjs[i].syncInstance.totalSyncCount;
				}
			}
			else
			{
				Debug.Log("~~~~~SyncSyncSyncSync~~~~~~~");
				if(this.overBack != null)
					this.overBack();
			}
		}
		
		
		void OnApplicationQuit()
		{
			ObnenixFile.CleanEncryptTempFiles();	
		}
		
		
		void BeginSyncOne()
		{
			Debug.Log(objDatas[currentSyncIndex].name);
			this.syncObjs[currentSyncIndex].Sync();
		}
		
		/// <summary>
		/// Called every frame. It starts the current group while it is still S_None, moves to the
		/// next group on success or no-need, and on failure drops syncObjs so later frames return
		/// early. overBack runs once when the whole sync ends, whether it succeeded or failed.
		/// </summary>
		void Update()
		{
			if(syncSuccess)
				return;
			
			if(this.syncObjs == null)
				return;
			
			if(this.syncObjs[currentSyncIndex].currentState == ObnenixSyncPack.SyncState.S_None)
			{
				BeginSyncOne();
			}
			
			if(this.syncObjs[this.currentSyncIndex].currentState ==ObnenixSyncPack.SyncState.S_SyncNoNeed  || this.syncObjs[this.currentSyncIndex].currentState == ObnenixSyncPack.SyncState.S_SyncSuccess)
			{
				this.lastSyncCount += this.syncObjs[currentSyncIndex].syncInstance.totalSyncCount;
				
				this.syncObjs[this.currentSyncIndex].removeInstance();
				this.syncObjs[this.currentSyncIndex] = null;
				this.currentSyncIndex ++;
				if(this.currentSyncIndex >= this.totalSyncIndexCount)
				{
					this.syncSuccess = true;
					if(this.overBack != null)
					{
						overBack();
						overBack = null;
					}
				}
			}
			else if(this.syncObjs[this.currentSyncIndex].currentState ==ObnenixSyncPack.SyncState.S_SyncFailed)
			{
				this.syncObjs[this.currentSyncIndex].removeInstance();
				this.syncObjs[this.currentSyncIndex] = null;
				// The sync stops at a failed pack and is over with isSyncOK false.
				this.syncObjs = null;
				if(this.overBack != null)
				{
					overBack();
					overBack = null;
				}
			}
			else
			{
				ObnenixSyncObject theSyncObj = this.syncObjs[currentSyncIndex].syncInstance;
				currentSyncCount = this.lastSyncCount + theSyncObj.curSyncCount;
				
				// Example: totalSyncCount 8, lastSyncCount 3, curSyncCount 1 and half of the
				// current file give 0.125 × (4 + 0.5) = 0.5625.
				float oneSlice = 1.0f / this.totalSyncCount;
				
				// Fraction of the current file's bytes already received, 0 while its size is
				// unknown.
				float curCount = (theSyncObj.curFileBytesToDown == 0)?0:((float)theSyncObj.curBytesDown / (float)theSyncObj.curFileBytesToDown);
				currentSyncProgress = oneSlice * (currentSyncCount + curCount);
			}
		}
		
	}

}
