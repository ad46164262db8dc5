/*
 * xUnit builds a new instance for each test, so the constructor clears WhiteList and SCList before
 * every test and Dispose puts the registry back after it. The field initializers run before the
 * constructor body, so they record the missing keys and the old values before the constructor can
 * create the key. Dispose deletes any key chain a test created, host key first. When the SMC key
 * already existed, it restores the saved lists instead. Add and Remove change both lists in the
 * same order, which keeps them paired by position.
 */
using System;
using System.IO;
using Microsoft.Win32;
using SMC_WPF;
using Xunit;

namespace Tests
{
    // Calls SMC_Function the way UserControl1.Click_item and Reg_List do, and puts back the
    // registry values it touched.
    public class SMC_FunctionTests : IDisposable
    {
        const string SMC_Key = @"SOFTWARE\NORRANO\SMC";
        const string Host_Key = @"SOFTWARE\Intel\Intel Smart Connect Technology";
        // The first key on each path that is not there yet: Dispose deletes it with all below.
        readonly string new_smc_key = First_missing(SMC_Key);
        readonly string new_host_key = First_missing(Host_Key);
        readonly object white_list = Read("WhiteList");
        readonly object sc_list = Read("SCList");

        static string First_missing(string path)
        {
            string[] parts = path.Split('\\');
            // For a\b\c this tries a, then a\b, then a\b\c, and returns the first that will not
            // open; null means the whole path exists.
            for (int i = 1; i <= parts.Length; i++)
            {
                string key = string.Join("\\", parts, 0, i);
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key))
                    if (rk == null) return key;
            }
            return null;
        }

        static object Read(string name)
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(SMC_Key))
                return rk == null ? null : rk.GetValue(name);
        }

        public SMC_FunctionTests()
        {
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(SMC_Key))
            {
                // Passing false means a missing value raises no error.
                rk.DeleteValue("WhiteList", false);
                rk.DeleteValue("SCList", false);
            }
        }

        public void Dispose()
        {
            if (new_host_key != null)
                Registry.LocalMachine.DeleteSubKeyTree(new_host_key, false);
            if (new_smc_key != null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(new_smc_key, false);
                // Deleting the created tree takes the values with it, so nothing is left to
                // restore.
                return;
            }
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(SMC_Key))
            {
                rk.DeleteValue("WhiteList", false);
                rk.DeleteValue("SCList", false);
                if (white_list != null) rk.SetValue("WhiteList", white_list, RegistryValueKind.MultiString);
                if (sc_list != null) rk.SetValue("SCList", sc_list, RegistryValueKind.MultiString);
            }
        }

        // Click_item's order: the path to SCList, then the shortcut name to WhiteList.
        static void Add(string path)
        {
            // SMC_Function keeps no state, so a new instance per call sees the same registry.
            new SMC_Function().Set_OEM_Key(path, "SCList");
            new SMC_Function().Set_OEM_Key(new SMC_Function().Get_lnk_file_name(path), "WhiteList");
        }

        static void Remove(string path)
        {
            new SMC_Function().Remove_OEM_Key(path, "SCList");
            new SMC_Function().Remove_OEM_Key(new SMC_Function().Get_lnk_file_name(path), "WhiteList");
        }

        [Fact]
        public void Added_entries_come_back_in_order_and_paired()
        {
            // Get_lnk_file_name drops the folders and the extension, so browser is stored in
            // WhiteList as Browser.
            string mail = Path.Combine("Programs", "Mail.lnk"), browser = Path.Combine("Programs", "Tools", "Browser.lnk");
            Add(mail);
            Add(browser);

            Assert.Equal(new[] { "Mail", "Browser" }, new SMC_Function().Get_OEM_Key("WhiteList"));
            Assert.Equal(new[] { mail, browser }, new SMC_Function().Get_OEM_Key("SCList"));
        }

        [Fact]
        public void Removed_entry_leaves_the_others_paired()
        {
            string one = Path.Combine("P", "One.lnk"), two = Path.Combine("P", "Two.lnk"), three = Path.Combine("P", "Three.lnk");
            Add(one);
            Add(two);
            Add(three);

            Remove(two);

            Assert.Equal(new[] { "One", "Three" }, new SMC_Function().Get_OEM_Key("WhiteList"));
            Assert.Equal(new[] { one, three }, new SMC_Function().Get_OEM_Key("SCList"));
        }

        [Fact]
        public void List_with_no_value_reads_NA()
        {
            // The constructor removed the value, so Get_OEM_Key falls back to its N/A entry.
            Assert.Equal(new[] { "N/A" }, new SMC_Function().Get_OEM_Key("WhiteList"));
        }

        [Fact]
        public void Installed_follows_the_host_key()
        {
            // Precondition: the host key must be absent. CreateSubKey below then makes it and
            // every missing parent, all of which Dispose removes through new_host_key.
            Assert.Null(Registry.LocalMachine.OpenSubKey(Host_Key));
            Assert.False(new SMC_Function().check_installed());

            Registry.LocalMachine.CreateSubKey(Host_Key).Close();
            Assert.True(new SMC_Function().check_installed());
        }

        [Fact]
        public void Icon_is_null_for_an_empty_path_and_made_for_a_file()
        {
            Assert.Null(new SMC_Function().Get_ICON("", 1));

            // GetTempFileName makes an empty file, and an icon is still expected back for it.
            string file = Path.GetTempFileName();
            try
            {
                Assert.NotNull(new SMC_Function().Get_ICON(file, 1));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
