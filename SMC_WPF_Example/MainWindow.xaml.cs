/*
 * Forwards UI events to the SMC control: a double-click calls Click_item, and each button calls
 * Add_new_Context, with Programs passing the current user's Start Menu Programs folder.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace SMC_WPF_Example
{
    /// <summary>
    /// Hosts SMC_WPF.UserControl1: the Start Menu's programs to pick from, and the whitelist.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void SMC_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SMC.Click_item();
        }

        private void WhiteList_Click(object sender, RoutedEventArgs e)
        {
            SMC.Add_new_Context();
        }

        private void Programs_Click(object sender, RoutedEventArgs e)
        {
            SMC.Add_new_Context(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
        }
    }
}
