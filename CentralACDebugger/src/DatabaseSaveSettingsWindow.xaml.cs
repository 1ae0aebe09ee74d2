/*
 * Dialog that lists device groups for database saving and preselects the group saved in
 * App.DbgContext. Yes and No close it with a true or false DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// Interaction logic for DatabaseSaveSettingsWindow.xaml
    /// </summary>
    public partial class DatabaseSaveSettingsWindow : Window
    {
        public DatabaseSaveSettingsWindow()
        {
            InitializeComponent();
            InitComboBox();
        }

        private void InitComboBox()
        {
            // The tree data must be a SortedDictionary keyed by group address, so the entries are
            // listed in ascending key order.
            SortedDictionary<int, UIDeviceGroup>.Enumerator dictGroupsEnumerator = 
                ((SortedDictionary<int, UIDeviceGroup>)(DevTreePaneInfo.DeviceTreeData)).GetEnumerator() ;//（1.显示系统组号1-16）
            while (dictGroupsEnumerator.MoveNext())
            {
                // Key 127 and keys 0-15 are shown one-based; other keys are shown unchanged.
                // Example: key 3 shows as 4, key 127 as 1, key 40 as 40. Key 0 also shows as 1, so
                // both map to the same item.
                if (dictGroupsEnumerator.Current.Key == 127)
                    this.devGroupComboBox.Items.Add((int)(dictGroupsEnumerator.Current.Key
                    - 127 + 1));
                else if ((dictGroupsEnumerator.Current.Key >= 0) && 
                    (dictGroupsEnumerator.Current.Key < 16))
                {
                    this.devGroupComboBox.Items.Add((int)(dictGroupsEnumerator.Current.Key + 1));
                }
                else
                {
                    this.devGroupComboBox.Items.Add((int)dictGroupsEnumerator.Current.Key);//2.显示非系统组号
                }
            }
            if (this.devGroupComboBox.Items.Count > 0)
            {
                // A value of -1 means no group has been saved; otherwise the stored address plus
                // one is matched against the displayed numbers, with the first item as the
                // fallback.
                if (App.DbgContext.DatabaseSavingDevGroupAddr != -1)
                {
                    if (this.devGroupComboBox.Items.Contains((int)(App.DbgContext.DatabaseSavingDevGroupAddr + 1)))
                    {
                        this.devGroupComboBox.SelectedValue = (int)(App.DbgContext.DatabaseSavingDevGroupAddr + 1);
                    }
                    else
                    {
                        this.devGroupComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    this.devGroupComboBox.SelectedIndex = 0;
                }
            }
        }

        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
