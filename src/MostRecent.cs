/*
 * Keeps up to eight recently opened paths, newest first: the constructor reads keys File1 onward
 * from one INI section, Add moves or inserts a path at the front, and SaveList writes them back,
 * nothing being written before it is called. After each change the menu item's drop-down is
 * rebuilt, each entry passing its path to the FileToLoad delegate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ImageConverter
{
    /// <summary>
    /// The most recently opened files: kept in a section of the INI file (keys File1, File2, ...)
    /// and shown as items under a menu item, whose click loads that file.
    /// </summary>
    public class MostRecent
    {
        private const Int32 MAXIMUM_FILES = 8;

        private String m_iniPath;
        private String m_section;
        private ToolStripMenuItem m_menuItem;
        private FileToLoad m_fileToLoad;
        private List<String> m_files = new List<String>();

        [DllImport("kernel32.dll")]
        private static extern bool WritePrivateProfileString(String lpAppName, String lpKeyName, String lpString, String lpFileName);
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(String lpAppName, String lpKeyName, String lpDefault, StringBuilder lpReturnedString, int nSize, String lpFileName);

        public MostRecent(String iniPath, String section, ToolStripMenuItem menuItem, FileToLoad fileToLoad)
        {
            m_iniPath = iniPath;
            m_section = section;
            m_menuItem = menuItem;
            m_fileToLoad = fileToLoad;

            // GetPrivateProfileString cuts a value to fit the 1024-character buffer, so a longer
            // path comes back truncated.
            Int32 bufferSize = 1024;
            StringBuilder iniReturnString = new StringBuilder(bufferSize);

            for (Int32 index = 1; index <= MAXIMUM_FILES; ++index)
            {
                GetPrivateProfileString(m_section, "File" + index, "", iniReturnString, bufferSize, m_iniPath);
                // Reading stops at the first missing or empty key: with File3 empty, File4 and
                // later are never read.
                if (iniReturnString.Length == 0)
                {
                    break;
                }
                m_files.Add(iniReturnString.ToString());
            }

            UpdateMenu();
        }

        public void Add(String fileName)
        {
            // Removing first moves a listed path to the front instead of listing it twice; the
            // match is exact, so paths differing only in case both stay.
            m_files.Remove(fileName);
            m_files.Insert(0, fileName);
            // One insert can exceed the limit by at most one, so removing index 8 drops just the
            // oldest.
            if (m_files.Count > MAXIMUM_FILES)
            {
                m_files.RemoveAt(MAXIMUM_FILES);
            }

            UpdateMenu();
        }

        public void SaveList()
        {
            for (Int32 index = 0; index < m_files.Count; ++index)
            {
                WritePrivateProfileString(m_section, "File" + (index + 1), m_files[index], m_iniPath);
            }
        }

        private void UpdateMenu()
        {
            m_menuItem.DropDownItems.Clear();

            foreach (String fileName in m_files)
            {
                String file = fileName;
                m_menuItem.DropDownItems.Add(file, null, delegate { m_fileToLoad(file); });
            }
        }
    }
}
