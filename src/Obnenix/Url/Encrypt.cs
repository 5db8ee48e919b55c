/*
 * Turns a string into an RSA-encrypted, percent-escaped payload: the text is cut into 38-character
 * pieces, each piece is encrypted with the embedded public key and Base64-encoded, the results go
 * into a Param XML document beside a msgcount element, and every UTF-8 byte of that XML is then
 * percent-escaped.
 */
using System;	    
using System.Text;	 
using System.Security;
using System.Security.Cryptography;
using UnityEngine;
using ICSharpCode.SharpZipLib.GZip;


namespace Obnenix.Url
{

	public static class Encrypt
	{
		static string publickey = "<RSAKeyValue><Modulus>udQvTP/W0DpcDSomqVks82VAELBhfjhWa4/S1V/yr0JJCrO+FP7W4LpPo9jbFpUwI1FHPyGt4Pq/pwUSoprsLyQNBSuMKOQ1JoL+yLxdZsvxz9rUIb/GFJYMGSiTEEy+XzLWA6L9KApscL8FrP8IbUf7G3XfUTajhO2dKScfX00=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		static int RSALENGTH = 38;
		public static string encrypt(string _data)
		{
			// Ceiling division: 100 characters give 100/38 = 2 with remainder 24, so count is 3.
			int count = 0;
			if (_data.Length % RSALENGTH == 0)
			{
				count = _data.Length / RSALENGTH;
			}
			else
			{
				count = (_data.Length / RSALENGTH) + 1;
			}
			
			
			Param p = new Param();
			p.AddPara("msgcount", count);//the count

			for (int i = 0; i < count; i++)
			{
				string msg = string.Empty;
				if (i != count - 1)
				{
					msg = _data.Substring(i * RSALENGTH, RSALENGTH);
				}
				else
				{
					// The last piece takes what is left, which for 100 characters is offsets 76 to
					// 99.
					msg = _data.Substring(i * RSALENGTH, _data.Length - (i * RSALENGTH));
				}
				p.AddPara("msg" + i, CellEncrypt(msg));
			}
			
			return UrlEncode(p.GetXml());
		}
		
		static string CellEncrypt(string _data)
		{
			RSACryptoServiceProvider r = new System.Security.Cryptography.RSACryptoServiceProvider();
			r.FromXmlString(publickey);
			
			// false selects PKCS#1 v1.5 padding rather than OAEP.
			byte[] _new = r.Encrypt(System.Text.Encoding.UTF8.GetBytes(_data), false);
			return System.Convert.ToBase64String(_new);
		}

		public static string UrlEncode (string str)
		{
			StringBuilder sb = new StringBuilder ();
			byte[] byStr = System.Text.Encoding.UTF8.GetBytes (str);
			for (int i=0; i<byStr.Length; i++) {
				// Hex digits come out lower case: '<' (byte 0x3C) becomes %3c.
				sb.Append ("%" + Convert.ToString (byStr [i], 16));
			}
			
			return (sb.ToString ());
		}
	}
}
