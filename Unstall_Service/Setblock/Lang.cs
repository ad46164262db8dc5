using System;
using Microsoft.Win32;
using System.Windows;
using System.Globalization;

namespace Setblock {
  class Lang {
    public static System.Windows.ResourceDictionary Get_Lang_Resource() {
      ResourceDictionary lang_res = null;
      Uri uri;
      string strFileName = null;

      strFileName = "Lang/";
      strFileName += Get_lang_File_name_by_reg();
      // For example, "chs" gives "Lang/chs.xaml".
      uri = new Uri(strFileName + ".xaml", UriKind.Relative);
      try {
        lang_res = Application.LoadComponent(uri) as ResourceDictionary;
      } catch {
        lang_res = Application.LoadComponent(new Uri("eng.xaml", UriKind.Relative)) as ResourceDictionary;
      }

      return lang_res;
    }

    static string Get_lang_File_name_by_reg() {
      try {
        // Reads the 32-bit registry view, even from a 64-bit process.
        RegistryKey lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        // OpenSubKey returns null when the key is missing, so the next line throws and the catch
        // falls back to the current culture.
        lm = lm.OpenSubKey("SOFTWARE\\NORRANO\\AppCenter");
        // A missing "Lang" value yields "eng" without consulting the culture; a non-string value
        // throws and also falls back.
        string lang = (string)lm.GetValue("Lang", "eng");

        return lang;
      } catch (Exception) {
        return Get_lang_File_name();
      }
    }

    static string Get_lang_File_name() {
      int lang_id = CultureInfo.CurrentCulture.LCID;

      // Any LCID not listed here maps to "eng".
      switch (lang_id) {
        case 0x0404:  // zh-TW Chinese (Traditional, Taiwan)
        case 0x1004:  // zh-SG Chinese (Simplified, Singapore)
        case 0x7C04:  // zh-CHT Chinese (Traditional)
          return "cht";
        case 0x0004:  // Chinese (Simplified)
        case 0x0804:  // zh-CN Chinese (Simplified, PRC)
          return "chs";
        case 0x0007:  // de German
        case 0x0407:  // German (Germany)
        case 0x0807:  // de-CH German (Switzerland)
        case 0x0C07:  // de-AT German (Austria)
        case 0x1007:  // de-LU German (Luxembourg)
        case 0x1407:  // de-LI German (Liechtenstein)
          return "ger";
        case 0x000A:  // es Spanish
        case 0x080A:  // es-MX Spanish (Mexico)
        case 0x0C0A:  // Spanish (Modern Sort)
          return "spa";
        case 0x0012:  // ko Korean
        case 0x0412:  // ko-KR Korean (Korea)
          return "kor";
        case 0x0019:  // ru Russian
        case 0x0419: // ru-RU Russian (Russia)
          return "rus";
        default:
          return "eng";
      }
    }
  }
}
