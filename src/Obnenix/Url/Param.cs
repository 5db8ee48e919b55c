using System.Collections;
using UnityEngine;

namespace Obnenix.Url {

/// <summary>
/// Flat name/value list rendered as XML or as a form query string.
/// </summary>
public class Param {

	public const int CMD_TEST = -999;

	public int cmd = CMD_TEST;
	
	public Hashtable m_paralist = new Hashtable();

	public Param()
	{
		Debug.Log("this is init of the inputpara");
	}
	
	public Param( string _cmd )
	{
		AddPara( "cmd",_cmd );
	}
	
	/// <summary>
    /// 制作数据包，加入数据字段
    /// </summary>
    /// <param name="_fieldname"></param>
    /// <param name="_value"></param>
    /// <returns></returns>
	public int AddPara( string _fieldname,string _value )
	{
		// Hashtable.Add throws on a duplicate name; SetPara replaces instead.
		m_paralist.Add( _fieldname,_value );
		return 0;
	}
	
	/// <summary>
    /// 制作数据包，加入数据字段
    /// </summary>
    /// <param name="_fieldname"></param>
    /// <param name="_value"></param>
    /// <returns></returns>
	public int AddPara( string _fieldname,int _value )
	{
		m_paralist.Add( _fieldname,_value );
		return 0;
	}
	
	/// <summary>
    /// 制作数据包，设置数据
    /// </summary>
    /// <param name="_fieldname"></param>
    /// <param name="_value"></param>
    /// <returns></returns>
	public int SetPara( string _fieldname,string _value )
	{
		if( m_paralist.ContainsKey( _fieldname) )
		{
			m_paralist.Remove( _fieldname );	
		}
		m_paralist.Add( _fieldname,_value );
		return 0;
	}
	
	public string GetXml()
	{
		string _ret = string.Empty;
		
		_ret = "<para>";
		
		// Hashtable enumeration does not follow insertion order, so elements may appear in any
		// order.
		foreach ( DictionaryEntry item in m_paralist )
		{
			_ret = _ret + "<" + item.Key + ">";
			_ret = _ret + item.Value;
			_ret = _ret + "</" + item.Key + ">";
		}
		
		_ret = _ret+"</para>";
		return _ret;
	}
	
	public string GetPostData()
	{
		string _ret = string.Empty;
		foreach ( DictionaryEntry item in m_paralist )
		{
			_ret = _ret +  System.Net.WebUtility.UrlEncode( item.Key + "" ) + "=" + System.Net.WebUtility.UrlEncode( item.Value + "" ) + "&";
		}
		// Drops the trailing &. Example: a=1 and b=2 give a=1&b=2, in enumeration order; names and
		// values are form-encoded (a value "x&y z" goes as x%26y+z).
		return _ret.Substring(0, _ret.Length - 1);
	}
	
}

}
