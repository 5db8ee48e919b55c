/*
 * Caches Unity objects by path so that repeated requests share one loaded instance and a usage
 * count. Local files go through GetLocalResourceFunc, which creates or reuses an
 * ObnenixLoadResource entry and hands the fetch to a GetResFunc coroutine (CommonGetRes or the
 * audio loaders). Built-in assets go through Resources.Load. Local fetches turn the path into a
 * file URL, load it with LoadBundleWWW, LoadFileWWW or LoadWWW, and decode the result by the
 * requested type into a bundle, texture, text or audio clip. Every successful get raises
 * usingCount, and each UnloadResource call lowers it; the object is released and the entry dropped
 * when it reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;

using Obnenix.Utils;
using Obnenix.Url;

namespace Obnenix.Lib
{

    /// <summary>
    ///  资源管理器
    /// </summary>
	public class ObnenixResourceManager {
        const uint limitMemorySize = 80;

        /// <summary>
        /// A fetch step fills resitem.content, or leaves it null on failure, and must call the done
        /// action when it ends, because that action delivers the result and clears isLoading.
        /// </summary>
        protected delegate IEnumerator GetResFunc(ObnenixLoadResource resitem, Action _resLoadDone);

        /// <summary>
        /// Created lazily by the first sharedManager call and reused afterwards.
        /// </summary>
        private static ObnenixResourceManager s_manager = null;

        /// <summary>
        /// Keyed by the trimmed path for local loads and by the raw path for built-in loads. An
        /// entry stays after a failed load with null content, so a later request for that path
        /// loads again.
        /// </summary>
        private ObnenixDictionary<string, ObnenixLoadResource> loadedResourcesList = new ObnenixDictionary<string, ObnenixLoadResource>();

        /// <summary>
        /// Each failing step overwrites this with the latest message. LoadAudioClip resets it to
        /// empty at the start of every callback and then uses emptiness to tell whether that load
        /// failed.
        /// </summary>
        public string ErrorMessage = string.Empty;

        /// <summary>
        /// When true, it is passed with EncryptedKey to LoadBundleWWW and LoadFileWWW, and it makes
        /// GetLocalStringResource run ObnenixFile.DecryptDES on the bytes it reads.
        /// </summary>
        private bool HasEncrypted = true;

        private string EncryptedKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// One cache entry per path. usingCount counts gets not yet matched by an unload. isLoading
        /// covers the time from the start of a load until its result has been delivered. isBuildin
        /// picks the release method at unload, and contentType is the T of the request that started
        /// the load.
        /// </summary>
        protected class ObnenixLoadResource {
            public string path;
            public float lastUseTime;
            public int usingCount;
            public UnityEngine.Object content;
            public Type contentType;
            public bool isBuildin;
            public bool isLoading;
        }

        public ObnenixResourceManager(){
        }

        private class ObnenixResourceItem {
            public int id;
            public string name = string.Empty;
            public string path = string.Empty;
        }

        private class ObnenixResourcePackage {
            public string name = string.Empty;			// package名.
            public ImprovedList<ObnenixResourceItem> resourceItemsList = new ImprovedList<ObnenixResourceItem>();

            /// <summary>
            /// Linear scan that returns the first item whose name matches exactly, or null when
            /// none does.
            /// </summary>
            public ObnenixResourceItem getResourceItem(string _name) {
                for (int i = 0; i < resourceItemsList.Count; i++) {
                    ObnenixResourceItem item = resourceItemsList[i] as ObnenixResourceItem;
                    if (item.name == _name) {
                        return item;
                    }
                }
                return null;
            }
        }

        public static ObnenixResourceManager sharedManager() {
            if (s_manager == null) {
                s_manager = new ObnenixResourceManager();
            }
            return s_manager;
        }

        private void OnDestroy() {
            s_manager = null;
        }

        private object lockObj = new object();

        /// <summary>
        /// get a loaded Resource by path
        /// </summary>
        private ObnenixLoadResource getLoadResource(string _path) {

            if (loadedResourcesList.ContainsKey(_path)) {
                return loadedResourcesList[_path];
            }
            return null;
        }
        /// <summary>
        /// Scans every entry and compares content with ==, so the cost grows with the cache size.
        /// Returns the first entry holding this object, or null.
        /// </summary>
        private ObnenixLoadResource getLoadResource(UnityEngine.Object _obj) {
			foreach (ObnenixLoadResource _resitem in loadedResourcesList.Values) {
                if (_resitem.content == _obj) {
                    return _resitem;
                }
            }
            return null;
        }

        #region 读取本地资源

        /// <summary>
        /// 得到本地资源.
        /// </summary>
        public void GetLocalResource<T>(string _path, System.Action<T> _resCallBack) where T : UnityEngine.Object {
            InternalCoroutineManager.PostCoroutine(GetLocalResourceCoroutine<T>(_path, _resCallBack));
        }
        public IEnumerator GetLocalResourceCoroutine<T>(string _path, System.Action<T> _resCallBack) where T : UnityEngine.Object {
			// Runs the shared loader with CommonGetRes as the fetch step, passes the path and 10f
			// to InternalCoroutineManager, and waits until that coroutine completes.
			TTMonoBehaviour.Coroutine<object> lockCor = InternalCoroutineManager.Instance.StartCoroutine<object>(GetLocalResourceFunc<T>(_path, _resCallBack, CommonGetRes), _path, 10f);
            yield return lockCor.coroutine;
        }
        private IEnumerator GetLocalResourceFunc<T>(string _path, System.Action<T> _resCallBack, GetResFunc _getFunc) where T : UnityEngine.Object {
            // Only spaces are trimmed, so a null or space-only path reports default(T), which is
            // null, at once and leaves the cache untouched.
            if (_path == null || _path.Trim(' ') == string.Empty) {
                ErrorMessage = "load Res Error: the res path is nil !!!";
                Debug.Log(ErrorMessage);
                if (_resCallBack != null) {
                    _resCallBack(default(T));
                }
                yield break;
            }
            // The trimmed path is the cache key, so " a.png " and "a.png" share one entry.
            _path = _path.Trim(' ');
            ObnenixLoadResource resitem = getLoadResource(_path);
            // A missing entry and an entry whose earlier load produced nothing both start a fresh
            // load. usingCount is set to 1, not incremented, because those earlier requests
            // received null.
            if (resitem == null || resitem.content == null) {
                if (resitem == null) {
                    resitem = new ObnenixLoadResource();
                    loadedResourcesList.Add(_path, resitem);
                }
                resitem.path = _path;
                // contentType decides how CommonGetRes decodes the bytes, so the first requester's
                // T wins. A later request for the same path with another T gets null from the as T
                // cast.
                resitem.contentType = typeof(T);
                resitem.isBuildin = false;
                resitem.lastUseTime = Time.realtimeSinceStartup;
                resitem.usingCount = 1;
                resitem.isLoading = true;
                // Runs after the fetch step ends. It hands the content cast to T to the caller
                // (null on failure or type mismatch), then clears isLoading so that callers
                // waiting below can continue.
                Action _resLoadDone = () => {
                    T ret = default(T);
                    if (resitem.content != null) {
                        ret = resitem.content as T;
                    }
                    if (_resCallBack != null) {
                        _resCallBack(ret);
                    }
                    resitem.isLoading = false;
                    return;
                };
				yield return InternalCoroutineManager.Instance.StartCoroutine(_getFunc(resitem, _resLoadDone));
            } else {
                // CommonGetRes sets content at least one frame before the done action clears
                // isLoading. A caller that arrives in that window waits here until the first
                // requester has been answered.
                while (resitem.isLoading) {
                    yield return 0;
                }
                resitem.lastUseTime = Time.realtimeSinceStartup;
                // Each cached hit counts as another user, so each one needs its own UnloadResource
                // call before the object is released.
                resitem.usingCount++;
                if (_resCallBack != null) {
                    _resCallBack(resitem.content as T);
                }
            }
        }
        private void ParsePath(string _path, ref string name, ref string ext, ref string usePath) {
            name = string.Empty;
            usePath = string.Empty;
            ext = string.Empty;
            string proStr = @"file://";
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
                proStr = @"file:///";
            }

            int slashIndex = _path.LastIndexOf('/');
            int dotIndex = _path.LastIndexOf('.');
            // A dot only counts as an extension when it comes after the last slash, so "v1.2/data"
            // takes the else branch with name "data" and an empty ext.
            if (dotIndex > slashIndex) {
                int start = slashIndex + 1;
                int length = dotIndex - start;
                name = _path.Substring(start, length);
                usePath = proStr + _path.Substring(0, dotIndex);
                ext = _path.Substring(dotIndex);
            } else {
                int start = slashIndex + 1;
                name = _path.Substring(start);
                usePath = proStr + _path.Substring(0);
            }
        }
        /// <summary>
        /// Chooses a loader by contentType, then polls isGetOver once per frame until the loader's
        /// callback sets it. If the callback never runs, this coroutine never finishes and the
        /// entry stays in the loading state.
        /// </summary>
        private IEnumerator CommonGetRes(ObnenixLoadResource resitem, Action _resLoadDone) {
            String _path = resitem.path;
            string name = string.Empty;
            string usePath = string.Empty;
            string ext = string.Empty;
            ParsePath(_path, ref name, ref ext, ref usePath);

            bool isGetOver = false;

            if (resitem.contentType == typeof(AssetBundle)) {
                // The bundle is requested at usePath, which has the extension removed. An empty
                // error string with a null bundle is still reported as a file error.
                LoadBundleWWW.Create(usePath, HasEncrypted, EncryptedKey, (string errorStr, AssetBundle bundle) => {
                    if (errorStr != null && errorStr.Trim(' ') != string.Empty) {
                        ErrorMessage = "load AssetBundle:" + _path + " ,Error:" + errorStr;
                        Debug.Log(ErrorMessage);
                    } else {
                        resitem.content = bundle;
                        if (resitem.content != null) {
                            resitem.content.name = name;
                        }
                        if (resitem.content == null) {
                            ErrorMessage = "load AssetBundle:" + _path + " , Error:file error!!! ";
                            Debug.Log(ErrorMessage);
                        }
                    }
                    isGetOver = true;
                    return;
                });
            }

            else if (resitem.contentType == typeof(AudioClip)) {
                // The extension is appended again because LoadAudioClip both loads the full file
                // name and uses ext to pick a decoder.
                usePath = usePath + ext;
                LoadAudioClip(resitem, usePath, name, ext, false, () => {
                    isGetOver = true;
                    return;
                });

            }

            else {
                // The raw bytes are decoded by extension and requested type. Any type other than
                // Texture, Texture2D or StringObject leaves content null and ends up logged as a
                // file error.
                LoadFileWWW.Create(usePath, HasEncrypted, EncryptedKey, (string errorStr, byte[] byteArr) => {
                    if (errorStr != null && errorStr.Trim(' ') != string.Empty) {
                        ErrorMessage = "load File :" + _path + " ,Error:" + errorStr;
                        Debug.Log(ErrorMessage);
                    }
                    else {
                        ext = ext.ToLower();
                        // .tga texture
                        if (ext == ".tga") {
                            if (resitem.contentType == typeof(Texture) || resitem.contentType == typeof(Texture2D)) {
                                Texture2D tex2D = null;
                                MemoryStream stream = new MemoryStream(byteArr);
                                if (byteArr != null) {
                                    tex2D = LoadTGA(stream);
                                }
                                stream.Dispose();
                                stream.Close();
                                resitem.content = tex2D;
                            }
                        }
                        // e.g: .png, .jpg etc. texture
                        else if (resitem.contentType == typeof(Texture) || resitem.contentType == typeof(Texture2D)) {
                            // 64x64 is only a starting size: LoadImage replaces it with the
                            // image's own dimensions.
                            Texture2D texture = null;
                            if (byteArr != null) {
                                if (Application.platform == RuntimePlatform.Android) {
                                    texture = new Texture2D(64, 64, TextureFormat.RGBA32, false);
                                } else {
                                    texture = new Texture2D(64, 64, TextureFormat.RGBA32, false);
                                }
                                texture.LoadImage(byteArr);
                            }
                            resitem.content = texture;
                        }
                        // txt
                        else if (resitem.contentType == typeof(StringObject)) {
                            if (byteArr != null) {
                                // The bytes are read as UTF-8 text and wrapped so that the string
                                // can be stored as a UnityEngine.Object in the cache.
                                resitem.content = StringObject.Create(Encoding.UTF8.GetString(byteArr));
                            }
                        }

                        // The content is named after the file name without its extension, for
                        // example "icon" for "ui/icon.png".
                        if (resitem.content != null) {
                            resitem.content.name = name;
                        }
                        if (resitem.content == null) {
                            ErrorMessage = "load File :" + _path + " ,Error:file error!!! ";
                            Debug.Log(ErrorMessage);
                        }

					
                    }
                    isGetOver = true;
                    return;
                });
            }
            // The callbacks above may fire on a later frame, so this loop yields one frame at a
            // time until one of them sets the flag.
            while (!isGetOver) {
                yield return 0;
            }
            _resLoadDone();
        }
        #endregion

        public void GetLocal3DAudio(String _path, System.Action<AudioClip> _resCallBack) {
			// Shares the cache with GetLocalResource. If the path was already loaded as a 2D clip,
			// the cached 2D clip is returned instead of a 3D one.
			InternalCoroutineManager.Instance.StartCoroutine<object>(GetLocalResourceFunc<AudioClip>(_path, _resCallBack, Get3DAudioResFunc), _path, 10f);
        }

        private IEnumerator Get3DAudioResFunc(ObnenixLoadResource resitem, System.Action loadDoneFunc) {
            yield return InternalCoroutineManager.Instance.StartCoroutine(GetAudioResFunc(resitem, loadDoneFunc, true));
        }

        private IEnumerator GetAudioResFunc(ObnenixLoadResource resitem, System.Action loadDoneFunc, bool _is3D) {
            // Waits one frame before reading resitem.path.
            yield return null;
            String _path = resitem.path;
            bool isLoadOver = false;
            string name =  string.Empty;
            string usePath = string.Empty;
            string ext = string.Empty;
            ParsePath(_path, ref name, ref ext, ref usePath);
            usePath = usePath + ext;
            LoadAudioClip(resitem, usePath, name, ext, _is3D, () => {
                isLoadOver = true;
                return;
            });
            while (!isLoadOver) {
                yield return 0;
            }
            loadDoneFunc();
        }
        private void LoadAudioClip(ObnenixLoadResource resitem, string usePath, string name, string ext, bool _is3D, Action _callBack) {
			LoadWWW.Create(usePath, (WWW www) => {
                // Cleared here so that the check below sees only errors from this load.
                ErrorMessage = string.Empty;
                if (www.error != null && www.error.Trim(' ') != string.Empty) {
                    ErrorMessage = "load Res:" + usePath + " , Error:" + www.error;
                    Debug.Log(ErrorMessage);
                }
                else {
                    ext = ext.ToLower();
                    if (Application.platform == RuntimePlatform.Android) {
                        // wav directly
                        if (ext == ".ogg") {
                            ErrorMessage = "Android Dont Support .ogg!!! ";
                        } else if (ext == ".wav") {
                            // The second GetAudioClip argument streams the clip instead of
                            // decoding it fully into memory.
                            resitem.content = www.GetAudioClip(_is3D, true);
                            resitem.content.name = name;
                        // mp3
                        } else if (ext == ".mp3") {
                            resitem.content = www.GetAudioClip(_is3D, false);
                            resitem.content.name = name;
                        } else {
                            ErrorMessage = "Android :Dont Support ext!!! :" + ext;
                        }
                    } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                        if (ext == ".ogg") {
                            ErrorMessage = "IPhonePlayer Dont Support .ogg!!! ";
                        }
                        // wav directly
                        else if (ext == ".wav") {
                            resitem.content = www.GetAudioClip(_is3D, true);
                            resitem.content.name = name;
                        // mp3
                        } else if (ext == ".mp3") {
                            resitem.content = www.GetAudioClip(_is3D, false);
                            resitem.content.name = name;
                        } else {
                            ErrorMessage = "IPhonePlayer :Dont Support ext!!! :" + ext;
                        }
                    } else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer) {
                        if (ext == ".mp3") {
                            resitem.content = GetAudioClipFromMP3ByteArray(name, www.bytes, _is3D);
                        } else {
                            resitem.content = www.GetAudioClip(_is3D, false);
                            resitem.content.name = name;
                        }
                    } else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
                        // mp3
                        if (ext == ".mp3") {
                            resitem.content = GetAudioClipFromMP3ByteArray(name, www.bytes, _is3D);
                        }
                        // wav and ogg
                        else if (ext == ".ogg" || ext == ".wav") {
                            resitem.content = www.GetAudioClip(_is3D, false);
                            resitem.content.name = name;
                        }
                    }

                    // Reached when a branch neither produced a clip nor set a message, for example
                    // an unsupported extension in the editor or a decoder that returned null.
                    if (ErrorMessage == string.Empty && resitem.content == null) {
                        ErrorMessage = "load Res :" + usePath + " ,Error:file error!!! ";
                    }
                    if (ErrorMessage != string.Empty) {
                        Debug.Log(ErrorMessage);
                    }
                }
                // The WWW is disposed only after its bytes or clip have been taken. _callBack runs
                // on both success and failure so that the waiting coroutine can finish.
                www.Dispose();
                if (_callBack != null) {
                    _callBack();
                }
                return;
            });
        }

        /// <summary>
        /// Synchronous and not cached: it strips the extension ("cfg/items.json" becomes
        /// "cfg/items"), reads the bytes, decrypts them when HasEncrypted is true, and decodes them
        /// as UTF-8. It returns an empty string when the read yields null.
        /// </summary>
        public string GetLocalStringResource(String _path) {
            string name = string.Empty;
            int dotIndex = _path.LastIndexOf('.');
            int slashIndex = _path.LastIndexOf('/');
            if (dotIndex > slashIndex) {
                name = _path.Substring(0, dotIndex);
            } else {
                name = _path;
            }

            byte[] arr = ObnenixFile.ReadFileContent(name);
            if (arr == null) {
                return string.Empty;
            }
            if (HasEncrypted) {
                arr = ObnenixFile.DecryptDES(arr, EncryptedKey);
            }
            string dataString = Encoding.UTF8.GetString(arr);
            return dataString;
        }

        public static Texture2D LoadTGA(Stream TGAStream) {

            using (BinaryReader r = new BinaryReader(TGAStream)) {
                // The TGA header stores width at byte 12, height at byte 14 and bit depth at byte
                // 16, all little-endian.
                r.BaseStream.Seek(12, SeekOrigin.Begin);
                short width = r.ReadInt16();
                short height = r.ReadInt16();
                int bitDepth = r.ReadByte();
                // Skips the image descriptor byte so that pixel data is read from byte 18. This
                // layout holds when the image ID length is zero and there is no colour map.
                r.BaseStream.Seek(1, SeekOrigin.Current);
                Texture2D tex = new Texture2D(width, height);
                Color32[] pulledColors = new Color32[width * height];
                // TGA stores each pixel as blue, green, red and then alpha. The byte held in the
                // variable red is really blue, and it is passed into the blue slot. Rows are
                // copied in file order, which matches Unity's bottom-up layout for images with a
                // bottom-left origin.
                if (bitDepth == 32) {
                    for (int i = 0; i < width * height; i++) {
                        byte red = r.ReadByte();
                        byte green = r.ReadByte();
                        byte blue = r.ReadByte();
                        byte alpha = r.ReadByte();
                        pulledColors[i] = new Color32(blue, green, red, alpha);
                    }
                } else if (bitDepth == 24) { 
                    for (int i = 0; i < width * height; i++) {
                        byte red = r.ReadByte();
                        byte green = r.ReadByte();
                        byte blue = r.ReadByte();
                        pulledColors[i] = new Color32(blue, green, red, 255);
                    }
                } else {
                    // Only uncompressed 24-bit and 32-bit pixels are handled. Any other depth
                    // throws before a texture is returned.
                    throw new Exception("TGA texture had non 32/24 bit depth.");
                }
                tex.SetPixels32(pulledColors);
                tex.Apply();
                return tex;
            }
        }
		
		//---------------------------------------------------------------
		/// @brief 将MP3byte数组转化为AudioClip
		//---------------------------------------------------------------
        static private AudioClip GetAudioClipFromMP3ByteArray(string _name, byte[] in_aMP3Data, bool _is3D) {

            // Stays null if any step throws, because the exception is only logged and null is
            // returned.
            AudioClip rtn = null;
            try {
                Stream inStream = new MemoryStream(in_aMP3Data);
                Mp3Sharp.Mp3Stream mp3Stream = new Mp3Sharp.Mp3Stream(inStream);

                // Now convert the mp3 the sample way
                int bufferLen = 4096;
                MemoryStream outStream = new MemoryStream();
                byte[] buffer = new byte[bufferLen];
                int nRead = 0;
                // Reads 4096-byte chunks of decoded PCM until Read returns 0. The final
                // zero-length write adds nothing.
                do {
                    nRead = mp3Stream.Read(buffer, 0, bufferLen);
                    outStream.Write(buffer, 0, nRead);
                } while (nRead > 0);
				Debug.Log("MP3 file has   " + mp3Stream.Length + " length and  "
				            + mp3Stream.ChannelCount + " channels with a frequency of " + mp3Stream.Frequency);
				
                mp3Stream.Close();

				byte[] output = outStream.ToArray();
                outStream.Close();
				Debug.Log("Converted Data has " + output.Length + " bytes of data");

                // Each pair of bytes is one signed 16-bit sample scaled into [-1, 1). For example,
                // 16384 becomes 0.5 and -32768 becomes -1.
                float[] f = new float[output.Length / 2];
                for (int i = 0; i < f.Length; i++) {
                    f[i] = BitConverter.ToInt16(output, i * 2) / 32768f;
                }

				Debug.Log("float Data has " + f.Length + " bytes of data");
                // Samples are interleaved, so the clip length is counted in frames. For example,
                // 88200 floats in stereo give 44100 frames, one second at 44100 Hz.
                rtn = AudioClip.Create(_name, f.Length / mp3Stream.ChannelCount, mp3Stream.ChannelCount, mp3Stream.Frequency, _is3D, false);
                rtn.SetData(f, 0);
            } catch (Exception e) {
                Debug.Log(e);
            }
            return rtn;
        }



        #region 读取内嵌资源

        /// <summary>
        /// Synchronous form. A new entry is loaded once with Resources.Load. Unlike the coroutine
        /// form, an existing entry is returned as it is even when its content is null. Every call
        /// raises usingCount, including the first call, which takes it from 0 to 1.
        /// </summary>
        public T GetBuildinResource<T>(String _path) where T : UnityEngine.Object {
            ObnenixLoadResource resitem = getLoadResource(_path);
            if (resitem == null) {
                resitem = new ObnenixLoadResource();
                resitem.path = _path;
                resitem.isBuildin = true;
                resitem.isLoading = false;
                loadedResourcesList.Add(_path, resitem);

                resitem.content = Resources.Load(_path);
            }
            resitem.usingCount++;
            resitem.lastUseTime = Time.realtimeSinceStartup;
            return resitem.content as T;
        }

        public void GetBuildinResource<T>(String _path, System.Action<T> _resCallBack) where T : UnityEngine.Object {
            InternalCoroutineManager.Instance.StartCoroutine(GetBuildinResourceCoroutine<T>(_path, _resCallBack));
        }
        public IEnumerator GetBuildinResourceCoroutine<T>(String _path, System.Action<T> _resCallBack) where T : UnityEngine.Object {
			TTMonoBehaviour.Coroutine<object> lockCor = InternalCoroutineManager.Instance.StartCoroutine<object>(GetBuildinResourceFunc<T>(_path, _resCallBack), _path, 10f);
            yield return lockCor.coroutine;
        }

        private IEnumerator GetBuildinResourceFunc<T>(String _path, System.Action<T> _resCallBack) where T : UnityEngine.Object {
            // The wait-and-share logic matches GetLocalResourceFunc, but the path is used
            // untrimmed and content comes from Resources.Load.
            ObnenixLoadResource resitem = getLoadResource(_path);
            yield return resitem;
            if (resitem == null || resitem.content == null) {
                if (resitem == null) {
                    resitem = new ObnenixLoadResource();
                    loadedResourcesList.Add(_path, resitem);
                } else {
                    // A retry after a failed load resets the count, so the increment below leaves
                    // it at 1.
                    resitem.usingCount = 0;
                }
                resitem.path = _path;
                resitem.isBuildin = true;
                resitem.isLoading = true;
                resitem.usingCount++;
                resitem.lastUseTime = Time.realtimeSinceStartup;
                yield return InternalCoroutineManager.Instance.StartCoroutine(AsynGetBuildinResource(resitem, _path, (obj) => {
                    T ret = default(T);
                    if (resitem.content != null) {
                        ret = resitem.content as T;
                    }
                    if (_resCallBack != null) {
                        _resCallBack(ret);
                    }
                    resitem.isLoading = false;
                    return;
                }));
            } else {
                while (resitem.isLoading) {
                    yield return 0;
                }
                resitem.lastUseTime = Time.realtimeSinceStartup;
                resitem.usingCount++;
                if (_resCallBack != null) {
                    _resCallBack(resitem.content as T);
                }
            }
        }

        private IEnumerator AsynGetBuildinResource(ObnenixLoadResource resitem, string _path, Action<UnityEngine.Object> _callBack) {
            // Resources.Load is synchronous, so content is already set before the yield. Yielding
            // the object only delays the callback by one frame.
            resitem.content = Resources.Load(_path);
            yield return resitem.content;
            _callBack(resitem.content);
        }
        #endregion

		
        #region unload
		
		//--------------------------------------------------------------
		/// @brief 卸载全部
		//--------------------------------------------------------------
        public bool UnloadResource(bool _b) {
            // Releases every AssetBundle entry that is not loading, whatever its usingCount. _b is
            // passed to Unload, so true also destroys objects loaded from those bundles.
            // Non-bundle entries are left alone. The method always returns true.
            foreach (ObnenixLoadResource item in loadedResourcesList.Values) {
                if (item.isLoading){
                    continue;
                }
                if (item != null && item.content != null && item.content.GetType() == typeof(AssetBundle)) {
                    AssetBundle bundle = item.content as AssetBundle;
                    bundle.Unload(_b);
                    bundle = null;
                    item.content = null;
                    loadedResourcesList.Remove(item.path);
                }
            }
            return true;
        }

		//--------------------------------------------------------------
		/// @brief 卸载指定路径的资源
		//--------------------------------------------------------------
        public bool UnloadResource(String _path) {
            // Returns false when the path has no entry.
            ObnenixLoadResource res = getLoadResource(_path);
            return UnloadResource(res);
        }
		
		//--------------------------------------------------------------
		/// @brief 卸载指定资源
		//--------------------------------------------------------------
        public bool UnloadResource(UnityEngine.Object _resObj) {
			// Finds the entry by a linear scan over content. Returns false when no entry holds
			// this object.
			ObnenixLoadResource res = getLoadResource(_resObj);
            return UnloadResource(res);
        }
		
		//--------------------------------------------------------------
		/// @brief 引用计数归零时卸载资源
		//--------------------------------------------------------------
        private bool UnloadResource(ObnenixLoadResource _resitem) {

            // Returns false without any change when there is no entry, or when its load has not
            // finished.
            if (_resitem == null) {
                return false;
            }
            if (_resitem.isLoading) {
                return false;
            }
            // Releases the entry only when the last user unloads. For example, a path fetched
            // twice has usingCount 2: the first call leaves 1 and returns false, and the second
            // reaches 0, releases the content and returns true.
            _resitem.usingCount--;
            if (_resitem.usingCount > 0) {
                return false;
            }
            if (_resitem.content != null) {
                // Resources.UnloadAsset cannot unload GameObjects, so built-in prefabs and bundles
                // keep their objects here and only the cache entry is dropped.
                if (_resitem.isBuildin) {
					if (_resitem.content.GetType() != typeof(GameObject) && _resitem.content.GetType() != typeof(AssetBundle)) {
						Resources.UnloadAsset(_resitem.content);
					}
                } else if (_resitem.content.GetType() != typeof(AssetBundle)) {
                    // Local textures, text objects and clips were created at runtime by this
                    // class, so Destroy frees them.
                    UnityEngine.Object.Destroy(_resitem.content);

                }
                else {
                    AssetBundle bundle = _resitem.content as AssetBundle;
                    // Unload(true) also destroys every object that was loaded from this bundle.
                    bundle.Unload(true);
                    bundle = null;
                }
                _resitem.content = null;
            }

            lock (lockObj) {
                loadedResourcesList.Remove(_resitem.path);

            }
            recycleMemory();
            return true;
        }
		
		//--------------------------------------------------------------
		/// @brief 回收内存
		//--------------------------------------------------------------
        private void recycleMemory() {
        }
        #endregion

    }
}
