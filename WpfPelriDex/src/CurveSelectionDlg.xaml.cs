/*
 * Backs a WPF dialog with two lists: the curves offered for the device chosen in a combo box can
 * be moved into a selected list and back. The constructor copies each per-address curve list into
 * an observable collection, binds the combo box and the selected list, and wires double clicks and
 * two routed commands to the >> and << buttons. ResetProvidedeCurvesListBox rebuilds the offered
 * list for the current device. It filters by words in the device's display name and hides curves
 * that are already selected. Moving a curve stamps the device IP onto it, and moving it back uses
 * that address to find its list; the selection is capped at CurvesBuffer.CurveCount.
 */
using InterfaceLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace WpfPelriDex
{
    /// <summary>
    /// One curve that can be offered or picked. The dialog moves the same instances between both
    /// lists, so a change made while selecting, such as Address, is seen wherever the object is
    /// held.
    /// </summary>
    public class CurveItemIndexInfo
    {
        public string Header { get; set; }
        public int Index { get; set; }
        public string DispName { get; set; }
        public int Address { get; set; }
        public string Unit { get; set; }
        public string Tip { get; set; }

        /// <summary>
        /// Backing field for Times, which starts at 1 until it is set.
        /// </summary>
        protected int _times = 1;
        public int Times
        {
            get
            {
                return this._times;
            }
            set
            {
                this._times = value;
            }
        }
        /// <summary>
        /// Text shown in the selected list; for Address 3 and DispName "Temp" it yields
        /// "IP:3;Temp".
        /// </summary>
        public string Content
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("IP:");
                sb.Append(Address.ToString());
                sb.Append(";");
                sb.Append(DispName);
                return sb.ToString();
            }
        }

        public CurveItemIndexInfo()
        {
        }

        /// <summary>
        /// Copies Header, Index, DispName, Address, Unit and Times from the given instance; a null
        /// argument throws on the first read.
        /// </summary>
        public CurveItemIndexInfo(CurveItemIndexInfo itemIndexInfo)
        {
            Header = itemIndexInfo.Header;
            Index = itemIndexInfo.Index;
            DispName = itemIndexInfo.DispName;
            Address = itemIndexInfo.Address;
            Unit = itemIndexInfo.Unit;
            Times = itemIndexInfo.Times;
        }
    }

    /// <summary>
    /// CurveSelectionDlg.xaml 的交互逻辑
    /// </summary>
    public partial class CurveSelectionDlg : Window
    {
        /// <summary>
        /// Offered curves per device, keyed by the device IP address that
        /// ResetProvidedeCurvesListBox looks up and that ExeDeleteCurvesCmd returns curves to.
        /// </summary>
        private Dictionary<int, ObservableCollection<CurveItemIndexInfo>> _providedUnitCurves;
        private ObservableCollection<Device> _cboxDevs;
        private List<ObservableCollection<CurveItem>> _curveItems = new List<ObservableCollection<CurveItem>>();
        /// <summary>
        /// Collection currently bound to the offered list, from which ExeSelectCurvesCmd removes
        /// moved curves. For a device named as ODU it is the very collection held in
        /// _providedUnitCurves; for other devices it is a filtered copy.
        /// </summary>
        private ObservableCollection<CurveItemIndexInfo> _unitProvidedCurves;
        private List<ListSortDirection> _listSortDesc = new List<ListSortDirection>();
        private Dictionary<string, Layer> _layerMap;
        private List<int> _selItems = new List<int>();
        public List<int> SelItems
        {
            get { return _selItems; }
            private set { _selItems = value; }
        }

        /// <summary>
        /// Curves picked so far. When the caller passes a collection it replaces this one, so the
        /// caller sees every addition and removal directly.
        /// </summary>
        private ObservableCollection<CurveItemIndexInfo> _selectedCurves = new ObservableCollection<CurveItemIndexInfo>();
        public ObservableCollection<CurveItemIndexInfo> SelectedCurves
        {
            get { return _selectedCurves; }
        }

        #region commands 
        /// <summary>
        /// Bound to the buttons and to their handlers in InitCmds.
        /// </summary>
        RoutedCommand _deleteCurvesCmd = new RoutedCommand();
        RoutedCommand _selectCurvesCmd = new RoutedCommand();
        #endregion

        public CurveSelectionDlg(ObservableCollection<Device> devAddrs,
            Dictionary<int, List<CurveItemIndexInfo>> unitCurves,
            Dictionary<string, Layer> layers,
            ObservableCollection<CurveItemIndexInfo> selectedCurves)
        {
            this.InitializeComponent();
            // Each list is wrapped in a new ObservableCollection, so adding and removing here
            // leaves the caller's lists alone, while the curve objects themselves are shared.
            this._providedUnitCurves = new Dictionary<int, ObservableCollection<CurveItemIndexInfo>>();
            foreach (KeyValuePair<int, List<CurveItemIndexInfo>> kv in unitCurves)
            {
                this._providedUnitCurves.Add(kv.Key, new ObservableCollection<CurveItemIndexInfo>(kv.Value));
            }
            this._cboxDevs = devAddrs;
            this._layerMap = layers;
            this.SelectBtn.Content = ">>";
            this.DeleteBtn.Content = "<<";
            this.DevComboBox.ItemsSource = this._cboxDevs;
            this.DevComboBox.DisplayMemberPath = "DispName";
            this.SelectedCurveListBox.DisplayMemberPath = "Content";
            if (selectedCurves != null)
            {
                this._selectedCurves = selectedCurves;
            }
            this.SelectedCurveListBox.ItemsSource = this._selectedCurves;

            // With no devices the offered list stays unbound and _unitProvidedCurves stays null.
            if (this.DevComboBox.Items.Count != 0)
            {
                this.DevComboBox.SelectedIndex = 0;
                this.ResetProvidedeCurvesListBox(true);
            }

            // A double click moves or returns curves only while the matching button is enabled. It
            // calls the execute handlers directly with null arguments, which they don't read.
            this.ProvidedeCurvesListBox.MouseDoubleClick += new MouseButtonEventHandler(ProvidedeCurvesListBox_MouseDoubleClick);
            this.SelectedCurveListBox.MouseDoubleClick += new MouseButtonEventHandler(SelectedCurveListBox_MouseDoubleClick);
            this.InitCmds();
        }

        void SelectedCurveListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.DeleteBtn.IsEnabled)
            {
                this.ExeDeleteCurvesCmd(null, null);
            }
        }

        void ProvidedeCurvesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectBtn.IsEnabled)
            {
                this.ExeSelectCurvesCmd(null, null);
            }
        }

        private void InitCmds()
        {
            this.SelectBtn.Command = this._selectCurvesCmd;
            this.DeleteBtn.Command = _deleteCurvesCmd;
            // The buttons' enabled state follows these CanExecute handlers, which WPF re-queries
            // as input changes.
            CommandBinding cmdSelecyCurve = new CommandBinding(this._selectCurvesCmd, ExeSelectCurvesCmd, CanExeSelectCurvesCmd);
            CommandBinding cmdDeleteCurve = new CommandBinding(_deleteCurvesCmd,
                ExeDeleteCurvesCmd, CanExeDeleteCurvesCmd);
            this.CommandBindings.Add(cmdSelecyCurve);
            this.CommandBindings.Add(cmdDeleteCurve);
        }

        /// <summary>
        /// Needs a highlighted offered curve and a chosen device, and does nothing once the
        /// selected list has reached CurvesBuffer.CurveCount.
        /// </summary>
        private void ExeSelectCurvesCmd(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.ProvidedeCurvesListBox.SelectedItem != null
                && this.DevComboBox.SelectedItem != null)
            {
                if (this._selectedCurves.Count >= CurvesBuffer.CurveCount)
                {
                    return;
                }
                // Moved curves are collected first and removed afterwards, because removing them
                // from the bound collection would change SelectedItems during the loop.
                List<CurveItemIndexInfo> removeCurves = new List<CurveItemIndexInfo>();
                for (int i = 0; i < this.ProvidedeCurvesListBox.SelectedItems.Count; i++)
                {
                    CurveItemIndexInfo curve = (CurveItemIndexInfo)this.ProvidedeCurvesListBox.SelectedItems[i];
                    // The device IP goes into Address, which Content displays and which the delete
                    // path uses to pick the list the curve returns to.
                    curve.Address = (this.DevComboBox.SelectedItem as Device).DevInfo.IpAddress;
                    this._selectedCurves.Add(curve);
                    removeCurves.Add(curve);

                    // Stops at the cap. For example, with a cap of 8, 6 already selected and 4
                    // highlighted, only the first 2 move and the other 2 stay offered.
                    if (this._selectedCurves.Count == CurvesBuffer.CurveCount)
                    {
                        this.SelectBtn.IsEnabled = false;
                        break;
                    }
                }
                for (int i = 0; i < removeCurves.Count; i++)
                {
                    if (this._unitProvidedCurves.Contains(removeCurves[i]))
                    {
                        this._unitProvidedCurves.Remove(removeCurves[i]);
                    }
                }
            }
        }
        private void CanExeSelectCurvesCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when at least one offered curve is highlighted and the selected list is
            // below the cap. The sender is the dialog, because the binding sits in its
            // CommandBindings.
            CurveSelectionDlg dlg = sender as CurveSelectionDlg;
            if (dlg != null
                && dlg.ProvidedeCurvesListBox.SelectedItems.Count != 0
                && dlg.SelectedCurveListBox.Items.Count < CurvesBuffer.CurveCount)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Adds each highlighted selected curve back to the offered collection stored under its
        /// Address. A curve whose address has no entry is just dropped from the selection.
        /// </summary>
        private void ExeDeleteCurvesCmd(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.SelectedCurveListBox.SelectedItems.Count != 0)
            {
                List<CurveItemIndexInfo> removeCurves = new List<CurveItemIndexInfo>();
                for (int i = 0; i < this.SelectedCurveListBox.SelectedItems.Count; i++)
                {
                    CurveItemIndexInfo curve = (CurveItemIndexInfo)this.SelectedCurveListBox.SelectedItems[i];
                    if (this._providedUnitCurves.ContainsKey(curve.Address))
                    {
                        this._providedUnitCurves[curve.Address].Add(curve);
                    }
                    removeCurves.Add(curve);
                }
                // Removal runs as a second pass so that SelectedItems is not changed while it is
                // being walked.
                for (int i = 0; i < removeCurves.Count; i++)
                {
                    this._selectedCurves.Remove(removeCurves[i]);
                }
                // Highlights the first remaining curve so that another << can follow without a new
                // click.
                if (this._selectedCurves.Count != 0)
                {
                    this.SelectedCurveListBox.SelectedIndex = 0;
                }
                // Once the count falls below the cap, the >> button may be used again.
                if (this._selectedCurves.Count < CurvesBuffer.CurveCount)
                {
                    this.SelectBtn.IsEnabled = true;
                }
            }
        }

        private static void CanExeDeleteCurvesCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            CurveSelectionDlg dlg = sender as CurveSelectionDlg;
            // The sender is the dialog that holds the binding; anything else disables the command.
            if (dlg != null && dlg.SelectedCurveListBox.SelectedItems.Count != 0)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ResetProvidedeCurvesListBox(bool isResetSelCurves)
        {
            // Does nothing if no device is chosen or its IP has no curve list, and the previously
            // bound list then stays shown.
            if (this.DevComboBox.SelectedIndex != -1)
            {
                Device dev = this._cboxDevs[this.DevComboBox.SelectedIndex];

                if (this._providedUnitCurves != null && this._providedUnitCurves.ContainsKey(dev.DevInfo.IpAddress))
                {
                    this._unitProvidedCurves = this._providedUnitCurves[dev.DevInfo.IpAddress];

                    ObservableCollection<CurveItemIndexInfo> filteredResult = new ObservableCollection<CurveItemIndexInfo>();


                    string devInfo = dev.DispName;
                    // A device name containing "ODU" or its alternate label offers the device's
                    // whole stored collection, not a copy. Later removals from the offered list
                    // therefore change the stored collection too.
                    if (devInfo.Contains("ODU") || devInfo.Contains("外机"))
                    {
                        filteredResult = this._unitProvidedCurves;
                    }

                    // Other device kinds offer only curves whose Header equals the matching label.
                    // A name with several markers gets the union, and the Contains check stops
                    // duplicates. A name matching none yields an empty list; for example, "IDU 2"
                    // shows only curves with Header "IDU" or its alternate.
                    if (devInfo.Contains("IDU") || devInfo.Contains("内机"))
                    {
                        for (int i = 0; i < this._unitProvidedCurves.Count; i++)
                        {
                            CurveItemIndexInfo itemInfo = this._unitProvidedCurves[i];
                            if (itemInfo.Header == "IDU" || itemInfo.Header == "内机")
                            {
                                if (!filteredResult.Contains(itemInfo))
                                {
                                    filteredResult.Add(itemInfo);
                                }
                            }
                        }
                    }

                    if (devInfo.Contains("Water tank") || devInfo.Contains("水箱"))
                    {
                        for (int i = 0; i < this._unitProvidedCurves.Count; i++)
                        {
                            CurveItemIndexInfo itemInfo = this._unitProvidedCurves[i];
                            if (itemInfo.Header == "Water tank" || itemInfo.Header == "水箱")
                            {
                                if (!filteredResult.Contains(itemInfo))
                                {
                                    filteredResult.Add(itemInfo);
                                }
                            }
                        }
                    }

                    if (devInfo.Contains("Hydro box") || devInfo.Contains("发生器"))
                    {
                        for (int i = 0; i < this._unitProvidedCurves.Count; i++)
                        {
                            CurveItemIndexInfo itemInfo = this._unitProvidedCurves[i];
                            if (itemInfo.Header == "Hydro box" || itemInfo.Header == "发生器")
                            {
                                if (!filteredResult.Contains(itemInfo))
                                {
                                    filteredResult.Add(itemInfo);
                                }
                            }
                        }
                    }

                    if (devInfo.Contains("ERV") || devInfo.Contains("新风机"))
                    {
                        for (int i = 0; i < this._unitProvidedCurves.Count; i++)
                        {
                            CurveItemIndexInfo itemInfo = this._unitProvidedCurves[i];
                            if (itemInfo.Header == "ERV" || itemInfo.Header == "新风机")
                            {
                                if (!filteredResult.Contains(itemInfo))
                                {
                                    filteredResult.Add(itemInfo);
                                }
                            }
                        }
                    }
                    // From here on, select and delete work on this filtered collection, which the
                    // offered list shows by DispName.
                    this._unitProvidedCurves = filteredResult;
                    this.ProvidedeCurvesListBox.ItemsSource = this._unitProvidedCurves;
                    this.ProvidedeCurvesListBox.DisplayMemberPath = "DispName";
                    // Hides curves that are already selected. Candidates are taken from the stored
                    // collection and snapshotted by ToList before removal. Contains compares by
                    // reference, since CurveItemIndexInfo doesn't override equality.
                    if (this._selectedCurves != null)
                    {
                        List<CurveItemIndexInfo> removed = this._providedUnitCurves[dev.DevInfo.IpAddress].Where(item =>
                            {
                                return this._selectedCurves.Contains(item);
                            }).ToList();

                        foreach (CurveItemIndexInfo item in removed)
                        {
                            this._unitProvidedCurves.Remove(item);
                        }
                    }

                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog and returns true;
            // SelectedCurves then holds the picks.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Changes already made to SelectedCurves, or to Address values, are not rolled back
            // here.
            this.DialogResult = false;
            return;
        }

        private void Sort(ListView lv, string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView =
              CollectionViewSource.GetDefaultView(lv.ItemsSource);

            if (dataView != null)
            {
                dataView.SortDescriptions.Clear();
                SortDescription sd = new SortDescription("Name", direction);
                dataView.SortDescriptions.Add(sd);
                dataView.Refresh();
            }
        }

        private void DevComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the offered list for the newly chosen device, then highlights the first
            // selected curve if there is one.
            this.ResetProvidedeCurvesListBox(false);
            if (this.SelectedCurveListBox.Items.Count != 0)
            {
                this.SelectedCurveListBox.SelectedIndex = 0;
            }
        }

        private void SelectedCurveListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every change of highlight in the selected list rebuilds the offered list from the
            // stored collections, so curves returned with << reappear on the left.
            this.ResetProvidedeCurvesListBox(false);
        }

        private void SelectBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ProvidedeCurvesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

    }

    public struct UnitCurves
    {
        public List<int> UnitItems { get; set; }
        public List<string> CurveItems { get; set; }
        public string Name { get; set; }
    }
}
