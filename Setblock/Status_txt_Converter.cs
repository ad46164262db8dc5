/*
 * Turns a Boolean binding value into the blocked or unblocked status text from the current
 * language dictionary; values of any other type pass through unchanged. ConvertBack returns
 * Binding.DoNothing, so edits in the target are never written back to the source.
 */
using System;
using System.Windows.Data;

namespace Setblock
{
    public class Status_txt_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
            {
                String _Strs1,_Strs2;
                System.Windows.ResourceDictionary _tmp_R = null;

                // The language dictionary is loaded again on every conversion, so the text follows
                // the current language setting.
                _tmp_R = Lang.Get_Lang_Resource();
                _Strs1 = "Enabled";
                _Strs2 = "Disabled";
                if (_tmp_R != null)
                {
                    try
                    {
                        _Strs1 = _tmp_R["But_Str1"] as string;
                        _Strs2 = _tmp_R["But_Str2"] as string;
                    }
                    catch (Exception)
                    {
                        _Strs1 = "Enabled";
                        _Strs2 = "Disabled";           
                    }
                  
                  
                }

                // True gives the But_Str1 text and false gives the But_Str2 text.
                if ((Boolean)value)
                {
                    value = _Strs1;
                }
                else
                {
                    value = _Strs2;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
