/*
 * Holds a string inside a UnityEngine.Object subclass; Create stores the text, which Content
 * returns read-only.
 */
using UnityEngine;
using System;

using Obnenix.Global;
using Obnenix.Utils;

namespace Obnenix.Lib
{
	public class StringObject : UnityEngine.Object
	{
		protected string textStr = string.Empty;
		public string Content{get{return textStr;}}
		public static StringObject Create(string _text)
		{
			StringObject _obj = new StringObject();
			_obj.textStr = _text;
			return _obj;
		}
	}
}
