/*
 * Static helpers used across the project: hashing, transform and matrix math, epoch-based time
 * conversion, clock formatting, a server-clock estimate, filling objects from a Hashtable by
 * reflection, raw struct marshaling, audio sample export and array or list mapping. Most methods
 * are pure and stand alone. setServerTime and CurrentServerTime share the two start-time values
 * kept in GlobalData, so setServerTime must be called first. Both read Unity's clock through
 * ObnenixThread.DispatchToMainThreadReturn. CreateBindingGameObject only forwards to GlobalData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;

namespace Obnenix.Utils 
{
    public class ObnenixUtils
    {
        public ObnenixUtils()
        {
        }
        //----------------------md5----------------------
        public static string md5(string str)
        {
            // Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two lowercase hex
            // digits, giving a 32-character string.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] md5data = md5.ComputeHash(data);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < md5data.Length; i++)
            {
                byte newData = md5data[i];
                sb.Append(newData.ToString("x2").ToLower());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets the local position of the currentTransform in the root localTransform.
        /// </summary>
        /// <returns>The local position in root transform.</returns>
        public static Vector3 LocalPositionInTransform(Transform _curTrans, Transform _localTransRoot)
        {
            Vector3 _localPos = Vector3.zero;
            Transform currentTransform = _curTrans;
            // Precondition: _localTransRoot must be _curTrans itself, which gives zero, or one of
            // its ancestors. Only localPosition values are added on the way up, so the rotation
            // and scale of the parents in between are not applied.
            while (currentTransform != _localTransRoot)
            {
                _localPos += currentTransform.localPosition;
                currentTransform = currentTransform.parent;
            }
            return _localPos;
        }

        public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
        {
            Quaternion q;
            // Rebuilds each component's magnitude from the diagonal of the upper 3x3, which is
            // read as a pure rotation. Max(0, …) keeps rounding error from giving a negative
            // square root, and w is left non-negative.
            q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2; 
            q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2; 
            q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
            q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
            // Signs come from the off-diagonal differences. Mathf.Sign returns 1 for zero, so a
            // zero difference keeps the component positive.
            q.x *= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
            q.y *= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
            q.z *= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
            return q;
        }

        public static void TransformFromMatrix(Matrix4x4 matrix, Transform trans)
        {
            trans.rotation = QuaternionFromMatrix(matrix);
            // Column 3 holds the translation; any scale in the matrix is not copied to the
            // transform.
            trans.position = matrix.GetColumn(3);
        }

        public static DateTime ConvertIntDateTime(long time)
        {
            DateTime startDt = new DateTime(1970, 1, 1);
            // The input counts seconds from the start date built above. It is shifted forward by 8
            // hours, then multiplied by 10,000,000 ticks per second, so time 0 gives the start
            // moment plus 8 hours.
            long lTime = (time + (long)8 * 3600) * (long)10000000 + startDt.Ticks;
            return new DateTime(lTime);
        }

        public static long ConvertDateTimeInt(DateTime time)
        {
            DateTime startDt = new DateTime(1970, 1, 1);
            // Returns milliseconds: ticks since the start date divided by 10,000, minus 28,800,000
            // ms (8 hours). For example, the start moment plus 8 hours gives 0.
            return (time.Ticks - startDt.Ticks) / 10000 - 28800000;
        }

        public static int GetNumberTen(int _x, int _index)
        {
            // Returns the decimal digit at position _index, where the ones place is 1. Example: _x
            // = 4321 with _index = 2 gives _up = 43 and _low = 432, so the result is 432 - 430 =
            // 2.
            int _up = (int)(_x / Math.Pow(10, _index));
            int _low = (int)(_x / Math.Pow(10, _index-1));
            
            return _low - _up * 10;
        }
        //---------------------------------------------
        public static string GetDeviceUniqueIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static string ConvertTimeIntToString(int _time)
        {
            string time = string.Empty;
            // Splits a count of seconds into hours, minutes and seconds; hours are not capped at
            // 24. Example: 3725 gives 1, 2 and 5, which are formatted below as 01:02:05.
            int hour = _time / 3600;
            int minute = (_time - hour * 3600) / 60;
            int second = (_time - hour * 3600) % 60;
            
            // Any field under 10 gets a leading zero, so every part shows at least two digits.
            if(hour >= 10)
            {
                time += hour + ":";
            }
            else
            {
                time = time + "0" + hour + ":";
            }
            
            if(minute >= 10)
            {
                time += minute + ":";
            }
            else
            {
                time = time + "0" + minute + ":";
            }
            
            if(second >= 10)
            {
                time += second;
            }
            else
            {
                time = time + "0" + second;
            }

            return time;
        }

        public static string ConvertTimeIntToDouble(int _time)
        {
            // Hours with one decimal place, e.g. 5400 gives 1.5.
            return (_time /3600d).ToString("0.0");
        }

        public static string ConvertTimeIntToStringdynamic(int _time)
        {
            string time = string.Empty;
            int hour = _time / 3600;
            int minute = (_time - hour * 3600) / 60;
            int second = (_time - hour * 3600) % 60;

            // Unlike ConvertTimeIntToString, a zero hour or zero minute field is left out
            // entirely, even in the middle: 65 gives 01:05, 5 gives 05, and 3605 also gives 01:05.
            if (hour >= 10)
            {
                time += hour + ":";
            }
            else if (hour > 0)
            {
                time = time + "0" + hour + ":";
            }

            if (minute >= 10)
            {
                time += minute + ":";
            }
            else if(minute > 0)
            {
                time = time + "0" + minute + ":";
            }

            if (second >= 10)
            {
                time += second;
            }
            else
            {
                time = time + "0" + second;
            }

            return time;
        }

        public static void setServerTime(long time)
        {
            // Stores the server time together with the local realtime clock, which Convert.ToInt32
            // rounds to a whole number. CurrentServerTime later adds the elapsed local seconds to
            // this pair.
            Obnenix.Global.GlobalData.serverTimeWhenStartUser = time;
            // The clock is read through the main-thread dispatcher, so Time.realtimeSinceStartup
            // is accessed on the main thread wherever this method is called from.
            int localTime = Convert.ToInt32(ObnenixThread.DispatchToMainThreadReturn(delegate ()
            {
                return Time.realtimeSinceStartup;
            }));
            Obnenix.Global.GlobalData.localTimeWhenStartUser = localTime;
        }

        public static long CurrentServerTime()
        {
            int localTime = Convert.ToInt32(ObnenixThread.DispatchToMainThreadReturn(delegate ()
            {
                return Time.realtimeSinceStartup;
            }));
            // Example: server time 1000 stored at local time 50 gives 1030 when the local time is
            // now 80. Local times are rounded before the subtraction, so the result moves in
            // whole-second steps.
            return Obnenix.Global.GlobalData.serverTimeWhenStartUser + (localTime - Obnenix.Global.GlobalData.localTimeWhenStartUser);
        }

        //-----------------------------------------------
        //给gameObject添加挂载脚本，使gameObject变为_parent的子结点
        //用于为不在场景中的gameObject添加脚本
        public static T CreateBindingGameObject<T>(string name,
            Transform _parent = null) where T : MonoBehaviour, new()
        {
            return Obnenix.Global.GlobalData.CreateBindingGameObject<T>(name, _parent);
        }

        //-------------------------根据hastable给对象赋值--------------------------
        public static void setValueByHashtable<T>(out T _obj, Hashtable _table, bool _allowError = false, bool _onlyField = false) where T : new() 
        {
            // The new object is boxed once into _newObj, so SetValue on a struct T changes that
            // one boxed copy; it is unboxed back into _obj at the end. Setting fields on _obj
            // directly would only change temporary copies.
            _obj = new T();
            object _newObj = _obj;
            System.Reflection.FieldInfo[] fs = _newObj.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.FieldInfo f in fs)
            {
                // Public instance fields marked [NonSerialized] are skipped.
                if (f.IsNotSerialized){ continue;}

                // A missing key always logs a warning, even with _allowError set. A null value or
                // a failed conversion logs an error only when _allowError is false. In every case
                // the member keeps its default.
                if (!_table.Contains(f.Name))
                {
                    Debug.LogWarning("data does not contains this value:" + f.Name);
                    continue;
                }
                    
                object _value = _table[f.Name];
                if (_value == null)
                {
                    if (!_allowError){ Debug.LogError("this value is NULL:" + f.Name);}
                    continue;
                }
                try
                {
                    // Convert.ChangeType converts between IConvertible types, e.g. a long in the
                    // table can fill an int field; a value that cannot be converted throws and is
                    // caught below.
                    object _converted = Convert.ChangeType(_value, f.FieldType);
                    f.SetValue(_newObj, _converted);
                }
                catch (Exception e)
                {
                    if (!_allowError){Debug.LogError("get value:" + f.Name + " exception" + e);}
                    continue;
                }           
            }
            // With _onlyField false, public instance properties are filled by the same rules. A
            // property without a setter throws inside the try and is reported like a failed
            // conversion.
            if (!_onlyField)
            {
                System.Reflection.PropertyInfo[] ps = _newObj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                foreach (System.Reflection.PropertyInfo p in ps)
                {
                    if (!_table.Contains(p.Name))
                    {
                        Debug.LogWarning("data does not contains this value:" + p.Name);
                        continue;
                    }
                    object _value = _table[p.Name];
                    if (_value == null)
                    {
                        if (!_allowError){Debug.LogError("this value is NULL:" + p.Name);}
                        continue;
                    }

                    try
                    {
                        object _converted = Convert.ChangeType(_value, p.PropertyType);
                        p.SetValue(_newObj, _converted, null);
                    }
                    catch (Exception e)
                    {
                        if (!_allowError){Debug.LogError("get value:" + p.Name + " exception" + e);}
                        continue;
                    }           
                }
            }
            _obj = (T)_newObj;
        }
        //----------------------------------------------

        public static object RawDeserializeEx(byte[] rawdatas, Type anytype)
        {
            int rawsize = Marshal.SizeOf(anytype);
            // Returns null when the buffer is shorter than the marshaled size of anytype; extra
            // trailing bytes are ignored.
            if (rawsize > rawdatas.Length)
                return null;
            // The array is pinned so the garbage collector cannot move it while Marshal reads from
            // its address.
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            IntPtr buffer = handle.AddrOfPinnedObject();
            object retobj = Marshal.PtrToStructure(buffer, anytype);
            handle.Free();
            return retobj;
        }

        /// <summary>
        /// Serialize an object into an byte array
        /// </summary>
        public static byte[] RawSerializeEx(object anything)
        {
            // The byte array is sized to the object's marshaled size, and the struct is copied
            // into it while the array is pinned.
            int rawsize = Marshal.SizeOf(anything);
            byte[] rawdatas = new byte[rawsize];
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            IntPtr buffer = handle.AddrOfPinnedObject();
            Marshal.StructureToPtr(anything, buffer, false);
            handle.Free();
            return rawdatas;
        }

        public static byte[] ConvertAudioClipToBytes(AudioClip clip)
        {
            // GetData fills samples × channels floats, interleaved by channel. Each sample is
            // scaled by short.MaxValue and truncated, e.g. 0.5 becomes 16383. BlockCopy then
            // writes the shorts as 2 bytes each, in the platform's byte order.
            float[] floatArray = new float[clip.samples * clip.channels];
            clip.GetData(floatArray, 0);
            short[] intData = new short[floatArray.Length];
            byte[] bytesData = new byte[floatArray.Length * 2];
            for (int i = 0; i < floatArray.Length; i++)
            {
                intData[i] = (short)(floatArray[i] * short.MaxValue);
            }
            Buffer.BlockCopy(intData, 0, bytesData, 0, bytesData.Length);

            return bytesData;
        }

        public static DesT[] ConvertToArray<SrcT,DesT>(SrcT[] srcArr, Func<SrcT, DesT> convertFunc)
        {
            // Null or empty input, or a null converter, returns null rather than an empty array;
            // ConvertToList follows the same rule.
            if (srcArr == null || srcArr.Length == 0 || convertFunc == null){ return null;}
            DesT[] desArr = new DesT[srcArr.Length];
            for (int i = 0; i < srcArr.Length; i++)
            {
                desArr[i] = convertFunc(srcArr[i]);
            }
            return desArr;
        }

        public static System.Collections.Generic.List<DesT> ConvertToList<SrcT, DesT>(System.Collections.Generic.List<SrcT> srcList, Func<SrcT, DesT> convertFunc)
        {
            if (srcList == null || srcList.Count == 0 || convertFunc == null) { return null; }
            System.Collections.Generic.List<DesT> desList = new System.Collections.Generic.List<DesT>();
            for (int i = 0; i < srcList.Count; i++)
            {
                desList.Add(convertFunc(srcList[i]));
            }
            return desList;
        }
    }
}
