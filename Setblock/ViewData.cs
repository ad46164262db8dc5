/*
 * Holds one row of the device list: a display name, a status text, a path string that MainWindow
 * uses for the USB class code, and an icon. The constructor and Change_Value apply the same rules,
 * so a row built or updated with the same arguments ends up the same. Every branch leaves the icon
 * null.
 */
using System;
using System.Drawing;
using System.Windows.Interop;
using System.Windows;

namespace Setblock
{
    public class ViewData
    {
        public void Change_Value(String icon, String Name, String Id, String Full_path)
        {
            try
            {
                this._Name = Name;

                // A status text over 30 characters is cut to 30 characters and followed by "...".
                // For example, a 35-character text becomes 33 characters.
                if (Id.Length > 30)
                {
                    Id = Id.Substring(0, 30);
                    Id += "...";
                }

                this._Id = Id;

                if (Name.IndexOf("EMP") != -1)
                {
                    this._icon = null;
                }
                else if (icon.IndexOf("0") != -1)
                {
                    this._Full_path = "";
                    this._icon = null;
                }
                else
                {
                    this._icon = null;
                }
                // Every branch that does not throw ends with Full_path set from the argument, so
                // the earlier clearing of _Full_path has no lasting effect.
                this._Full_path = Full_path;
            }
            catch (Exception)
            {
                this._Full_path = "";
                this._icon = null;
            }
        }
        public ViewData(String icon, String Name, String Id, String Full_path)
        {
            

            try
            {
                this._Name = Name;

                if (Id.Length > 30)
                {
                    Id = Id.Substring(0, 30);
                    Id += "...";
                }

                this._Id = Id;

                if (Name.IndexOf("EMP") != -1)
                {
                    this._icon = null;
                }
                else if (icon.IndexOf("0") != -1)
                {
                    this._Full_path = "";
                    this._icon = null;
                }
                else
                {
                    this._icon = null;

                }
                this._Full_path = Full_path;
            }
            catch (Exception)
            {
                // Reached when Id or Name is null. Name may already be stored, but Full_path is
                // set to empty.
                this._Full_path = "";
                this._icon = null;
            }
        }
        
        private string _Full_path;
        

        private Bitmap _icon;
        

        private string _Name;
        

        private string _Id;
        

        public string Full_path
        {
            get { return _Full_path; }
            set { _Full_path = value; }
        }

        public Bitmap Icon
        {
            get { return _icon; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
    }
}
