/*
 * A WPF user control whose single list view shows either a file browser (drives, folders, files)
 * or the applications held under the "WhiteList" and "SCList" keys read through SMC_Function. Rows
 * are ViewData objects kept in Items, which becomes the control's DataContext. Every list-building
 * method pads the rows up to Height_count with blank "EMP" rows, and the view is then refreshed.
 * Click_item acts on the selected row. It either opens a folder, goes up a level or shows the
 * drive list, or it adds the selected file to both keys or removes an entry from them. Set_Color
 * recolours the header and the scroll-button resource from one of four preset colours.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;

namespace SMC_WPF
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Minimum row count that Reg_List, Disk_list and Dir_list pad up to. Fix_height holds the
        /// number of blank rows most recently added.
        /// </summary>
        public int Height_count = 10;
        public int Fix_height;
        public string Head_Titl_Str = "File Name";
        /// <summary>
        /// Set_Color changes this brush and Sel_Color in place, so anything already using them
        /// changes colour with them.
        /// </summary>
        public System.Windows.Media.SolidColorBrush HTcolor = new System.Windows.Media.SolidColorBrush();

        public System.Windows.Media.LinearGradientBrush Sel_Color = new System.Windows.Media.LinearGradientBrush();

        /// <summary>
        /// Click_item indexes this list with the view's selected index, so the view must show these
        /// rows in the same order. Most list builders fill and return this same object.
        /// </summary>
        public List<ViewData> Items = new List<ViewData>();
        public Size Grid_line_Size = new Size();
        public UserControl1()
        {
            InitializeComponent();
        }

        public void Re_flash_ListView()
        {
            listView1.Items.Refresh();
        }

        public void Set_Item_header(List<GridViewColumn> Cols)
        {
              // The cast requires the View set in XAML to be a GridView, and that same view has
              // its columns replaced.
              GridView gridView = (GridView)listView1.View;
              gridView.Columns.Clear();
              // 在列集合中加入一个表头列
              foreach (var item in Cols)
              {
                  gridView.Columns.Add(item);
              }

              // 给视图集合中添加一个视图
              listView1.View = gridView;
              // 为表中添加列表项样式                  
              listView1.ItemContainerStyle = (Style)Resources["LI2"];
        }

        public Size Get_Grid_line_Size()
        {
            return GDR.Grid_Line_size;
        }

        public Color Set_BG()
        {
            // Always returns the same opaque colour (alpha 255, red 0, green 205, blue 255),
            // whatever the control's state.
            return Color.FromArgb(255, 0, 205, 255);
        }

        /// <summary>
        /// Sel values 1 to 4 each pick one colour. That colour is used for the header background,
        /// the header text and the "Scrool_Button_Background" resource. Any other value matches no
        /// case.
        /// </summary>
        public void Set_Color(int Sel)
        {
            Sel_Color.StartPoint = new System.Windows.Point(0, 0);
            Sel_Color.EndPoint = new System.Windows.Point(1, 1);
            // Clearing first makes each call replace the stops rather than add to them. Every case
            // then adds three stops of one colour, so the gradient looks solid.
            Sel_Color.GradientStops.Clear();

            switch (Sel)
            {
                case 1:
                    this.Resources["Scrool_Button_Background"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 165, 255));
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 0, 165, 255), 0)); 
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 0, 165, 255), 0.50));               
                    
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 0, 165, 255), 1)); 

                    HTitle.Background = Sel_Color;

                    HTcolor.Color = System.Windows.Media.Color.FromArgb(255, 0, 165, 255);

                    HTitle.Foreground = HTcolor;

                    break;

                case 2:
                    this.Resources["Scrool_Button_Background"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 100, 0));
                    // Only this case sets "SelectedUnfocusedColor", so picking another case later
                    // leaves this value in place.
                    this.Resources["SelectedUnfocusedColor"] = System.Windows.Media.Color.FromArgb(255, 125, 225, 0);

                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 100, 0), 0));

                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 100, 0), 0.50));

                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 100, 0), 1));

                    HTitle.Background = Sel_Color;

                    HTcolor.Color = System.Windows.Media.Color.FromArgb(255, 255, 100, 0);

                    HTitle.Foreground = HTcolor;

                    break;

                case 3:
                    this.Resources["Scrool_Button_Background"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 225, 0));

                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 125, 225, 0), 0));
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 125, 225, 0), 0.50));
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 125, 225, 0), 1));

                    HTitle.Background = Sel_Color;

                    HTcolor.Color = System.Windows.Media.Color.FromArgb(255, 125, 225, 0);

                    HTitle.Foreground = HTcolor;
                    break;

                case 4:
                    this.Resources["Scrool_Button_Background"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));

                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 0, 0), 0));
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 0, 0), 0.50));
                    Sel_Color.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 0, 0), 1));

                    HTitle.Background = Sel_Color;

                    HTcolor.Color = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);

                    HTitle.Foreground = HTcolor;
                    break;

                // The stops were already cleared above. If HTitle still uses Sel_Color from an
                // earlier call, its background is left with no stops.
                default:
                    break;
            }
        }
        #region 選取viewItem

        public int Get_Sel_index()
        {
            // Gives -1 when no row is selected.
            return this.listView1.SelectedIndex;
        }
        #endregion

        #region 新增 ViewItems
        public void Add_new_Context(List<ViewData> Show_Item)
        {
            HTitle.Text = Head_Titl_Str;

            // Clear empties the list object held before the swap. If the caller passes that same
            // object (for example the list Reg_List returns), it is emptied before it is shown.
            Items.Clear();
            Items = Show_Item;

            this.DataContext = Items;

            // A List<T> raises no change notifications, and DataContext may be set to the same
            // object as before, so Refresh is what makes the view reread the rows.
            listView1.Items.Refresh();
        }


        public void Add_new_Context(string Root_directory)
        {
            HTitle.Text = Head_Titl_Str;

            // Because Items is emptied before Dir_list takes its snapshot, a failed read here
            // leaves an empty list with no blank padding rows.
            Items.Clear();
            Items = Dir_list(Root_directory);

            this.DataContext = Items;

            listView1.Items.Refresh();
        }


        public void Add_new_Context()
        {
            HTitle.Text = Head_Titl_Str;

            Items.Clear();

            Items = Reg_List();

            this.DataContext = Items;

            listView1.Items.Refresh(); 
        }
        #endregion
        #region 註冊檔 expert List 項目 (10個)
        /// <summary>
        /// Builds one row per "WhiteList" entry. Each row takes its icon source and Full_path from
        /// the "SCList" entry at the same index, so "SCList" must have at least as many entries.
        /// </summary>
        public List<ViewData> Reg_List()
        {
            
            Items.Clear();
            SMC_Function SMC = new SMC_Function();

            string[] Reg_Item = SMC.Get_OEM_Key("WhiteList");
            string[] Reg_Item_Path = SMC.Get_OEM_Key("SCList");

            int i = 0;
            for (i = 0; i < Reg_Item.Length; i++)
            {
                // An entry containing "N/A" anywhere becomes a blank row, with no icon and no
                // path.
                if (Reg_Item[i].IndexOf("N/A") != -1)
                {
                    Items.Add(new UserControl1.ViewData("", "EMP", "", ""));
                }
                else
                {
                    Items.Add(new UserControl1.ViewData(Reg_Item_Path[i], "White", Reg_Item[i], Reg_Item_Path[i]));
                }
            }

            // Example: 3 entries give 7 blank rows, for 10 in all. With 10 or more entries nothing
            // is added and nothing is cut.
            if (Items.Count < Height_count)
            {
                Fix_height = Height_count - Items.Count;

                for (i = 0; i < Fix_height; i++)
                {
                    Items.Add(new UserControl1.ViewData("", "EMP", "", ""));
                }
            }

            return Items;
        }

        #endregion
        #region 磁碟機 List
        public List<ViewData> Disk_list()
        {
            Items.Clear();
            DriveInfo[] DRIVE = DriveInfo.GetDrives();
            foreach (var item in DRIVE)
            {
                      // Drives are tagged "Directory", so Click_item opens them like folders. The
                      // root path serves as both the shown name and the path.
                      Items.Add(new UserControl1.ViewData("", "Directory", item.RootDirectory.FullName, item.RootDirectory.FullName));
            }

            if (Items.Count < Height_count)
            {
                Fix_height = Height_count - Items.Count;

                for (int i = 0; i < Fix_height; i++)
                {
                    Items.Add(new UserControl1.ViewData("", "EMP", "", ""));
                }
            }

            return Items;
        }
        #endregion
        #region 檔案 Dir list
        public List<ViewData> Dir_list(string Root_directory)
        {
            // A copy taken before anything changes, so the catch block can put back the rows that
            // were shown if reading the folder fails.
            List<ViewData> Items_temp = Items.ToList<ViewData>();


            try
            {
                Items.Clear();
                DirectoryInfo dir1 = new DirectoryInfo(@Root_directory);
                FileSystemInfo[] fileSystemInfos = dir1.GetFileSystemInfos();

                foreach (var item in fileSystemInfos)
                {
                    // Tests the directory flag bit, since Attributes can carry other flags
                    // together with it.
                    if ((item.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Items.Add(new UserControl1.ViewData
                           ("", "Directory", item.Name, item.FullName));
                    }
                    else
                    {
                        Items.Add(new UserControl1.ViewData
                           (item.FullName, "File", item.Name, item.FullName));
                    }
                }
                
                // The ".." row goes up a level. At a drive root there is no parent, so its empty
                // path makes Click_item show the drive list instead.
                if (dir1.Parent != null)
                    Items.Add(new UserControl1.ViewData("", "Disk", "..", dir1.Parent.FullName));
                else
                    Items.Add(new UserControl1.ViewData("", "Disk", "..", ""));

                // Sourt_Type orders by type name, descending. "File" sorts above "Disk", which
                // sorts above "Directory", so file rows come first, then "..", then folders.
                Items.Sort(new Sourt_Type());

                // Example with 2 files and 3 folders: after the type sort, the first folder is the
                // 4th row, so dir_row ends at 4. The first three rows (files and "..") are sorted
                // by name, and then the last three.
                int dir_row = 0;
                Boolean has_directory = false;

                foreach (ViewData item in Items)
                {
                    dir_row = dir_row + 1;
                    if (item.Name.IndexOf("Directory") != -1)
                    {
                        // Sorting changes the list being enumerated, so the break must follow at
                        // once, since a further MoveNext would throw. Indices 0 to dir_row-2 hold
                        // the file rows and the ".." row, which this orders by displayed name.
                        Items.Sort(0, dir_row-1, new Sourt_File());
                        has_directory = true;
                        break;
                    }

                }

                // With no folders, every row is a file or the ".." row, so the whole list is
                // sorted by name in one go.
                if (!has_directory)
                {
                    Items.Sort(new Sourt_File());
                }
                else
                {
                    // dir_row turns back into the 0-based index of the first directory row.
                    dir_row = dir_row - 1;
                    // Continuing the example: dir_row becomes 3, and the range is indices 3 to 5
                    // (count 6 - 3 = 3).
                    Items.Sort(dir_row, Items.Count - dir_row, new Sourt_File());
                }

                if (Items.Count < Height_count)
                {
                    Fix_height = Height_count - Items.Count;

                    for (int i = 0; i < Fix_height; i++)
                    {
                        Items.Add(new UserControl1.ViewData("", "EMP", "", ""));
                    }
                }


                return Items;

            }
            catch (Exception ex)
            {
                // Reached by any failure to read the folder, for example a missing path or denied
                // access. The message is shown, and the earlier rows are restored as a new list
                // object.
                System.Windows.MessageBox.Show(ex.Message);
                Items = Items_temp.ToList<ViewData>();
                this.DataContext = Items;
                return Items;
            }
        }
        #endregion

        private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Acts on the selected row by its type tag and returns the selected index as it stands
        /// after the action, or -1 when nothing is selected. Blank "EMP" rows match no branch and
        /// do nothing.
        /// </summary>
        public int Click_item()
        {
            if (listView1.SelectedIndex != -1)
            {
                ViewData selected = Items[listView1.SelectedIndex];

                // "Directory" is tested before "Disk". Each test looks for the tag anywhere in
                // Name, and none of the tags contains another.
                if (selected.Name.IndexOf("Directory") != -1)
                {
                    // The trailing separator makes the path name the folder itself when it is
                    // passed to DirectoryInfo.
                    string next_path = selected.Full_path + "\\";
                    Items = Dir_list(next_path);
                    listView1.Items.Refresh();
                }
                else if (selected.Name.IndexOf("Disk") != -1)
                {
                    // An empty path marks the ".." row at a drive root.
                    if (selected.Full_path.Length != 0)
                    {
                        string parent_path = selected.Full_path + "\\";
                        Items = Dir_list(parent_path);
                    }
                    else
                    {
                        Items = Disk_list();
                    }
                    listView1.Items.Refresh();
                }
                else if (selected.Name.IndexOf("File") != -1)
                {
                    if (new SMC_Function().check_installed())
                    {
                        // The limit of 10 counts every entry the "WhiteList" key returns,
                        // including "N/A" ones. Only the path goes into "SCList"; "WhiteList" gets
                        // the name from Get_lnk_file_name. These two branches do not refresh the
                        // view.
                        if (new SMC_Function().Get_OEM_Key("WhiteList").Length < 10)
                        {
                            new SMC_Function().Set_OEM_Key(selected.Full_path, "SCList");
                            new SMC_Function().Set_OEM_Key(new SMC_Function().Get_lnk_file_name(selected.Full_path), "WhiteList");
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("The List supports a maximum of 10 applications.");
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Please install Intel smart connect!");
                    }
                }
                else if (selected.Name.IndexOf("White") != -1)
                {
                    if (new SMC_Function().check_installed())
                    {
                        // "White" rows keep their "SCList" path in Full_path. That path is removed
                        // from "SCList", and the name derived from it is removed from "WhiteList".
                        new SMC_Function().Remove_OEM_Key(selected.Full_path, "SCList");
                        new SMC_Function().Remove_OEM_Key(new SMC_Function().Get_lnk_file_name(selected.Full_path), "WhiteList");
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Please install Intel smart connect!");
                    }
                }
            }

            return listView1.SelectedIndex;
        }

        private void listView1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void GridLineDecorator_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region 排序器
        /// <summary>
        /// 排序 按照檔案名稱排序
        /// </summary>
        public class Sourt_File : IComparer<ViewData>
        {

            /// <summary>
            /// Orders rows by shown name (Id), which may be cut to 30 characters plus "...".
            /// string.CompareTo is culture-sensitive, so this order is not ordinal.
            /// </summary>
            public int Compare(ViewData x, ViewData y)
            {
                return x.Id.CompareTo(y.Id);

            }
        }


        public class Sourt_Type : IComparer<ViewData>
        {

            public int Compare(ViewData x, ViewData y)
            {
                // The arguments are swapped, so the order is descending by type tag.
                return y.Name.CompareTo(x.Name);

            }
        }

        #endregion

        /// <summary>
        /// ViewItem 型態 class
        /// </summary>
        public class ViewData
        {
            private string _Full_path;
            private System.Drawing.Bitmap _icon;
            private string _Name;
            private string _Id;


            /// <summary>
            /// Name is the row's type tag ("Directory", "File", "Disk", "White" or "EMP"), and Id
            /// is the name shown. The icon argument is a path for Get_ICON, and Full_path is where
            /// Click_item acts.
            /// </summary>
            public ViewData(string icon, string Name, string Id, string Full_path)
            {
                try
                {
                    _Name = Name;

                    // Example: a 40-character name keeps its first 30 characters plus "...",
                    // giving 33 characters.
                    if (Id.Length > 30)
                    {
                        Id = Id.Substring(0, 30);
                        Id += "...";
                    }

                    _Id = Id;

                    // "EMP" rows and icon strings containing "0" get no icon. Any other icon
                    // string, including an empty one, is passed to Get_ICON.
                    if (Name.IndexOf("EMP") != -1)
                    {
                        _icon = null;

                    }
                    else if (icon.IndexOf("0") != -1)
                    {
                        _Full_path = "";
                        _icon = null;
                    }
                    else
                    {
                        _icon = new SMC_Function().Get_ICON(icon, 1);
                    }

                    _Full_path = Full_path;
                }
                catch (Exception ex)
                {
                    // Fields set before the failure keep their values, so Name and possibly Id may
                    // already hold the new values while the icon and path are reset.
                    System.Windows.MessageBox.Show(ex.Message);
                    _Full_path = "";
                    _icon = null;
                }
            }

            /// <summary>
            /// Reapplies the constructor's rules to an existing row, so a row can be reused without
            /// creating a new object.
            /// </summary>
            public void Change_Value(string icon, string Name, string Id, string Full_path)
            {
                try
                {
                    _Name = Name;
                    if (Id.Length > 30)
                    {
                        Id = Id.Substring(0, 30);
                        Id += "...";
                    }
                    _Id = Id;
                    if (Name.IndexOf("EMP") != -1)
                    {
                        _icon = null;

                    }
                    else if (icon.IndexOf("0") != -1)
                    {
                        _Full_path = "";
                        _icon = null;
                    }
                    else
                    {
                        _icon = new SMC_Function().Get_ICON(icon, 1);
                    }

                    _Full_path = Full_path;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    _Full_path = "";
                    _icon = null;
                }
            }

            /// <summary>
            /// 磁碟機全路徑
            /// </summary>
            public string Full_path
            {
                get
                {
                    return _Full_path;
                }
                set
                {
                    _Full_path = value;
                }
            }

            public System.Drawing.Bitmap Icon
            {
                get
                {
                    return _icon;
                }
            }

            public string Name
            {
                get
                {
                    return _Name;
                }
                set
                {
                    _Name = value;
                }
            }

            /// <summary>
            /// The setter stores the value as given, without the 30-character cut the constructor
            /// and Change_Value apply.
            /// </summary>
            public string Id
            {
                get
                {
                    return _Id;
                }
                set
                {
                    _Id = value;
                }
            }

        } // end of viewdata class

    }  // end of control class

}
