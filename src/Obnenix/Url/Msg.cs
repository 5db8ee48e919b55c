/*
 * Carries a command in both directions: cmd and subcmd name it, val holds the payload, err and
 * errmsg the result, and userid, ck and passwd the session values; ToJsonString and
 * CreateFromJsonString convert it through JsonSerializer.
 */
using System.Collections;
using System.Reflection;
using Obnenix.Utils;


namespace Obnenix.Url
{
	/// <summary>
	/// message class.
	/// </summary>
	public class Msg
	{
		public int err;
		public string cmd;
		public string subcmd;
		public Hashtable val;
		public string errmsg;
		public string passwd;
		public string userid;
		public string ck;

		public Msg()
		{
			// Every string starts empty and val starts as an empty table, so toLogString can call
			// GetType on each field of a freshly built message.
			cmd = string.Empty;
			subcmd = string.Empty;
			userid = string.Empty;
			errmsg = string.Empty;
			passwd = string.Empty;
			ck = string.Empty;
			val = new Hashtable();
		}

		public static Msg Create(string _cmd, string _subcmd)
		{
			// The initializer runs after the constructor, so the other fields keep their empty
			// defaults.
			return new Msg(){cmd = _cmd, subcmd = _subcmd};
		}

		public string ToJsonString()
		{
			return JsonSerializer.Encode(this);
		}

		public static Msg CreateFromJsonString(string _jstr)
		{
			return JsonSerializer.Decode<Msg>(_jstr);
		}

		public string toLogString()
		{
			string toLogStr = "MSG:";
			// Output looks like MSG:err:0;cmd:a;...;val:{k:1,list:[1,2,],}; with fields in
			// reflection order and trailing commas kept.
			FieldInfo[] infos = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
			foreach (var item in infos)
			{
				object valueObj = item.GetValue(this);
				if(valueObj.GetType() != typeof(Hashtable))
				{
					toLogStr += item.Name + ":" + valueObj + ";";
				}
				else
				{
					Hashtable valueHash = valueObj as Hashtable;
					toLogStr += item.Name + ":{";
					foreach(string key in valueHash.Keys)
					{
						toLogStr += key;
						toLogStr += ":";
						object ob = valueHash[key];
						if(ob.GetType() != typeof(ArrayList))
						{
							toLogStr += ob;
						}
						else
						{
							toLogStr += "[";
							ArrayList al = ob as ArrayList;
							foreach(var t in al)
							{
								toLogStr += t.ToString();
								toLogStr += ",";
							}
							toLogStr += "]";
						}
						toLogStr += ",";
					}
					toLogStr += "};";
				}
			}
			return toLogStr;
		}
	}
}
