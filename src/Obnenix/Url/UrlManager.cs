/*
 * Holds a table of command descriptors in a ScriptableObject asset and looks entries up by
 * interface name and sub-name through a lazily loaded shared instance.
 */
using UnityEngine;
using System;

namespace Obnenix.Url
{
    [Serializable]
    public class CMD
    {
        /// <summary>
        /// 接口名
        /// </summary>
        public String name;

        /// <summary>
        ///  子接口名
        /// </summary>
        public String subname;

        /// <summary>
        /// 需不需要Check
        /// </summary>
        public bool needCK;

        /// <summary>
        /// 需要加密
        /// </summary>
        public bool encrypt;

        /// <summary>
        /// 描述
        /// </summary>
        public String desc;        

    }

    public class CMDManager : ScriptableObject
    {
        public CMD[] CMDList;


        protected static CMDManager s_manager = null;

        public static CMDManager sharedManager()
        {
            if(s_manager == null)
            {
                // The asset is loaded once from Resources under the name "CMDManage". If it is
                // missing, the field stays null and every call tries the load again.
                s_manager = Resources.Load("CMDManage", typeof(CMDManager)) as CMDManager;
            }
            return s_manager;
        }
        public CMD getCMD(string _name, string _subName)
        {
            // Linear scan that returns the first entry matching both names exactly, or null when
            // none does.
            foreach (CMD li in CMDList)
            {
                if ((li.name == _name) && (li.subname == _subName))
                {
                    return li;
                }
            }
            return null;
        }
    }
}
