/*
 * Collects tagged log messages. Three static entry points create one shared ObnenixLog component
 * on first use and pass each message to addLogObject with a type code: 0 for info, 1 for error and
 * 2 for warning. Every message is echoed to the Unity console when that is enabled. Messages that
 * pass the level threshold are also kept as colored entries in a small buffer that holds only the
 * newest few.
 */
using UnityEngine;
using System.Collections;
using Obnenix.Utils;
using Obnenix.Core;
using Obnenix.Global;

namespace Obnenix.Lib
{
	public class ObnenixLog : MonoBehaviour
	{
		/// <summary>
		/// Threshold for the in-memory buffer only: a message is kept when its level is at least
		/// this value, so the default 0 keeps every level, while the console echo ignores it.
		/// </summary>
		public int m_enableLogLevel = 0;

		
		/// <summary>
		/// Obnenix levels 4 to 6 sit above game levels 1 to 3, so a threshold of 4 keeps only
		/// Obnenix entries in the buffer.
		/// </summary>
		public const int Level_Obnenix_Base = 6;
		public const int Level_Obnenix_Object = 5;
		public const int Level_Obnenix_Layer = 4;
		
		public const int Level_Game_Base = 3;
		public const int Level_Game_Object = 2;
		public const int Level_Game_Layer = 1;
		
		ArrayList contents = new ArrayList( 5 );
		
		public bool m_enableGameLog = true;
		public bool m_enableUnityLog = true;

		const int MAXLOGCOUNT = 5;
		
		protected static ObnenixLog s_pacalog = null;


		//
		// Log
		//
		public static void Log( string _tag, int _level, object _content )
		{            
            // The first call of any of the three entry points creates the shared component under
            // the GlobalData transform; later calls reuse it.
            if ( s_pacalog == null)
            {
                s_pacalog = ObnenixUtils.CreateBindingGameObject<ObnenixLog>( "LogSystem",  GlobalData.GetOne().transform );
            }

           
			s_pacalog._Log( 0, _tag, _level, _content );
		}
				
		public static void LogError( string _tag, int _level, object _content )
		{
            if (s_pacalog == null)
            {
                s_pacalog = ObnenixUtils.CreateBindingGameObject<ObnenixLog>("LogSystem", GlobalData.GetOne().transform);
            }

            s_pacalog._Log( 1, _tag, _level, _content );
		}
		
		public static void LogWarning( string _tag, int _level, object _content )
		{
            if (s_pacalog == null)
            {
                s_pacalog = ObnenixUtils.CreateBindingGameObject<ObnenixLog>("LogSystem", GlobalData.GetOne().transform);
            }

            s_pacalog._Log( 2, _tag, _level, _content );
		}

		public void _Log( int _type, string _tag, int _level, object _content )
		{
			addLogObject( _type, _tag, _level, _content );		
		}
		
		private void addLogObject( int _type, string _tag, int _level, object _content )
		{				
			if( m_enableUnityLog )
			{
				switch( _type )
				{
				case 0:
					Debug.Log( "[" + _tag + "]" + _content );
					break;
				case 1:
					Debug.LogError( "[" + _tag + "]" + _content );
					break;
				case 2:
					Debug.LogWarning( "[" + _tag + "]" + _content );
					break;
				}
			}
			
			if( _level >= m_enableLogLevel && m_enableGameLog )
			{
				
				Color color = Color.white;
				
				switch( _type )
				{
				case 0:
					color = Color.white;
					break;
				case 1:
					color = Color.red;
					break;
				case 2:
					color = Color.yellow;
					break;
				}
				
				LogObject item;
				
				item = new LogObject();
				
				item.tag = _tag;
				
				item.content = _content;
				
				item.contentColor = color;
				
				
				// The prefix follows from the color, which came from the type code; an unknown
				// type code stays white and gets no prefix.
				if( color == Color.yellow )
				{
					item.content = "[warning]"+_content;
				}
				
				if( color == Color.red )
				{
					item.content = "[error]"+_content;
				}
				
				// Drops the oldest entries until fewer than MAXLOGCOUNT remain, so after the Add
				// the buffer holds at most five; with five stored, the first goes and the new
				// entry becomes the fifth.
				while( true )
				{
					//control log size
					if( contents.Count  >= ObnenixLog.MAXLOGCOUNT ) 
					{
						contents.RemoveAt(0);
					}
					else
					{
						break;
					}
				}
				contents.Add( item );
			}
		}
		
		
		//
		// unity functions
		//
		void Start () {
		}
		
		
		void OnGUI()
		{
		}
		

		//
		//struct
		//
		private struct LogObject
		{
			public string tag;
			public object content;
			public Color contentColor;
		};
		
	}

} // namespace
