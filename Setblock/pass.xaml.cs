/*
 * A WPF dialog that asks for the current password and, on first run or when the user asks to
 * change it, stores a new one. On load it takes colors and an icon from a USB_LIB instance, merges
 * UI and language resource dictionaries, and reads the button and message strings from them.
 * Pwd_check decides the outcome. It sets DialogResult true after a correct password or a newly
 * stored one, and false after the third wrong current password in a row. Enter in each password
 * box moves focus to the next box, and Enter in the last box runs the check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Setblock
{
    /// <summary>
    /// Pass.xaml 的互動邏輯
    /// </summary>
    public partial class Pass : Window
    {
        /// <summary>
        /// Localized texts filled by Change_Lang; Msg_Txt_txt is shown after every rejected entry.
        /// </summary>
        private string PWD_TITLE_txt, Msg_Txt_txt, C_But_txt, O_But_txt;
        /// <summary>
        /// Tries left for the current password: 3 becomes 2, then 1, and the third failure resets
        /// it to 3 and closes the dialog with false.
        /// </summary>
        private int Input_Time = 3;
        USB_LIB USB_LIB_Obj = new USB_LIB();
        public Pass()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Colors are loaded into USB_LIB_Obj before its three brushes are copied onto Col_Sel.
            USB_LIB_Obj.Get_Color();
            Col_Sel.Foreground = USB_LIB_Obj.Foreground_Brush;
            Col_Sel.Background = USB_LIB_Obj.Background_Brush;
            Col_Sel.BorderBrush = USB_LIB_Obj.Border_Brush;

            this.Icon = USB_LIB_Obj.doGetImageSourceFromResource("Setblock", "Images\\" + USB_LIB_Obj.icon_Pic);
            // Labels are replaced only when both dictionaries load and every lookup succeeds;
            // otherwise the XAML texts stay.
            if (LoadLanguage())
            {
                PWD_TITLE.Content = PWD_TITLE_txt;
                C_But.Content = C_But_txt;
                O_But.Content = O_But_txt;
            }

            // On first run there is no old password, so the old-password box and its label are
            // hidden and the new-password grid is shown at once.
            if (USB_LIB_Obj.Check_First_Run())
            {
                PWD.Visibility = Visibility.Collapsed;
                PWD_L1.Visibility = Visibility.Collapsed;
                Ch_PWD_Grid.Visibility = Visibility.Visible;
                New_PWD.Focus();
            }
            else
                PWD.Focus();
        }

        /// <summary>
        /// Returns false without touching the merged dictionaries if either source is null. The
        /// language dictionary is added last, so its keys win over the UI dictionary's keys.
        /// </summary>
        private bool LoadLanguage()
        {
            ResourceDictionary lang_Source = null;
            ResourceDictionary ui_Source = null;

            //*　取得系統語言設定　*
            lang_Source = Lang.Get_Lang_Resource();
            ui_Source = Lang.Get_UI_Resource();

            if (lang_Source != null && ui_Source != null)
            {
                //*　釋放舊MergedDictionaries　*
                if (this.Resources.MergedDictionaries.Count > 0)
                    this.Resources.MergedDictionaries.Clear();

                //*　設定新MergedDictionaries　*
                this.Resources.MergedDictionaries.Add(ui_Source);
                this.Resources.MergedDictionaries.Add(lang_Source);

                return Change_Lang();
            }
            return false;
        }

        /// <summary>
        /// FindResource throws on a missing key; the catch keeps an English fallback message and
        /// reports failure so LoadLanguage's caller keeps the default labels.
        /// </summary>
        private bool Change_Lang()
        {
            bool success = true;
            try
            {
                PWD_TITLE_txt = this.FindResource("Pass_Str3") as string;
                Msg_Txt_txt = this.FindResource("Pass_Str1") as string;
                C_But_txt = this.FindResource("Change_str") as string;
                O_But_txt = this.FindResource("OK_Str") as string;
            }
            catch (Exception)
            {
                Msg_Txt_txt = "Please Corfim your new password";
                success = false;
            }
            return success;
        }

        private void C_But_Click(object sender, RoutedEventArgs e)
        {
            // Change mode still needs the current password in PWD, so focus goes there first.
            Ch_PWD_Grid.Visibility = Visibility.Visible;
            PWD.Focus();
        }

        private void O_But_Click(object sender, RoutedEventArgs e)
        {
            Pwd_check();
        }

        private void Pwd_check()
        {
            if (Ch_PWD_Grid.Visibility == Visibility.Visible)
            {
                // First run stores the new password without checking an old one.
                if (USB_LIB_Obj.Check_First_Run())
                {
                    // Both new boxes must be non-empty and equal; a mismatch clears only the
                    // confirm box and uses up no try.
                    if (New_PWD.Password.Length > 0 && String.Equals(New_PWD.Password, C_NEW_PWD.Password))
                    {
                        USB_LIB_Obj.SET_PASSWORD(New_PWD.Password);
                        this.DialogResult = true;
                    }
                    else
                    {
                        Msg_Txt.Content = Msg_Txt_txt;
                        C_NEW_PWD.Password = "";
                    }
                }
                else
                    if (USB_LIB_Obj.CHECK_PASSWORD(PWD.Password))
                    {
                        if (New_PWD.Password.Length > 0 && String.Equals(New_PWD.Password, C_NEW_PWD.Password))
                        {
                            USB_LIB_Obj.SET_PASSWORD(New_PWD.Password);
                            this.DialogResult = true;
                        }
                        else
                        {
                            Msg_Txt.Content = Msg_Txt_txt;
                            C_NEW_PWD.Password = "";
                        }
                    }
                    else
                    {
                        // A wrong old password clears all three boxes and counts as a failed try.
                        Msg_Txt.Content = Msg_Txt_txt;
                        PWD.Password = "";
                        New_PWD.Password = "";
                        C_NEW_PWD.Password = "";

                        if (Input_Time != 1)
        		        {
					        Input_Time--;
				        }
		                else
		                {
				            Input_Time = 3;
				            this.DialogResult = false;
		                }
                    }
            }
            else
                if (USB_LIB_Obj.CHECK_PASSWORD(PWD.Password))
                {
                    this.DialogResult = true;
                }
                else
                {
                    Msg_Txt.Content = Msg_Txt_txt;
                    PWD.Password = "";

                    if (Input_Time != 1)
                    {
                        Input_Time--;
                    }
                    else
                    {
                        Input_Time = 3;
                        this.DialogResult = false;
                    }
                }
        }

        private void PWD_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears a previous error message when the user returns to a password box.
            if(Msg_Txt.Content != null && Msg_Txt.Content.ToString().Length != 0)
                Msg_Txt.Content = "";
        }

        private void PWD_KeyUp(object sender, KeyEventArgs e)
        {
            // In change mode Enter moves on to the new password; otherwise it submits.
            if (e.Key == Key.Return)
            {
                if (Ch_PWD_Grid.Visibility == Visibility.Visible)
                    New_PWD.Focus();
                else
                    Pwd_check();
            }
        }

        private void New_PWD_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                C_NEW_PWD.Focus();
            }
        }

        private void C_NEW_PWD_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the confirm box submits the whole form.
                Pwd_check();
            }
        }
    }
}
