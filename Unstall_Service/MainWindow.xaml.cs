/*
 * Shows a small password window that guards removal of the Setblock program. On load, it applies
 * the language dictionary and a color theme read from the 32-bit registry view. Check_First_Run
 * then uses the stored password and the command-line argument to decide whether to close at once,
 * uninstall without asking, or ask for the password. A password accepted by CHECK_PASSWORD, from
 * the button or the Enter key, leads to uninstall, which ends Setblock, deletes its registry keys
 * and files, and starts MsiExec to remove the package.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Unstall_Service {
  public partial class MainWindow : Window {
    public bool is_first = true;
    /// <summary>
    /// Counts wrong entries in this window; CHECK_PASSWORD resets it to 0 and closes the window on
    /// the fourth.
    /// </summary>
    public int fail_count = 0;
    /// <summary>
    /// Args[0] is the program path, so the mode argument that Check_First_Run reads is Args[1].
    /// </summary>
    public string[] Args = Environment.GetCommandLineArgs();
    /// <summary>
    /// These stay null when LoadLanguage finds no dictionary, because Change_Lang then never runs.
    /// </summary>
    public string Pass_Str1 = null;
    public string Pass_Str2 = null;
    public string Pass_Str3 = null;
    public string OK_Str = null;
    public string Set_Str = null;

    public MainWindow() {
      InitializeComponent();
    }

    private void Change_Lang() {
      try {
        // FindResource throws on a missing key, so one missing key sends all five strings to the
        // English defaults in the catch, even those already read.
        Pass_Str1 = this.FindResource("Pass_Str1") as string;
        Pass_Str2 = this.FindResource("Pass_Str2") as string;
        Pass_Str3 = this.FindResource("Pass_Str3") as string;
        OK_Str = this.FindResource("OK_Str") as string;
        Set_Str = this.FindResource("Set_Str") as string;
      } catch (Exception) {
        Pass_Str1 = "Please enter correct password";
        Pass_Str2 = "Set your password";
        Pass_Str3 = "Enter your password";
        OK_Str = "OK";
        Set_Str = "Set";
      }
    }

    private void LoadLanguage() {
      System.Windows.ResourceDictionary lang_res = null;

      lang_res = Setblock.Lang.Get_Lang_Resource();

      if (lang_res != null) {
       
        // Clearing first keeps exactly one language dictionary merged, so FindResource cannot pick
        // up a key from an older one.
        if (this.Resources.MergedDictionaries.Count > 0) {

          this.Resources.MergedDictionaries.Clear();

        }
        this.Resources.MergedDictionaries.Add(lang_res);
        Change_Lang();
      }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      LoadLanguage();
      // A true result means there is nothing to ask for, so the window closes before it is focused
      // or styled.
      if (Check_First_Run() == true) {
        Close();
        return;
      }

      passwordBox1.Focus();
      Check_Color();
    }

    private void Check_Color() {
      try {
        // A missing key makes OpenSubKey return null, and the GetValue call then throws into the
        // catch, which applies the blue default.
        RegistryKey lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        lm = lm.OpenSubKey("SOFTWARE\\NORRANO\\AppCenter");
        int color = (int)lm.GetValue("Color", 0);

        // For example, a Color value of 2 selects Green_But and the border color (127, 225, 2); an
        // unknown value falls back to blue.
        switch (color) {
          case 0:
            button1.Style = this.Resources["Blue_But"] as Style;
            Border1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 205, 255));

            break;
          case 1:
            button1.Style = this.Resources["Org_But"] as Style;
            Border1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 254, 100, 0));
            break;
          case 2:
            button1.Style = this.Resources["Green_But"] as Style;
            Border1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 127, 225, 2));
            break;
          case 3:
            button1.Style = this.Resources["Red_But"] as Style;
            Border1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            break;
          default:
            button1.Style = this.Resources["Blue_But"] as Style;
            Border1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 205, 255));
            break;
        }

      } catch (Exception) {
        button1.Style = this.Resources["Blue_But"] as Style;
        Border1.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 205, 255));
      }
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      DragMove();
    }
    
    /// <summary>
    /// Returns the install folder by removing "Run.exe" from the stored path, so "D:\Tools\Run.exe"
    /// gives "D:\Tools\"; on any failure it returns "", and the deletes then resolve against the
    /// working directory.
    /// </summary>
    private string get_current_path() {
      string s = "";
      RegistryKey lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
      try {
        RegistryKey reg_path = lm.OpenSubKey("SOFTWARE\\NORRANO\\AppCenter\\ApInfo\\BUSB", false);
        s = (string)reg_path.GetValue("Path", "");
        reg_path.Close();
        lm.Close();
        s = s.Replace("Run.exe", "");
        return s;
      } catch (Exception) {
        return "";
      }
    }

    private void uninstall() {
      try {
        // Setblock is killed and awaited first so that its executable can be deleted. Any
        // exception shows its message and closes the window, skipping every later step.
        Process[] p1 = Process.GetProcessesByName("Setblock");

        foreach (Process process in p1) {
          process.Kill();
          process.WaitForExit();
        }
        Thread.Sleep(100);

        // The PWD subkey goes before its parent because DeleteSubKey throws on a key that still
        // has subkeys.
        Registry.LocalMachine.DeleteSubKey("SOFTWARE\\NORRANO\\BUSB\\PWD");
        Thread.Sleep(100);
        Registry.LocalMachine.DeleteSubKey("SOFTWARE\\NORRANO\\BUSB");
        Thread.Sleep(100);

        File.Delete(get_current_path() + "Setblock.exe");
        Thread.Sleep(100);
        File.Delete(get_current_path() + "HardwareHelperLib.dll");
        Thread.Sleep(100);
        File.Delete(get_current_path() + "Run.exe");
        Thread.Sleep(100);
        // Starts Windows Installer removal of the product in passive mode, then closes without
        // waiting for it.
        ProcessStartInfo info = new ProcessStartInfo("MsiExec.exe", "/X{0AADC50C-C4F8-49A7-8699-AFE46875CA67} /passive");
        info.UseShellExecute = true;
        info.WindowStyle = ProcessWindowStyle.Normal;
        Process app1 = new Process();
        app1.StartInfo = info;
        app1.Start();
        Close();
      } catch (Exception error) {
        MessageBox.Show(error.Message);
        Close();
      }
    }

    private void button1_Click(object sender, RoutedEventArgs e) {
      if (CHECK_PASSWORD() == true) {
        uninstall();
      }
    }

    private bool CHECK_PASSWORD() {
      string pwd;
      bool pass = false;

      // The button must show OK_Str, which Check_First_Run sets; any other content closes the
      // window and returns false.
      if (button1.Content.ToString().CompareTo(OK_Str)==0) {
        pwd = Get_OEM_Key("UPWD");
        if (Check_PWD(passwordBox1.Password, pwd)) {
          passwordBox1.Password = "";
          pass = true;
        } else {
          passwordBox1.Password = "";

          // For example, the third wrong entry shows Pass_Str1 followed by "(3)"; the fourth
          // resets the count and closes the window.
          fail_count++;
          if (fail_count >= 4) {
            fail_count = 0;
            textBlock2.Text = "";
            Close();
          }
          textBlock2.Text = Pass_Str1 + "(" + fail_count .ToString()+ ")";
        }
      } else
        Close();

      return pass;
    }

    /// <summary>
    /// Returns true when the window should close. When no password is stored ("N/A"), the argument
    /// "UNREG" blanks the product's UninstallString, and an argument containing "MGBTKILL" or "/s"
    /// uninstalls at once. When a password is stored, only such an argument sets up the prompt and
    /// returns false.
    /// </summary>
    private bool Check_First_Run() {
      try {
        string pwd = Get_OEM_Key("UPWD");
        if (pwd.CompareTo("N/A") == 0) {
          if (Args.Length > 1) {
            if (Args[1].CompareTo("UNREG") == 0) {
              RegistryKey lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
              try {
                RegistryKey reg_uninstall
                  = lm.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0AADC50C-C4F8-49A7-8699-AFE46875CA67}", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                reg_uninstall.SetValue("UninstallString", "");
                reg_uninstall.Close();
                lm.Close();
              } catch (Exception) {
              }
            } else if (Args[1].IndexOf("MGBTKILL") != -1 || Args[1].IndexOf("/s") != -1) {
              uninstall();
            }
          }
          return true;
        } else {
          if (Args.Length > 1 && (Args[1].IndexOf("MGBTKILL") != -1 || Args[1].IndexOf("/s") != -1)) {
            textBlock1.Text = Pass_Str3;
            passwordBox1.Password = "";
            button1.Content = OK_Str;
            return false;
          }
        }
      } catch (Exception error) {
        MessageBox.Show(error.Message);
      }

      return true;
    }

    // Setblock stores the password as "PBKDF2:<salt>:<hash>", both in Base64; an earlier version
    // stored it in plain text.
    private bool Check_PWD(string input, string pwd) {
      // The input is run through PBKDF2 with SHA-256, 10000 iterations and 32 bytes, then compared
      // in Base64 with part[2]; any other stored text is compared directly.
      string[] part = pwd.Split(':');
      if (part.Length == 3 && part[0] == "PBKDF2") {
        using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(input, Convert.FromBase64String(part[1]), 10000, HashAlgorithmName.SHA256)) {
          return String.Equals(Convert.ToBase64String(kdf.GetBytes(32)), part[2]);
        }
      }
      return String.Equals(input, pwd);
    }

    private void Set_OEM_Key(string PWD, string Key_name) {
      // CreateSubKey opens the key, creating it if it is missing, and the value is written as a
      // string under Key_name.
      RegistryKey OEM_rkey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\NORRANO\\BUSB\\PWD");
      OEM_rkey.SetValue(Key_name, PWD, RegistryValueKind.String);
      OEM_rkey.Close();
    }

    private string Get_OEM_Key(string Key_name) {
      string pwd;

      // CreateSubKey never leaves a null key here; an absent value yields "N/A", which
      // Check_First_Run reads as no password set.
      RegistryKey OEM_rkey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\NORRANO\\BUSB\\PWD");
      pwd = (string)OEM_rkey.GetValue(Key_name, "N/A");
      OEM_rkey.Close();

      return pwd;
    }

    private void passwordBox1_TextInput(object sender, TextCompositionEventArgs e) {

    }

    private void passwordBox1_KeyUp(object sender, KeyEventArgs e) {
      // Enter runs the same check and uninstall as button1_Click.
      if (e.Key == Key.Enter) {
        if (CHECK_PASSWORD() == true) {
          uninstall();
        }
      }
    }
  }
}
