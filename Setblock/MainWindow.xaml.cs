/*
 * Runs the main window of a tool that blocks or allows five USB device classes. The user selects
 * classes in a list and confirms with a password dialog. The choices are then written to the
 * registry as block and pass lists of "USB\CLASS_xx" strings and applied to the hardware through
 * USB_LIB. A Windows device-change hook reapplies the lists when the device count changes. A
 * background thread polls the color and language settings once a second and rebuilds the UI on the
 * UI thread through Adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Threading;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Setblock
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// O_USB_Count holds the last device count seen, and N_USB_Count holds the latest one;
        /// WndProc compares the two to decide whether to reapply the lists.
        /// </summary>
        public USB_LIB USB_Obj = new USB_LIB();
        int O_USB_Count = 0, N_USB_Count = 0;
        /// <summary>
        /// Holds the five list rows. In each row, Full_path is the decimal USB class code and Id is
        /// the status text, either But_Str1 (blocked) or But_Str2 (unblocked).
        /// </summary>
        List<ViewData> Show_Items = new List<ViewData>();

        private String List1_STR;
        private String List2_STR;
       
        private String LItem1_Str;
        private String LItem2_Str;
        private String LItem3_Str;
        private String LItem4_Str;
        private String LItem5_Str;
        private String But_Str1;
        private String But_Str2;
        private String OK_Str;
        /// <summary>
        /// The polling thread runs while ExitFlag is false.
        /// </summary>
        private Thread Reg_thread;
        private Boolean ExitFlag;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }


        private void Set_But_Click(object sender, RoutedEventArgs e)
        {
            Pass _psw_win = new Pass();

            _psw_win.Owner = this;
            // The settings are saved and applied only when the password dialog returns true;
            // cancelling leaves the registry untouched.
            if (_psw_win.ShowDialog() == true)
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
                this.WindowState = System.Windows.WindowState.Minimized;
                Set_USB_Block();
            }
            return;
        }
        private void Set_USB_Block()
        {
            // Both stored lists are deleted first, so no class stays on the list it was on before.
            USB_Obj.Remove_OEM_Key_Array();
            String _Tmp_Str;
            int _tmp_id; 
            List<String> _Block_list = new List<string>();
            List<String> _Pass_list = new List<string>();
            
            foreach (ViewData _itr in Show_Items)
            {
              

                _Tmp_Str = "USB\\CLASS_";
                // Turns the decimal class code into a two-digit hexadecimal device ID fragment.
                // For example, "8" becomes "USB\CLASS_08" and "255" becomes "USB\CLASS_FF".
                _tmp_id = Int32.Parse(_itr.Full_path);
                _Tmp_Str += _tmp_id.ToString("X2");
                // A row whose status text does not contain the "unblocked" text goes to the block
                // list; all other rows go to the pass list.
                if (_itr.Id.IndexOf(But_Str2) == -1)
                {
                    _Block_list.Add(_Tmp_Str);
                }
                else
                {
                    _Pass_list.Add(_Tmp_Str);
                }
            }
            USB_Obj.Set_OEM_Key_Array(_Block_list.ToArray(), "BLIST");
            USB_Obj.Set_OEM_Key_Array(_Pass_list.ToArray(), "PLIST");
            // Applies the lists just written, reading them back from the registry.
            Set_Device_status();
        }
        
        private void Set_Device_status()
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // Disables the block-list devices first and then enables the pass-list devices. When
            // the block list is missing, Get_OEM_Key_Array returns {"N/A"}.
            USB_Obj.hwh.SetDeviceState(false, USB_Obj.Get_OEM_Key_Array("BLIST"));
            USB_Obj.hwh.SetDeviceState(true, USB_Obj.Get_OEM_Key_Array("PLIST"));
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The startup order matters. Adapter.Initialize must run on the UI thread before the
            // polling thread starts, because that thread's callback reaches the UI through
            // Adapter.Invoke.
            Kill_Self();
            Set_uninstall();

            Adapter.Initialize();
            USB_Obj.Upd_UI = new USB_LIB.GUIUpdateDelegate(UI_Fun);
            Ini_UI();
            // Applies the stored lists at startup, so blocking holds without any user action.
            Set_Device_status();
            Reg_thread = new Thread(new ThreadStart(Reg_Obj_RegChanged));
            Reg_thread.IsBackground = true;
            Reg_thread.Start();
        }
        /// <summary>
        /// Polls the color and language values every second. A change to either one triggers
        /// Upd_UI, which rebuilds the whole UI. The method returns at once if the settings key
        /// cannot be opened.
        /// </summary>
        void Reg_Obj_RegChanged()
        {
            RegistryKey _AC_keys;
            _AC_keys = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            _AC_keys = _AC_keys.OpenSubKey(@"SOFTWARE\NORRANO\AppCenter", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
            if (_AC_keys == null)
            {
                return;
            }
            int _Color_id_tmp = (int)_AC_keys.GetValue("Color", 0);
            string _Lang_NAME = (string)_AC_keys.GetValue("Lang", "eng");
            while (ExitFlag == false)
            {
                int _Clr_id_tmp = (int)_AC_keys.GetValue("Color", 0);
                string _Lang_tmp = (string)_AC_keys.GetValue("Lang", "eng");
                if (_Color_id_tmp != _Clr_id_tmp)
                {
                    _Color_id_tmp = _Clr_id_tmp;
                    // Upd_UI is UI_Fun, which waits while Ini_UI runs on the UI thread.
                    USB_Obj.Upd_UI(null, 0);
                }
                if (_Lang_NAME.CompareTo(_Lang_tmp) != 0)
                {
                    _Lang_NAME = _Lang_tmp;
                    USB_Obj.Upd_UI(null, 0);
                }
                Thread.Sleep(1000);
            }
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource _source = PresentationSource.FromVisual(this) as HwndSource;
            // Hooks the window's message loop, so WndProc sees WM_DEVICECHANGE notifications.
            _source.AddHook(WndProc);
        }
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            if (msg == 0x0219) //WM_DEVICECHANGE
            {
                int wp = (int)wParam;

                const int DBT_DEVNODES_CHANGED = 0x0007;

                if (wp == DBT_DEVNODES_CHANGED)
                {

                    // Recounts devices on every device-tree change, and reapplies the lists only
                    // when the count differs from the last one stored. Two changes that cancel out
                    // therefore trigger nothing.
                    N_USB_Count = USB_Obj.Enum_USB_Device(true);
                    if (N_USB_Count != O_USB_Count)
                    {
                        O_USB_Count = N_USB_Count;
                        Set_Device_status();
                    }
                }

            }
            // Returns zero without setting handled, so the message is still processed normally.
            return IntPtr.Zero;

        }
        /// <summary>
        /// Rebuilds colors, images, the device count and the list from the current settings. The
        /// list is reloaded from the stored block list, so any selection not yet saved is replaced.
        /// </summary>
        private void Ini_UI()
        {
            USB_Obj.Get_Color();
            Col_Sel.Foreground = USB_Obj.Foreground_Brush;
            Col_Sel.Background = USB_Obj.Background_Brush;
            Col_Sel.BorderBrush = USB_Obj.Border_Brush;
            Icon = USB_Obj.doGetImageSourceFromResource("Setblock", @"Images\" + USB_Obj.icon_Pic);
            Title_PIC.Source = USB_Obj.doGetImageSourceFromResource("Setblock", @"Images\" + USB_Obj.Title_Pic);
            Top_Border_BG.ImageSource = USB_Obj.doGetImageSourceFromResource("Setblock", @"Images\" + USB_Obj.Top_Pic);
            Logo_Pic.Source = USB_Obj.doGetImageSourceFromResource("Setblock", @"Images\" + USB_Obj.Logo_Pic);
            O_USB_Count = USB_Obj.Enum_USB_Device(true);
            Set_List();
        }
        public int UI_Fun(Object x, int Sel)
        {
            // Adapter.Invoke uses Send, so the calling thread blocks until Ini_UI has finished on
            // the UI thread.
            Adapter.Invoke((obj) =>
            {
                Ini_UI();
            }, null); return 0;
        }

        private void Kill_Self()
        {
            // Ends every other process with the same name, so only this instance keeps running.
            Process[] _Processes = Process.GetProcessesByName("Setblock"); 
            foreach (Process p in _Processes)
            {
                if (p.Id != Process.GetCurrentProcess().Id)
                {
                    p.Kill();
                }
            }
        }

        private void Set_uninstall()
        {
            try
            { 
                RegistryKey _U_keys;
                String _Str="";
                _Str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86, System.Environment.SpecialFolderOption.None);
                // Points the existing uninstall entry at an uninstaller under the 32-bit Program
                // Files folder, with an argument. If the entry is missing, nothing is written; any
                // error is shown in a message box.
                _Str += @"\GIGABYTE\BUSB\Unstall_Service.exe MGBTKILL";
                using (RegistryKey _U_base = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (_U_keys = _U_base.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0AADC50C-C4F8-49A7-8699-AFE46875CA67}",RegistryKeyPermissionCheck.ReadWriteSubTree,RegistryRights.FullControl))
                if (_U_keys != null)
                {
                    _U_keys.SetValue("UninstallString",_Str);
                    _U_keys.SetValue("WindowsInstaller",0);
                    _U_keys.Close();
                }
            }
            catch (Exception _sc)
            {
                MessageBox.Show(_sc.Message);
            }
        }
        private void Set_List()
        {
            String[] _BLISt = USB_Obj.Get_OEM_Key_Array("BLIST");
            Show_Items.Clear();
            Device_List.SelectedItems.Clear();
            Device_List.Items.Clear();
            // The language must be loaded before the rows are built, because the row names and
            // status text come from it.
            LoadLanguage();
            // All five rows start as "unblocked". Their class codes are 2, 7, 8, 11 and 255.
            Show_Items.Add(new ViewData("0", LItem1_Str, But_Str2, "2"));
            Show_Items.Add(new ViewData("0", LItem2_Str, But_Str2, "7"));
            Show_Items.Add(new ViewData("0", LItem3_Str, But_Str2, "8"));
            Show_Items.Add(new ViewData("0", LItem4_Str, But_Str2, "11"));
            Show_Items.Add(new ViewData("0", LItem5_Str, But_Str2, "255"));
            foreach (ViewData _item in Show_Items)
            {
                Device_List.Items.Add(_item);
            }
            for (int _inx = 0; _inx < Show_Items.Count; _inx++)
            {
                // A row whose class appears in the stored block list is selected. Adding it to the
                // selection raises SelectionChanged, which sets its status to But_Str1.
                if (Search_List(Int32.Parse(Show_Items[_inx].Full_path), _BLISt))
                {
                    Device_List.SelectedItems.Add(Device_List.Items[_inx]);
                }
                else
                {
                    // Sets the unselected rows back to "unblocked" after SelectionChanged has run.
                    Show_Items[_inx].Id = But_Str2;
                }
            }

        }
        /// <summary>
        /// Returns true if any entry contains "USB\CLASS_" followed by the two-digit hexadecimal
        /// ID. For example, ID 11 matches "USB\CLASS_0B". The "N/A" placeholder matches nothing.
        /// </summary>
        private Boolean Search_List(int ID, String[] List_str)
        {
            String _tmp_str="";
            
            foreach (String _entry in List_str)
            {
                try
                {
                    _tmp_str = "USB\\CLASS_";
                    _tmp_str += ID.ToString("X2");
                    if (_entry.IndexOf(_tmp_str) != -1 )
                    {
                        return true;
                    }
                }
                catch (Exception)
                { 
                    return false;
                }
            }
            return false;
        }
        private void LoadLanguage()
        {
            ResourceDictionary _Res_Lang = null;
            ResourceDictionary _Res_UI = null;
            _Res_Lang = Lang.Get_Lang_Resource();
            _Res_UI = Lang.Get_UI_Resource();
            // The merged dictionaries are replaced only when both dictionaries loaded; otherwise
            // the previous resources and strings stay in place.
            if (_Res_Lang != null && _Res_UI != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }
                this.Resources.MergedDictionaries.Add(_Res_UI);
                this.Resources.MergedDictionaries.Add(_Res_Lang);

                Change_Lang();
            }
        }
        private void Change_Lang()
        {
            try
            {
                List1_STR = this.FindResource("List1_STR") as string;
                List2_STR = this.FindResource("List2_STR") as string;
                But_Str1 =  this.FindResource("But_Str1") as string;
                But_Str2 =  this.FindResource("But_Str2") as string;

                LItem1_Str = this.FindResource("LItem1_Str") as string;
                LItem2_Str = this.FindResource("LItem2_Str") as string;
                LItem3_Str = this.FindResource("LItem3_Str") as string;
                LItem4_Str = this.FindResource("LItem4_Str") as string;
                LItem5_Str = this.FindResource("LItem5_Str") as string;
                OK_Str = this.FindResource("OK_Str") as string;
            }
            catch (Exception)
            {
                // Used when any resource lookup throws. All the strings fall back to English
                // together, including those already read.
                List1_STR = "USB Device";
                List2_STR = "Status";
                But_Str1 = "Block";
                But_Str2 ="Unblocked";
                LItem1_Str = "Communication device class";
                LItem2_Str = "Printer";
                LItem3_Str = "Mass Storage";
                LItem4_Str = "Smart Card";
                LItem5_Str = "Vendor Specific";
                OK_Str = "OK";
            }

        }
        private void Device_List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resets every row to "unblocked" and then marks each selected row as blocked. The
            // status always mirrors the current selection.
            foreach (ViewData _item in Device_List.Items)
            {
                _item.Id = But_Str2;
            }
            if (Device_List.SelectedItems != null && Device_List.SelectedItems.Count!=0) 
            { 

                foreach (ViewData _item in Device_List.SelectedItems)
                {
                    _item.Id = But_Str1;

                }
            }
            return;
        }
    }
}
