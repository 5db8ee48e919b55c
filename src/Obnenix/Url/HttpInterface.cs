/*
 * Runs one command request per call and exposes the reply. PrepareParam builds the outgoing Msg
 * and looks up the server address and CMD entry on the main thread. BaseSend (blocking) or
 * SendAsyn (callback) then routes through Connection's Send or SendCK according to the CMD's
 * needCK flag. Either path stores the reply in returnValue and clears sendMsg, so PrepareParam
 * must be called again before each send. The getters all read returnValue.val, and an async reply
 * also goes to HandleReceivedData and to the callback registered under the command's subname.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Obnenix.Lib;
using Obnenix.Utils;


namespace Obnenix.Url
{
	public class HttpInterface
	{
		protected string serverAddress;
		protected CMD m_cmd;
		protected Msg sendMsg;
		protected Msg returnValue;
		protected bool isDone;
		/// <summary>
		/// Keyed by m_cmd.subname at registration but looked up by the reply's subcmd in AsynDo, so
		/// a callback fires only when those two strings match.
		/// </summary>
		protected Dictionary<string, Action<object>> asynCallBacks = new Dictionary<string, Action<object>>();
		public HttpInterface()
		{

		}

		public int ErrorCode
		{
			get
			{
				if (returnValue == null)
				{
					Debug.LogError("No valid data!!!");
					return -1;
				}
				return returnValue.err;
			}
		}

		public string ErrorMessage
		{
			get
			{
				if (returnValue == null)
				{
					Debug.LogError("No valid data!!!");
					return string.Empty;
				}
				return returnValue.errmsg;
			}
		}

		public void PrepareParam(string _cmd, string _subcmd, Hashtable _val)
		{
			sendMsg = new Msg();
			sendMsg.cmd = _cmd;
			sendMsg.subcmd = _subcmd;
			sendMsg.val = _val;
			// Both lookups run through the main-thread dispatcher and their results are cast back;
			// a missing CMD is only logged here.
			serverAddress = (string)ObnenixThread.DispatchToMainThreadReturn(()=>
			{
				return Connection.GetConnection().serveraddress;
			});
			m_cmd = (CMD)ObnenixThread.DispatchToMainThreadReturn(()=>
			{
				return CMDManager.sharedManager().getCMD(sendMsg.cmd, sendMsg.subcmd);
			});
			if (m_cmd == null)
			{
				Debug.LogError("You must define this cmd in the manage file!!!  cmd:" + sendMsg.cmd + "." + sendMsg.subcmd);
			}
		}

		/// <summary>
		/// Blocks until Connection returns; returnValue keeps the reply for the getters, and
		/// sendMsg is nulled so a repeated send without PrepareParam is rejected.
		/// </summary>
		protected Msg BaseSend()
		{
			isDone = false;
			if (sendMsg == null)
			{
				Debug.LogError("Please prepare param to send!!!");
				return null;
			}
			if (! m_cmd.needCK)
			{
				returnValue = Connection.GetConnection().Send(serverAddress, sendMsg, m_cmd.encrypt);
			}
			else
			{
				returnValue = Connection.GetConnection().SendCK(serverAddress, sendMsg, m_cmd.encrypt);
			}
			sendMsg = null;
			isDone = true;
			if (returnValue == null)
			{
				Debug.Log("Send data return error!!!");
				return null;
			}

			return returnValue;

		}

		/// <summary>
		/// Returns -1 when nothing was prepared or no reply came back, otherwise the server's err
		/// value.
		/// </summary>
		public int Send()
		{
			Msg _msg = BaseSend();
			if (_msg == null)
			{
				return -1;
			}
			return _msg.err;

		}

		public object SendReturnValue(string _name)
		{
			// BaseSend's result is ignored; the value is read from returnValue, which an early
			// return in BaseSend leaves unchanged.
			BaseSend();
			return getValue(_name);

		}

		public T SendReturnData<T>(string _name) where T : new()
		{
			BaseSend();
			return getData<T>(_name);
		}

		public T[] SendReturnDataArray<T>(string _name) where T : new()
		{
			BaseSend();
			return getDataArray<T>(_name);
		}


		public void SendAsyn(Action<object> _callback)
		{
			isDone = false;
			if (sendMsg == null)
			{
				Debug.LogError("Please prepare param to send!!!");
				return ;
			}
			if (_callback != null)
			{
				// Only one pending callback per key: a second registration is logged and the new
				// callback is dropped, while the first one stays.
				if (asynCallBacks.ContainsKey(m_cmd.subname))
					Debug.LogError("An element with the same key " + m_cmd.subname + " already exists in the dictionary.");
				else
					asynCallBacks.Add(m_cmd.subname, _callback);
			}

			if (! m_cmd.needCK)
			{
				Connection.GetConnection().SendAsync(serverAddress, sendMsg, AsynDo, m_cmd.encrypt);
			}
			else
			{
				Connection.GetConnection().SendCKAsync(serverAddress, sendMsg, AsynDo, m_cmd.encrypt);
			}

		}

		void AsynDo(Msg _msg)
		{
			returnValue = _msg;
			sendMsg = null;
			isDone = true;
			if (returnValue == null)
			{
				Debug.Log("Send data return error!!!");
				return ;
			}
			int err = returnValue.err;
			// A reply with err 200 and a userid updates the shared connection's credentials, which
			// SendCK then attaches to later messages; the username is cleared.
			if( err == 200 && ! string.IsNullOrEmpty(returnValue.userid))
			{
				Connection.GetConnection().setUserInfo(returnValue.userid, string.Empty, returnValue.passwd, returnValue.ck);
			}

			// Hashtable.Clone is shallow, so nested tables in the clone are the same objects as in
			// returnValue.
			object valueClone = returnValue.val.Clone();
			HandleReceivedData(returnValue.cmd, returnValue.subcmd, err, valueClone);
			string subcmd = returnValue.subcmd;
			if (asynCallBacks.ContainsKey(subcmd))
			{
				Action<object> cb = asynCallBacks[subcmd];
				// Removed before the call so the key is free again; the callback receives the err
				// code boxed as object, not the message.
				asynCallBacks.Remove(subcmd);
				cb(err);
			}
			return ;            
		}

		protected virtual void HandleReceivedData(string _cmd, string _subcmd, int _ret, object value_clone)
		{
		}

		public bool containsValue(string _name)
		{
			return returnValue.val.ContainsKey(_name);
		}

		public Hashtable getValues()
		{
			if (returnValue == null)
			{
				Debug.LogError("No valid data!!!");
				return null;
			}
			return returnValue.val;
		}

		public object getValue(string _name)
		{
			if (returnValue == null)
			{
				Debug.LogError("No valid data!!!");
				return null;
			}
			if(! containsValue(_name))
			{
				Debug.LogError("this value not found!!! :" + _name);
				return null;
			}
			return returnValue.val[_name];
		}

		public int getIntValue(string _name)
		{
			return Convert.ToInt32(getValue(_name));
		}

		public string getStringValue(string _name)
		{
			return Convert.ToString(getValue(_name));
		}

		public bool getBoolValue(string _name)
		{
			return Convert.ToBoolean(getValue(_name));
		}

		public float getFloatValue(string _name)
		{
			return Convert.ToSingle(getValue(_name));
		}

		public T getData<T>(string _name) where T:new() 
		{
			object obj = getValue(_name);
			if (obj == null)
			{
				return default(T);
			}
			return CreateFrom<T>(obj as Hashtable);
		}

		/// <summary>
		/// Expects a table keyed by string indices read from 0 to Count-1: {"0":5,"1":7} gives [5,
		/// 7].
		/// </summary>
		public object[] getValueArray(string _name)
		{
			object obj = getValue(_name);
			if(obj == null)
				return null;
			Hashtable hb = obj as Hashtable;
			ArrayList al = new ArrayList();
			for(int i=0;i<hb.Count;i++)
			{
				al.Add(hb[i.ToString()]);
			}
			return al.ToArray(typeof(object)) as object[];
		}

		public int[] getIntArray<T>(string _name)
		{
			object[] arr = getValueArray(_name);
			if(arr == null)
				return null;
			ArrayList al = new ArrayList();
			for(int i=0;i<arr.Length;i++)
			{
				al.Add(Convert.ToInt32(arr[i]));

			}
			return al.ToArray(typeof(int)) as int[];
		}

		public string[] getStringArray<T>(string _name)
		{
			object[] arr = getValueArray(_name);
			if(arr == null)
				return null;
			ArrayList al = new ArrayList();
			for(int i=0;i<arr.Length;i++)
			{
				al.Add(Convert.ToString(arr[i]));
				
			}
			return al.ToArray(typeof(string)) as string[];
		}

		public T[] getDataArray<T>(string _name) where T : new()
		{
			object[] arr = getValueArray(_name);
			if(arr == null)
				return null;
			ArrayList al = new ArrayList();
			for(int i=0;i<arr.Length;i++)
			{
				al.Add(CreateFrom<T>(arr[i] as Hashtable));

			}
			return al.ToArray(typeof(T)) as T[];
		}

		/// <summary>
		/// Builds a default T, then fills it from the table through
		/// ObnenixUtils.setValueByHashtable; _onlyField is passed through.
		/// </summary>
		public T CreateFrom<T>(Hashtable _table, bool _onlyField = false) where T : new()
		{
			T res = new T();
				ObnenixUtils.setValueByHashtable<T>(out res, _table, false, _onlyField);
			
			return res;
		}
		
	}

}
