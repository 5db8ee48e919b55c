using UnityEngine;
using System;
using HTTP;
using System.Runtime.InteropServices;
using Obnenix;

namespace Obnenix.Url
{
	/// <summary>
	/// class Connection.
	/// </summary>
	public class Connection
	{
		public delegate void ReceiveCallBack(Msg _msg);
		public delegate void SendCallBack(Msg _msg);
		public SendCallBack m_sendCallBack;
		public ReceiveCallBack m_receiveCallBack;
		/// <summary>
		/// Shared instance, created on first GetConnection and used by ReConnect and ServerConnect.
		/// </summary>
		private static Connection s_urlconnection = null;
		/// <summary>
		/// Upper bound on ServerConnect attempts in ReConnect.
		/// </summary>
		private const int MAXCONNECTTIMES = 5;
		public string serveraddress = string.Empty;
		public string userid = string.Empty;
		public string username = string.Empty;
		public string password = string.Empty;
		/// <summary>
		/// Session token; SendCK and SendCKAsync copy it and userid into every outgoing message.
		/// </summary>
		public string ck = string.Empty;

		/// <summary>
		/// Copied into every request built by Send and SendAsync.
		/// </summary>
		public int TimeOut = 60;
		/// <summary>
		/// While true, Send and SendAsync post nothing; ReConnect clears it.
		/// </summary>
		public bool isConnectFailed = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="Connection"/> class.
		/// </summary>
		public Connection()
		{

		}

		/// <summary>
		/// Determines whether this instance is connected.
		/// </summary>
		/// <returns><c>true</c> if this instance is connected; otherwise, <c>false</c>.</returns>
		[DllImport("wininet.dll")]
		private extern static bool InternetGetConnectedState(int Description,int ReservedValue);
		/// <summary>
		/// Relies on wininet.dll, so it can only resolve on Windows.
		/// </summary>
		public static bool IsConnected()
		{
			if(InternetGetConnectedState(0,0))
				return true;
			else
				return false;
		}
		/// <summary>
		/// Gets the connection.
		/// </summary>
		/// <returns>The connection.</returns>
		public static Connection GetConnection()
		{
			if (s_urlconnection == null)
			{
				// ServerConnect writes through s_urlconnection, so the instance must be assigned
				// before that call.
				s_urlconnection = new Connection();
				ServerConnect();
				// Lets System.Net open up to 200 simultaneous connections per host.
				System.Net.ServicePointManager.DefaultConnectionLimit = 200;
			}

			return s_urlconnection;
		}

		/// <summary>
		/// Reconnects to the server.
		/// </summary>
		/// <returns><c>true</c>, if reconnected, <c>false</c> otherwise.</returns>
		public bool ReConnect()
		{
			if (s_urlconnection == null)
				return false;
			
			s_urlconnection.isConnectFailed = false;

			int times = 0;
			// ServerConnect fails (-1) only while the configuration has no server address.
			while(ServerConnect() != 0)
			{
				times++;
				if (times >= MAXCONNECTTIMES)
					return false;
			}

			return true;

		}

		/// <summary>
		/// Sets the server address from the configuration.
		/// </summary>
		/// <returns>0 on success, -1 without a configured server address.</returns>
		public static int ServerConnect()
		{
			string[] addresses = Global.GlobalData.GetOne().getServerAddress();
			if(addresses == null || (addresses!=null && addresses.Length<=0))
			{
				Debug.Log("No Config server address!!!");
				return -1;
			}
			// Only the first configured address is used.
			s_urlconnection.serveraddress = addresses[0];
			Lib.ObnenixLog.Log("HTTP", (int)Lib.OBNENIX_PRIORITY.OBNENIX_PRIORITY_DEBUG, "current server address: " + s_urlconnection.serveraddress);
			return 0;
		}

		/// <summary>
		/// Send the specified _msg.
		/// </summary>
		/// <param name="_msg">Message.</param>
		public Msg Send(Msg _msg, bool _encrypt = false)
		{
			return Send(serveraddress, _msg, _encrypt);
		}

		/// <summary>
		/// Send the specified _address and _msg.
		/// </summary>
		/// <param name="_address">Address.</param>
		/// <param name="_msg">Message.</param>
		public Msg Send(string _address, Msg _msg, bool _encrypt = false)
		{
			if(m_sendCallBack != null)
			{
				// Callbacks are sent to the main thread because Send may run on a worker thread,
				// and Unity APIs belong on the main thread.
				Utils.ObnenixThread.DispatchToMainThread(()=>
					{
						m_sendCallBack(_msg);
					});
			}
			Msg rtmsg = null;
			if (!isConnectFailed)
			{
				// Blocking sends on one instance are serialized, so at most one is in flight at a
				// time.
				lock (this)
				{
					string serializedString = _msg.ToJsonString();
					Debug.Log("current Server Address:" + _address);
					Debug.Log("current Send Para:" + serializedString);
					// Encryption comes after logging, so the log shows the plain JSON.
					if (_encrypt)
					{
						serializedString = Encrypt.encrypt(serializedString);
					}
					// The body is one form field named input, form-encoded (Encrypt.encrypt's output is
					// percent-escaped already).
					string content = "input=" + (_encrypt ? serializedString : System.Net.WebUtility.UrlEncode(serializedString));
					byte[] data = System.Text.Encoding.UTF8.GetBytes(content);


					Request request = new Request("POST", _address);
					request.headers.Add("Content-Type", "application/x-www-form-urlencoded");
					request.bytes = data;
					request.timeout = TimeOut;
					request.Send();
					// The calling thread waits here until the request completes or fails.
					while (!request.isDone)
					{
					}

					if (request.exception == null)
					{
						Response response = request.response;
						string result = System.Text.Encoding.UTF8.GetString(response.Bytes);
						Debug.Log("current return :" + result);

						rtmsg = Msg.CreateFromJsonString(result);
					}
					else
					{
						// A transport failure becomes a reply with err -999 that keeps the
						// request's cmd and subcmd, so callers can tell which request failed.
						rtmsg = new Msg();
						rtmsg.cmd = _msg.cmd;
						rtmsg.subcmd = _msg.subcmd;
						rtmsg.err = -999;
						rtmsg.errmsg = request.exception.Message;
						Debug.Log(request.exception);
					}
				}
			}
			else
			{
				// rtmsg stays null, and the receive callback below still gets null.
				Debug.Log("connect failed!!!");
			}
			if(m_receiveCallBack != null)
			{
					Utils.ObnenixThread.DispatchToMainThread(()=>
					{
						m_receiveCallBack(rtmsg);
					});
			}
			return rtmsg;
		}

		public void SendAsync(Msg _msg, Action<Msg> _callBack, bool _encrypt = false)
		{
			SendAsync(serveraddress, _msg, _callBack, _encrypt);
		}

		public void SendAsync(string _address, Msg _msg, Action<Msg> _callBack, bool _encrypt = false)
		{

			// Unlike Send, the async path invokes callbacks on the current thread without
			// dispatching.
			if (m_sendCallBack != null)
			{
					m_sendCallBack(_msg);
			}
			if (!isConnectFailed)
			{
				string serializedString = _msg.ToJsonString ();
				Debug.Log ("[" + Utils.ObnenixUtils.ConvertDateTimeInt (DateTime.Now) + "] current Send Para:" + serializedString);
				if (_encrypt) {
					serializedString = Encrypt.encrypt (serializedString);
				}
				string content = "input=" + (_encrypt ? serializedString : System.Net.WebUtility.UrlEncode (serializedString));
				byte[] data = System.Text.Encoding.UTF8.GetBytes (content);

				Request request = new Request ("POST", _address);
				request.headers.Add ("Content-Type", "application/x-www-form-urlencoded");
				request.bytes = data;
				request.timeout = TimeOut;
				// The callback and the original message travel with the request, so one Connection
				// can serve many concurrent async sends.
				request.userInfo = _callBack;
				request.userInfo0 = _msg;
				request.Send (ResponseHandle);

			}
			else
			{
				Debug.Log("connect failed!!!");
			}
		}

		/// <summary>
		/// On failure, or a reply that is not a message, the caller's callback and m_receiveCallBack get a
		/// -999 message.
		/// </summary>
		void ResponseHandle(Request req)
		{
			Msg rtmsg = new Msg ();
			if (req.exception == null) {
				Response response = req.response;
				string result = System.Text.Encoding.UTF8.GetString (response.Bytes);
				Debug.Log ("[" + Utils.ObnenixUtils.ConvertDateTimeInt (DateTime.Now) + "]current return :" + result);

				rtmsg = Msg.CreateFromJsonString (result);
			}
			// A reply that is not a Msg (an error page, say) fails as a transport error does.
			if (req.exception != null || rtmsg == null) {
				Msg sendingMsg = req.userInfo0 as Msg;
				Debug.Log (req.exception);
				rtmsg = new Msg ();
				rtmsg.cmd = sendingMsg.cmd;
				rtmsg.subcmd = sendingMsg.subcmd;
				rtmsg.err = -999;
				rtmsg.errmsg = req.exception != null ? req.exception.Message : "the reply is not a message";
			}
			Action<Msg> cb = req.userInfo as Action<Msg>;
			cb (rtmsg);
			if(m_receiveCallBack != null)
			{
					m_receiveCallBack(rtmsg);
			}
		}

		/// <summary>
		/// Sends the CK.
		/// </summary>
		/// <returns>The CK.</returns>
		/// <param name="_msg">Message.</param>
		public Msg SendCK(Msg _msg, bool _encrypt = false)
		{
			return SendCK(serveraddress, _msg, _encrypt);
		}

		public Msg SendCK(string _address, Msg _msg, bool _encrypt = false)
		{
			// Without a logged-in userid nothing is sent and an err -1 message is returned.
			if (String.IsNullOrEmpty(userid))
			{
				return (new Msg(){err = -1, errmsg="Please login"});
			}
			_msg.userid = userid;
			_msg.ck = ck;
			Msg rtMsg = Send(_address, _msg, _encrypt);
			if(rtMsg == null)
			{
				Debug.Log("nullllll!!");
				return (new Msg(){err = -1, errmsg="Connect error!"});
			}
			else
			{
				// On err 999 RefreshCK is tried up to six times (tryck 5 down to -1) and the
				// message is resent once.
				if(rtMsg.err == 999)
				{
					int tryck = 5;
					while(RefreshCK() != Error.ER_OK)
					{
						tryck--;
						if(tryck<0)
							break;

					}
					// Reload ck, since RefreshCK may have replaced it.
					_msg.ck = ck;
					rtMsg = Send(_address, _msg, _encrypt);
				}
				return rtMsg;
			}

		}

		public void SendCKAsync(Msg _msg, Action<Msg> _callBack, bool _encrypt = false)
		{
			SendCKAsync(serveraddress, _msg, _callBack, _encrypt);
		}

		/// <summary>
		/// No 999 refresh-and-resend on the async path.
		/// </summary>
		public void SendCKAsync(string _address, Msg _msg, Action<Msg> _callBack, bool _encrypt = false)
		{
			if (String.IsNullOrEmpty(userid))
			{
				Debug.Log("userid is empty!!");
				Msg msg = new Msg();
				msg.err = -1; 
				msg.errmsg = "Please login";
				// The callback fires synchronously, before SendCKAsync returns.
				_callBack(msg);
				return;
			}
			_msg.userid = userid;
			_msg.ck = ck;
			SendAsync(_address, _msg, _callBack, _encrypt);
		}

		/// <summary>
		/// Refreshs the CK.
		/// </summary>
		/// <returns>The CK.</returns>
		public int RefreshCK()
		{
				return Error.ER_OK;
		}

		/// <summary>
		/// Sets the user info.
		/// </summary>
		/// <param name="_userid">Userid.</param>
		/// <param name="_username">Username.</param>
		/// <param name="_password">Password.</param>
		/// <param name="_ck">Ck.</param>
		public void setUserInfo(string _userid, string _username, string _password, string _ck)
		{
			userid = _userid;
			username = _username;
			password = _password;
			ck = _ck;
		}

		/// <summary>
		/// Sets the server address.
		/// </summary>
		/// <param name="_serverAddress">Server address.</param>
		public void setServerAddress(string _serverAddress)
		{
			serveraddress = _serverAddress;
		}
	}

}
