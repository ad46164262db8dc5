/*
 * Picks and loads the window's style dictionary and language dictionary. The language file name
 * comes from a registry value if it can be read, and otherwise from the current culture's LCID.
 * Get_Lang_Resource combines the two into a relative path such as "Lang/ger.xaml".
 */
using System;
using System.Windows;
using System.Globalization;
using Microsoft.Win32;
using System.Resources;
namespace Setblock
{
    class Lang
    {
        public  static ResourceDictionary Get_UI_Resource() 
        {
            ResourceDictionary _tmp_R = null;
            Uri _resourceLocater = new Uri("UIStyle.xaml", UriKind.Relative);
            try
            {
                _tmp_R = System.Windows.Application.LoadComponent(_resourceLocater) as ResourceDictionary;
            }
            catch
            {
                _tmp_R = System.Windows.Application.LoadComponent(new Uri("UIStyle.xaml", UriKind.Relative)) as ResourceDictionary;
            }
            return _tmp_R;

        }
        public static ResourceDictionary Get_Lang_Resource()
        {
            ResourceDictionary _tmp_R = null;
            Uri _resourceLocater;
            string _File_Name = "Lang/";
            // The name returned has no folder or extension, so the prefix and ".xaml" are added
            // around it.
            _File_Name += Get_lang_File_name_by_reg();
            _resourceLocater = new Uri(_File_Name + ".xaml", UriKind.Relative);
            try
            {
                _tmp_R = System.Windows.Application.LoadComponent(_resourceLocater) as ResourceDictionary;
            }
            catch
            {
                // If the chosen language file fails to load, the English dictionary is loaded
                // instead.
                _tmp_R = System.Windows.Application.LoadComponent(new Uri("eng.xaml", UriKind.Relative)) as ResourceDictionary;
            }
            return _tmp_R;
        }
        static private string Get_lang_File_name_by_reg()
        {
            try
            {
                // Reads through the 32-bit registry view, so the same key is found from a 32-bit
                // or a 64-bit process.
                using (RegistryKey _AC_base = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey _AC_keys = _AC_base.OpenSubKey(@"SOFTWARE\NORRANO\AppCenter"))
                {
                    // If the key exists but has no "Lang" value, "eng" is returned and the culture
                    // is not consulted.
                    return (string)_AC_keys.GetValue("Lang", "eng");
                }
            }
            catch (Exception)
            {
                // Reached when the key cannot be opened: OpenSubKey returns null, and calling
                // GetValue on it throws.
                return Get_lang_File_name();
            }
        }
        static private string Get_lang_File_name()
        {
            string FName;
            // Maps the culture's LCID to a three-letter file code. For example, 2055 (German,
            // Switzerland) gives "ger", and an unlisted LCID such as 1036 gives "eng".
            switch (CultureInfo.CurrentCulture.LCID)
            {
                case 1028: /* Chinese (Traditional) */
                case 4100: /* Chinese (Singapore) */
                case 31748: /* Chinese (Traditional) */
                    FName = "cht";
                    break;
                case 4: /* Chinese (Simplified) */
                 case 2052: /* Chinese (Simplified) */
                    FName = "chs";
                    break;
                case 7: /* German */
                case 1031: /* German, Germany */
                case 2055: /* German, Switzerland */
                case 3079: /* German, Austria */
                case 4103: /* German, Luxembourg */
                case 5127: /* German, Liechtenstein */
                    FName = "ger";
                    break;
                case 10: /* Spanish */
                case 2058: /* Spanish, Mexico */
                case 3082: /* Spanish, Spain (Modern sort) */
                    FName = "spa";
                    break;
                case 18: /* Korean */
                case 1042: /* Korean, Korea */
                    FName = "kor";
                    break;
                case 25: /* Russian */
                case 1049: /* Russian */
                    FName = "rus";
                    break;
                default: /* all others use English */
                    FName = "eng";
                    break;
            }
            return FName;
        }
    }
}
