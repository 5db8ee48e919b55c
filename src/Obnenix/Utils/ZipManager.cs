/*
 * Extracts a zip archive into a folder with SharpZipLib, through a lazily created singleton. UnZip
 * reads the entries one by one, creates directories as their paths appear and copies each file in
 * 2048-byte chunks. Each entry path goes through ResolveEntryPath, which checks it against the
 * normalized target directory from GetBaseDirectory before anything is created or written. Any
 * error is logged and thrown again to the caller, so extraction can stop part way with earlier
 * entries already on disk.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace Obnenix.Utils
{
    public class ZipManager
    {
        private ZipManager() { }
        private static ZipManager m_instance = null;

        public static ZipManager Instance()
        {
            if (m_instance == null)
            {
                m_instance = new ZipManager();
            }

            return m_instance;
        }

        public void UnZip(string file, string dir)
        {
            Debug.Log("~~~~~~~~~~~~UnZip src~~~~~~~~~~~~~ " + file);
            Debug.Log("~~~~~~~~~~~~UnZip dir~~~~~~~~~~~~~ " + dir);

            try
            {
                if(!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                string baseDir = GetBaseDirectory(dir);

                //通过using语句定义一个代码范围，在此范围结束时处理对象. 未完成解压，就拷的目录，导致拷贝失败
                using (ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(file)))
                {
                    ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                    int size = 2048;
                    byte[] data = new byte[2048];
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);
                        // The entry's directory part is created first, because File.Create below
                        // fails if the folder does not exist yet. An entry ending in a separator
                        // has no file name and only creates its folder.
                        if (directoryName != String.Empty)
                            Directory.CreateDirectory(ResolveEntryPath(baseDir, directoryName));
                        if (fileName != String.Empty)
                        {
                            using (FileStream streamWriter = File.Create(ResolveEntryPath(baseDir, theEntry.Name)))
                            {
                                data = new byte[2048];
                                while (true)
                                {
                                    // Read returns bytes of the current entry only and returns 0
                                    // at its end, which ends this loop before the next
                                    // GetNextEntry.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                        streamWriter.Write(data, 0, size);
                                    else
                                        break;
                                }
                            }    
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Unzip Exception------------->>>>> " + ex.Message);
                throw ex;
            }

        }

        private static string GetBaseDirectory(string dir)
        {
            string full = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Trailing separators are trimmed and exactly one is added back, so both a/b and a/b/
            // become a/b/, and a sibling folder such as a/bc cannot pass the prefix test.
            return full + Path.DirectorySeparatorChar;
        }

        private static string ResolveEntryPath(string baseDir, string entryName)
        {
            string full = Path.GetFullPath(Path.Combine(baseDir, entryName));
            // The separator is appended so that an entry resolving to the base directory itself
            // still passes. Example: with base /data/out/, entry ../x.txt resolves to /data/x.txt
            // and is rejected. The ordinal comparison is case-sensitive.
            if (!(full + Path.DirectorySeparatorChar).StartsWith(baseDir, StringComparison.Ordinal))
            {
                throw new IOException("Zip entry is outside the target directory: " + entryName);
            }
            return full;
        }

        

    }
}
