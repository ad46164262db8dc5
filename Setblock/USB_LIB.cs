/*
 * Keeps the tool's registry-backed state and the shared helpers for the UI. It wraps the hardware
 * helper (hwh) that counts devices and sets their state. It stores the block and pass lists as
 * multi-string values, and stores the password as a salted PBKDF2 hash. It builds the color theme
 * and image names that MainWindow.Ini_UI applies. Upd_UI is the callback MainWindow sets so the
 * registry polling thread can ask for a UI rebuild.
 */
using Microsoft.Win32;
using System;
using HardwareHelperLib;
using System.Windows;
using System.Windows.Media;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Xml;

namespace Setblock
{
    public class USB_LIB
    {
        public HH_Lib hwh = new HH_Lib();
        public Brush Foreground_Brush;
        public Brush Background_Brush;
        public Brush Border_Brush;
        public string Title_Pic = "";
        public string icon_Pic = "";
        public string Top_Pic = "";
        public string Logo_Pic = "";
        public delegate int GUIUpdateDelegate(object x, int Sel);
        public GUIUpdateDelegate Upd_UI;
        public string Get_Res_Lang(string Str_name, string Default_str)
        {
            Assembly _assembly;
            String resourceName;
            Stream stream;

            String _tmp_str;
            XmlDocument _XmlDoc;
            XmlNode langr;

            try
            {
                _assembly = System.Reflection.Assembly.GetExecutingAssembly();
                resourceName = _assembly.GetName().Name;
                // Reads an XML resource embedded in this assembly and returns the text of the
                // first child of "lang" whose Name attribute equals Str_name. If no node matches,
                // or anything throws (a missing resource or a node without Name), Default_str is
                // returned.
                stream = _assembly.GetManifestResourceStream(resourceName + ".Lang.Cht.xml");
                _XmlDoc = new XmlDocument();
                _XmlDoc.Load(stream);
                langr = _XmlDoc.SelectSingleNode("lang");
                foreach (XmlNode node in langr.ChildNodes)
                {
                    _tmp_str = node.Attributes["Name"].Value;
                    if (Str_name.CompareTo(_tmp_str) == 0)
                    {
                        return node.InnerText;
                    }
                }

                return Default_str;
            }
            catch (Exception)
            {
                return Default_str;
            }
        }
        public Boolean CHECK_PASSWORD(String PWD_Txt)
        {
            String _Comp_Txt;
            _Comp_Txt = Get_OEM_Key("UPWD");
            // A hashed value splits into exactly three parts: the "PBKDF2" tag, the salt and the
            // hash. Any other value is treated as the stored plain text.
            String[] _Hash_Part = _Comp_Txt.Split(':');
            if (_Hash_Part.Length == 3 && _Hash_Part[0] == "PBKDF2")
            {
                // Re-hashes the input with the stored salt and compares the whole
                // "PBKDF2:salt:hash" string with the stored one.
                return String.Equals(Hash_Password(PWD_Txt, Convert.FromBase64String(_Hash_Part[1])), _Comp_Txt);
            }
            // A password that an earlier version stored in plain text still opens, and is then stored hashed.
            if (String.Equals(PWD_Txt, _Comp_Txt))
            {
                SET_PASSWORD(PWD_Txt);
                return true;
            }
            return false;
        }
        public void SET_PASSWORD(String PWD_Txt)
        {
            // Each call uses a new random 16-byte salt, so the same password stores a different
            // string every time.
            byte[] _Salt = new byte[16];
            using (RandomNumberGenerator _Rng = RandomNumberGenerator.Create())
            {
                _Rng.GetBytes(_Salt);
            }
            Set_OEM_Key(Hash_Password(PWD_Txt, _Salt), "UPWD");
            return;
        }
        // Stored as "PBKDF2:<salt>:<hash>", both in Base64; Unstall_Service checks the same form.
        private String Hash_Password(String PWD_Txt, byte[] _Salt)
        {
            // Uses 10000 iterations of PBKDF2 with HMAC-SHA256 and keeps 32 bytes of output.
            using (Rfc2898DeriveBytes _Kdf = new Rfc2898DeriveBytes(PWD_Txt, _Salt, 10000, HashAlgorithmName.SHA256))
            {
                return "PBKDF2:" + Convert.ToBase64String(_Salt) + ":" + Convert.ToBase64String(_Kdf.GetBytes(32));
            }
        }
        /// <summary>
        /// A first run means no password has been stored yet: Get_OEM_Key returns "N/A" when the
        /// value is absent.
        /// </summary>
        public Boolean Check_First_Run()
        {
            String _Comp_Txt;
            _Comp_Txt = Get_OEM_Key("UPWD");
            if (_Comp_Txt.CompareTo("N/A") == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 32 when the SysWOW64 folder exists and 28 otherwise. Enum_USB_Device passes this
        /// value straight to the hardware helper.
        /// </summary>
        public int Check_OS_64BIT()
        {
            if (Directory.Exists(@"C:\Windows\SysWOW64"))
            {
                return 32;
            }
            return 28;
        }
        public int Enum_USB_Device(Boolean Refresh)
        {

            hwh.OS_SEL = Check_OS_64BIT();
            // Returns the device count from the hardware helper; MainWindow compares this count to
            // decide whether to reapply the lists.
            return hwh.GetAll(Check_OS_64BIT());
        }
        public void Set_OEM_Key(String PWD, String Key_name)
        {
            // CreateSubKey opens the key or creates it if missing. The password values live in the
            // PWD subkey, apart from the device lists.
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\BUSB\PWD");
            rk.SetValue(Key_name, PWD, RegistryValueKind.String);
            rk.Close();
        }
        public void Set_OEM_Key_Array(String[] USB_LISt, String Key_name)
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\BUSB\");
            // The list is stored as a REG_MULTI_SZ value, which Get_OEM_Key_Array reads back as a
            // string array.
            rk.SetValue(Key_name, USB_LISt, RegistryValueKind.MultiString);
            rk.Close();
        }
        public void Remove_OEM_Key_Array()
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\BUSB");
            // Passing false makes a missing value no error, so this can run before any list
            // exists.
            rk.DeleteValue("PLIST",false);
            rk.DeleteValue("BLIST",false);
            rk.Close();
        }
        public String[] Get_OEM_Key_Array(String Key_name)
        {
            String[] _data_str;
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\BUSB");
            // When the value is absent, a one-element {"N/A"} array is returned instead of null,
            // so callers can loop over the result without a null check.
            if (rk.GetValue(Key_name) != null)
            {
                _data_str = (String[])rk.GetValue(Key_name);
            }
            else
            {
                _data_str = new String[1];
                _data_str[0] = "N/A";
            }
            rk.Close();
            return _data_str;
        }
        public String Get_OEM_Key(String Key_name)
        {
            String _data_Str;
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NORRANO\BUSB\PWD");
            // Returns "N/A" when the value is absent; Check_First_Run and CHECK_PASSWORD depend on
            // this.
            _data_Str = (String)rk.GetValue(Key_name,"N/A");
            rk.Close();
            return _data_Str;
        }
        /// <summary>
        /// Sets the brushes and image file names from the Color and Type settings. Color ids 0 to 3
        /// select blue, orange, green or red. Any other id leaves the fields set by that id
        /// unchanged.
        /// </summary>
        public void Get_Color()
        {
            Color Blue_Color = Color.FromArgb(255,  0, 110, 255);
            Color Red_Color = Color.FromArgb(255, 255, 0, 0);
            Color Green_Color = Color.FromArgb(255, 0, 200, 0);
            Color Orange_Color = Color.FromArgb(255, 255, 100, 0);
            Color White_Color = Color.FromArgb(255, 255, 255, 255);
            Color Black_Color = Color.FromArgb(255, 0, 0, 0);
            Color Gray_Color = Color.FromArgb(255, 37, 37, 37);
            Color Border_Gray_Color = Color.FromArgb(255, 48, 48, 48);
            try
            {
                int _clr_id;
                String _clr_type;
                using (RegistryKey _AC_base = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey _AC_keys = _AC_base.OpenSubKey(@"SOFTWARE\NORRANO\AppCenter"))
                {
                    _clr_id = (int)_AC_keys.GetValue("Color",0);
                    _clr_type =(String) _AC_keys.GetValue("Type","AOR");
                }
                // A Type containing "NRM" gives gray background and border colors and a fixed top
                // image. Only the foreground, title and icon follow the Color id.
                if (_clr_type.IndexOf("NRM") != -1)
                {
                    Border_Brush = new SolidColorBrush(Border_Gray_Color);
                    Background_Brush = new SolidColorBrush(Gray_Color);
                    Logo_Pic = "LOGO_IXTELIO.png";
                    Top_Pic = "Top_N.png";
                    switch (_clr_id)
                    {
                        case 0:
                            Foreground_Brush = new SolidColorBrush(Blue_Color);
                            Title_Pic = "Title_B.jpg";
                            icon_Pic = @"USB.ico";
                            break;
                        case 1:
                            Foreground_Brush = new SolidColorBrush(Orange_Color);
                            Title_Pic = "Title_O.jpg";
                            icon_Pic = @"USB_O.ico";
                            break;
                        case 2:
                            Foreground_Brush = new SolidColorBrush(Green_Color);
                            Title_Pic = "Title_G.jpg";
                            icon_Pic = @"USB_G.ico";
                            break;
                        case 3:
                            Foreground_Brush = new SolidColorBrush(Red_Color);
                            Title_Pic = "Title_R.jpg";
                            icon_Pic = @"USB_R.ico";
                            break;
                    }
                }
                else
                {
                    // For any other Type, the background is black, and the border, foreground,
                    // title, icon and top image all follow the Color id. The logo depends on
                    // whether the Type contains "AOR".
                    Background_Brush = new SolidColorBrush(Black_Color);
                    if (_clr_type.IndexOf("AOR") != -1)
                    {
                        Logo_Pic = "LOGO_SELTEVIA.png";
                    }
                    else
                    {
                        Logo_Pic = "LOGO_IXTELIO.png";
                    }
                    switch (_clr_id)
                    {
                        case 0:
                            Border_Brush = new SolidColorBrush(Blue_Color);
                            Foreground_Brush = new SolidColorBrush(Blue_Color);
                            Title_Pic = "Title_B.jpg";
                            icon_Pic = @"USB.ico";
                            Top_Pic = "Top_B.png";
                            break;
                        case 1:
                            Border_Brush = new SolidColorBrush(Orange_Color);
                            Foreground_Brush = new SolidColorBrush(Orange_Color);
                            Title_Pic = "Title_O.jpg";
                            icon_Pic = @"USB_O.ico";
                            Top_Pic = "Top_O.png";
                            break;
                        case 2:
                            Border_Brush = new SolidColorBrush(Green_Color);
                            Foreground_Brush = new SolidColorBrush(Green_Color);
                            Title_Pic = "Title_G.jpg";
                            icon_Pic = @"USB_G.ico";
                            Top_Pic = "Top_G.png";
                            break;
                        case 3:
                            Border_Brush = new SolidColorBrush(Red_Color);
                            Foreground_Brush = new SolidColorBrush(Red_Color);
                            Title_Pic = "Title_R.jpg";
                            icon_Pic = @"USB_R.ico";
                            Top_Pic = "Top_R.png";
                            break;
                    }
                }
            }
            catch (Exception )
            {
                // Reached when the settings key cannot be opened or a value has an unexpected
                // type. Only the foreground and background are reset here, to blue on white; the
                // border and the image names keep their earlier values.
                Foreground_Brush = new SolidColorBrush(Blue_Color);
                Background_Brush = new SolidColorBrush(White_Color);            
            }
            
        }
        public ImageSource doGetImageSourceFromResource(String psAssemblyName, String psResourceName)
        {
            // Builds a pack URI into the component resources of the named assembly. For example,
            // "Setblock" with "Images\USB.ico" points at that image inside the Setblock assembly.
            Uri oUri = new Uri("pack://application:,,,/" +
            psAssemblyName +
            ";component/" +
            psResourceName, UriKind.RelativeOrAbsolute);
            return BitmapFrame.Create(oUri);
        }
    }
}
