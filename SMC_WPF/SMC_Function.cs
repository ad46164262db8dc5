/*
 * Stores the whitelist as multi-string values under one local-machine registry key. Each call
 * opens or creates that key and closes it again, so the class keeps no state between calls.
 * Set_OEM_Key appends an entry and Remove_OEM_Key deletes one; WhiteList and SCList stay paired
 * only while callers change both together. check_installed tests whether the host key exists, and
 * the remaining helpers give a shortcut's name and a file's icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace SMC_WPF
{
    /// <summary>
    /// The application whitelist kept in the registry: WhiteList holds the shortcut names and
    /// SCList the paths, paired by position.
    /// </summary>
    public class SMC_Function
    {
        /// <summary>
        /// Key of the smart-connect host program that the whitelist is kept for.
        /// </summary>
        private const String Host_Key = @"SOFTWARE\Intel\Intel Smart Connect Technology";

        public String[] Get_OEM_Key(String Key_name)
        {
            String[] _data_str;
            // CreateSubKey opens the key with write access and makes it if missing, so even a read
            // creates the key.
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\SMC");
            if (rk.GetValue(Key_name) != null)
            {
                _data_str = (String[])rk.GetValue(Key_name);
            }
            else
            {
                _data_str = new String[1];
                // A missing value reads as the single entry "N/A", not as an empty array.
                _data_str[0] = "N/A";
            }
            rk.Close();
            return _data_str;
        }

        public void Set_OEM_Key(String value, String Key_name)
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\SMC");
            // A missing value counts as empty, so the first add writes a one-entry list;
            // duplicates are kept.
            List<String> _list = new List<String>((String[])rk.GetValue(Key_name, new String[0]));
            _list.Add(value);
            rk.SetValue(Key_name, _list.ToArray(), RegistryValueKind.MultiString);
            rk.Close();
        }

        public void Remove_OEM_Key(String value, String Key_name)
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\SMC");
            List<String> _list = new List<String>((String[])rk.GetValue(Key_name, new String[0]));
            // Remove drops only the first equal entry. Removing the last entry writes an empty
            // list, which then reads back as an empty array rather than "N/A".
            _list.Remove(value);
            rk.SetValue(Key_name, _list.ToArray(), RegistryValueKind.MultiString);
            rk.Close();
        }

        public String Get_lnk_file_name(String path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public Boolean check_installed()
        {
            // OpenSubKey creates nothing and returns null for a missing key.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(Host_Key);
            if (rk == null)
            {
                return false;
            }
            rk.Close();
            return true;
        }

        public System.Drawing.Bitmap Get_ICON(String path, int n)
        {
            if (path.Length == 0)
            {
                return null;
            }
            return System.Drawing.Icon.ExtractAssociatedIcon(path).ToBitmap();
        }
    }
}
