/*
 * Wraps the Win32 private profile API to read, write and delete entries in one INI file, whose
 * path is fixed at construction. Each call goes straight to the operating system, and this class
 * keeps no cache.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace CalnoRix
{
    public class IniDocument
    {
        string _filename;

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string value, string filename);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnValue, int size, string filename);

        public IniDocument(string filename)
        {
            _filename = filename;
        }

        public void WriteValue(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, _filename);
        }

        public void DeleteSection(string section)
        {
            // A null key makes WritePrivateProfileString remove the whole section together with
            // all its keys.
            WritePrivateProfileString(section, null, null, _filename);
        }

        public string ReadValue(string section, string key)
        {
            // Values longer than the 4096-character buffer are truncated; a missing section or key
            // yields the empty default.
            StringBuilder sb = new StringBuilder(4096);
            GetPrivateProfileString(section, key, "", sb, 4096, _filename);
            return sb.ToString();
        }
    }
}
