/*
 * Runs a step-by-step debugging wizard page. The user control wraps eighteen step views in a step
 * controller and sends key frames through CANDeE5CmdProcessor for start, break and skip. It routes
 * each device data update by parameter position to the status text, the controller or the current
 * step. A popup lists one step's sampled values taken from the device group. DebugStep is each
 * view's data context: its status handling sets images and the Forward and Back flags the view
 * binds to, and its Back and Forward send key frames. DebugInfoItem holds one line of that list.
 * The enter flag taken from position 8020 gates most other updates, so the order in which
 * positions arrive matters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using InterfaceLib;

namespace CANLib
{
	public partial class DebugPageContent : UserControl, InterfaceLib.IDevDataUpdated
	{
      
        /// <summary>
        /// Owns the sequence of DebugStep objects; its Current step is the one that data updates
        /// and status changes are applied to.
        /// </summary>
        DebugStepController _debugStepsController = new DebugStepController();
        /// <summary>
        /// Holds the boolean value last received at position 8020; most other positions in
        /// UpdateUIDevData are ignored while it is false.
        /// </summary>
        bool _debugEnterFlag = false;
        /// <summary>
        /// Set on entering debug and cleared on the first exit, so the button re-enable and step
        /// reset run once per debug session rather than on every repeated false value.
        /// </summary>
        bool _isInDebug = false;
        NotifyDictionary<int, DebugInfoItem> _debugInfoItems = new NotifyDictionary<int, DebugInfoItem>();
        int _masterUnitAddr = 8; //group addr supprot
        /// <summary>
        /// The step whose info button last opened the popup, so a second click on the same step
        /// toggles the popup instead of reopening it; null after the popup is closed by that
        /// toggle.
        /// </summary>
        DebugStep _cmdInfoBtn;

        /// <summary>
        /// Named elements exist only after InitializeComponent, so the step views are gathered
        /// afterwards and handed to the controller in display order, Setp00 through Setp17.
        /// </summary>
        public DebugPageContent()
        {
            this.InitializeComponent();

            List<DebugStepUI> steps = new List<DebugStepUI>() { this.Setp00, this.Setp01, this.Setp02, this.Setp03, this.Setp04,
                                                               this.Setp05, this.Setp06, this.Setp07, this.Setp08, this.Setp09,
                                                               this.Setp10,this.Setp11,this.Setp12,this.Setp13,this.Setp14,
                                                               this.Setp15,this.Setp16,this.Setp17};
            _debugStepsController.Initialize(steps);

            InitInfoCmdBinding();

            // The list shows each entry's Value.LasDesc because its ItemsSource is the
            // int-to-DebugInfoItem dictionary filled in SetInfoListContent.
            stepInfoListBox.DisplayMemberPath = "Value.LasDesc";
        }

        /// <summary>
        /// Anchors the popup to the step view that raised the event and opens it; a sender that is
        /// not a DebugStepUI leaves the popup with no placement target.
        /// </summary>
        private void OpenPopup(object sender, EventArgs e)
        {
            DebugStepUI dbstepUI = sender as DebugStepUI;
            this.stepInfoPopup.PlacementTarget = dbstepUI;
            this.stepInfoPopup.IsOpen = true;
        }

        protected void InitInfoCmdBinding()
        {
            // Routes the OpenInfoCmd raised by the step views' info buttons to ExecuteOpenInfoCmd.
            this.CommandBindings.Add(new CommandBinding(DebugStepUI.OpenInfoCmd, ExecuteOpenInfoCmd));
        }
        protected void ExecuteOpenInfoCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Cleared first so each opening lists only the clicked step's parameters, even when no
            // device is found and nothing is added.
            _debugInfoItems.Clear();
            // Only a RibbonButton source is handled; its Tag carries the step view, whose
            // DataContext is the DebugStep assigned in the DebugStep constructor.
            System.Windows.Controls.Ribbon.RibbonButton button = e.OriginalSource as System.Windows.Controls.Ribbon.RibbonButton;
            if (button != null)
            {
                DebugStepUI ui = button.Tag as DebugStepUI;
                DebugStep cmdDebugStep = ui.DataContext as DebugStep;

                // A click on another step's button always ends with the popup open, closing it
                // first if it was showing; a click on the same step flips it between open and
                // closed.
                if (_cmdInfoBtn != cmdDebugStep)
                {
                    if (this.stepInfoPopup.IsOpen)
                    {
                        this.stepInfoPopup.IsOpen = false;
                    }

                    this.stepInfoPopup.IsOpen = true;
                }
                else
                {
                    //show close
                    this.stepInfoPopup.IsOpen = !this.stepInfoPopup.IsOpen;
                }

                // On open the list is refilled and the step remembered; on close the popup is
                // collapsed and the remembered step dropped, so the next click on any button
                // reopens it.
                if (this.stepInfoPopup.IsOpen)
                {
                    // With no DebugStep behind the view the method returns with the popup open,
                    // the list empty and the remembered step unchanged.
                    if (cmdDebugStep == null)
                    {
                        return;
                    }
                    
                    // Steps 5 and 6 list values from devices at addresses 8 to 11, step 7 from
                    // devices at addresses 32 to 111; every other step lists only the master unit.
                    // Absent devices are skipped in the loops and in the default branch.
                    switch (cmdDebugStep.StepIndex)
                    {
                        case 5:
                            for (int i = 8; i < 12; i++ )
                            {
                               Device dev1 = CAN.DevCmdCallback.GetDeviceGroupCallback().GetDevice(i);
                               if (dev1 != null)
                               {
                                   SetInfoListContent(dev1, cmdDebugStep);
                               }
                            }
                            break;
                        
                        case 6:
                            for (int i = 8; i < 12; i++)
                            {
                                Device dev1 = CAN.DevCmdCallback.GetDeviceGroupCallback().GetDevice(i);
                                if (dev1 != null)
                                {
                                    SetInfoListContent(dev1, cmdDebugStep);
                                }
                            }
                            break; 

                        case 7:
                            for (int i = 32; i < 112; i++)
                            {
                                Device dev1 = CAN.DevCmdCallback.GetDeviceGroupCallback().GetDevice(i);
                                if (dev1 != null)
                                {
                                    SetInfoListContent(dev1, cmdDebugStep);
                                }
                            }
                            break; 
                        default:
                            Device masterDev = CAN.DevCmdCallback.GetDeviceGroupCallback().GetDevice(_masterUnitAddr);
                            if (masterDev != null)
                            {
                                SetInfoListContent(masterDev, cmdDebugStep);
                            }
                            break;
                    }
                    // Recorded only after the list is filled, so the toggle check in the next call
                    // compares against the step actually shown.
                    _cmdInfoBtn = cmdDebugStep;
                }
                else
                {
                    this.stepInfoPopup.Visibility = Visibility.Collapsed;
                    _cmdInfoBtn = null;
                }
            }
        }

        /// <summary>
        /// For every parameter index in the step's SampleData, builds a line of sample time,
        /// display name and value. For example, a device sampled at 14:05:09 whose parameter 10320
        /// is named Units with value 3 gives "14:05:09 Units:3". The sample time is the device's
        /// single DevInfo.SampleTime, so all lines from one device share it. The title, tooltip and
        /// visibility are refreshed after each device is added.
        /// </summary>
        private void SetInfoListContent(Device masterDev, DebugStep queryDebugStep)
        {
            foreach (int filterID in queryDebugStep.SampleData)
            {
                DebugInfoItem inf = new DebugInfoItem();
                inf.Index = filterID;
                // The index is narrowed to 16 bits for the protocol lookup, so indices above 65535
                // would wrap to a different parameter.
                inf.Description = masterDev.DevMeta.TemplateProtocol.GetParamItemMeta((UInt16)inf.Index).GetDispName((ushort)inf.Index);
                inf.LastSampleTime = masterDev.DevInfo.SampleTime;
                StringBuilder desc = new StringBuilder();
                desc.Append(inf.LastSampleTime.ToString("HH:mm:ss"));
                desc.Append(" ");
                desc.Append(inf.Description);
                desc.Append(":");
                desc.Append(masterDev.GetParamDispValue((ushort)inf.Index));
                inf.LasDesc = desc.ToString();
                // The dictionary is keyed by parameter index, so in steps 5 to 7 only the first
                // device that samples an index is listed; only one entry per index can be held.
                if (!_debugInfoItems.ContainsKey(inf.Index))
                {
                    _debugInfoItems.Add(inf.Index, inf);
                }
            }

            // Reassigning the same dictionary instance would not refresh the list, so ItemsSource
            // is cleared first to force the ListBox to rebuild its items.
            stepInfoListBox.ItemsSource = null;
            stepInfoListBox.ItemsSource = _debugInfoItems;
            
            stepInfoTitle.Text = queryDebugStep.Desc;
            stepInfoTitle.ToolTip = queryDebugStep.Desc;

            // Undone by the close button, OnLostFocus, ResetUIContent and the toggle branch of
            // ExecuteOpenInfoCmd.
            this.stepInfoPopup.Visibility = Visibility.Visible;
        }
        
        /// <summary>
        /// Allows the command whenever the routed event has a source.
        /// </summary>
        protected void CanExeOpenInfoCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        Dictionary<int, TextBlock> _txtBlocks = new Dictionary<int, TextBlock>();

        /// <summary>
        /// Dispatches one device value by its parameter position. Position 8020 enters or leaves
        /// debug mode; 8528, 8538 and 8025 feed the controller or the current step's status; 10324,
        /// 8546, 10320, 10321 and 4100 act only when the current step has a specific index. Every
        /// other position goes to the current step. All branches except 8020, and 8025 outside
        /// debug, require the enter flag; sampleTime is not used.
        /// </summary>
        public void UpdateUIDevData<T>(int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible
        {
            string statusTxt = "";
            switch (beginPos)
            {
                // Convert.ToBoolean treats any nonzero value as true. A value of 1 disables the
                // start button and shows the in-debug text. A value of 2 also disables the button
                // and sets the flag but leaves the status text unchanged.
                case 8020:
                    _debugEnterFlag = Convert.ToBoolean(val);
                    if (_debugEnterFlag)
                    {
                        //debug is in progress
                        DebugActionButton.IsEnabled = false;
                        _isInDebug = true;
                       
                        if (Convert.ToInt32(val) == 1)
                        {
                            if (_debugStepsController.Current != null)
                            {
                                // Language IDs 1 to 9 choose a translation of the status text; any
                                // other ID falls back to English.
                                switch (CAN.DevCmdCallback.LanguageIDNum())
                                {
                                    case 1: statusTxt = "调试中"; break;
                                    case 2: statusTxt = "В процессе отладки"; break;
                                    case 3: statusTxt = "En depuración"; break;
                                    case 4: statusTxt = "Hata Ayıklama modunda"; break;
                                    case 5: statusTxt = "In der  Überprüfung"; break;
                                    case 6: statusTxt = "Debugging in esecuzione"; break;
                                    case 7: statusTxt = "Correction des erreurs en cours"; break;
                                    case 8: statusTxt = "Em comissionamento"; break;
                                    case 9: statusTxt = "調試中"; break;
                                    default: statusTxt = "Under debugging"; break;
                                }
                                StatusTb.Text = statusTxt;
                                StatusTb.ToolTip = statusTxt;
                            }
                        }
                    }
                    else
                    {
                        // The not-debugged text is shown only for an exact value of 0.
                        if (Convert.ToInt32(val) == 0)
                        {
                            //exit debug
                            switch (CAN.DevCmdCallback.LanguageIDNum())
                            {
                                case 1: statusTxt = "未调试"; break;
                                case 2: statusTxt = "Отладка не проводилась"; break;
                                case 3: statusTxt = "No depurado"; break;
                                case 4: statusTxt = "Hata Ayıklayamadı"; break;
                                case 5: statusTxt = "Nicht überprüft"; break;
                                case 6: statusTxt = "Non sta facendo Debugging "; break;
                                case 7: statusTxt = "Correction des erreurs non réalisée"; break;
                                case 8: statusTxt = "Não comissionado"; break;
                                case 9: statusTxt = "未調試"; break;
                                default: statusTxt = "Not debugged"; break;
                            }
                            StatusTb.Text = statusTxt;
                            StatusTb.ToolTip = statusTxt;
                        }

                         // Reached whenever the enter flag is false; the reset runs only if debug
                         // mode had been entered, covering both a normal exit and a device that
                         // stops reporting debug mode.
                         if (_isInDebug)
                         {
                            //device broken down or device quit debug mode 
                            _isInDebug = false;
                            DebugActionButton.IsEnabled = true;                           
                            _debugStepsController.ResetUIContent(); 
                         }
                    } 
                    break;

                // The raw value is handed to the controller's AutoTrigger only while in debug
                // mode.
                case 8528:
                    if (_debugEnterFlag)
                    {
                        _debugStepsController.AutoTrigger(Convert.ToInt32(val));
                    }
                    
                    break;

                // The value is cast to DebugStepStatus and passed to the current step; the base
                // Transmit acts only on running, success and error, so other values change
                // nothing.
                case 8538:
                    if (_debugEnterFlag)
                    {
                        if (_debugStepsController.Current != null)
                        {
                            _debugStepsController.Current.UpdateDebugStepStatus((DebugStepStatus)Convert.ToInt32(val));
                        }
                    }
                    break;

                // Only step 8 uses this value. It drives the progress bar and is shown with an "h"
                // suffix, so a value of 12 displays "12 h".
                case 10324:
                    if (_debugEnterFlag)
                    {
                        if (_debugStepsController.Current != null && _debugStepsController.Current.StepIndex == 8)
                        {
                            _debugStepsController.Current.SetProccessBarValue(Convert.ToInt32(val));

                            string unit = "h";
                            _debugStepsController.Current.SetNumberTbValue(Convert.ToDouble(val).ToString() + " " + unit);
                        }
                    }
                    break;

                // Only step 10 uses this value. A value of 1 sets U6sign and enables Forward. Any
                // other value disables Forward but leaves U6sign as it was, so a later error on
                // step 10 can still allow Forward.
                case 8546:
                    if (_debugStepsController.Current != null)
                    {
                        if (_debugEnterFlag)
                        {
                            if (_debugStepsController.Current.StepIndex == 10)
                            {
                                //when debug step proceed to U6, can forward enable after U6 is set in this situation
                                if (Convert.ToInt32(val) == 1)
                                {
                                    //set ture if U6 is setted
                                    _debugStepsController.Current.U6sign = true;
                                    _debugStepsController.Current.CanForword = true; 
                                }
                                else
                                {
                                    _debugStepsController.Current.CanForword = false; 
                                }
                            }
                        }
                    } 
                    break;

                // In debug mode the value goes to the controller as a boolean. Once 8020 has
                // cleared the flag, a value of 1 here shows the completed text, so this text
                // appears only if 8025 arrives after the exit at 8020.
                case 8025:
                    if (_debugEnterFlag)
                    {
                        if (_debugStepsController.Current != null)
                        {
                            _debugStepsController.UpdateDebugProcess(Convert.ToBoolean(val));
                        }
                    }
                    else
                    {
                        if (Convert.ToInt32(val) == 1)
                        {
                            //当调试完成后设备退出调试后显示调试完成的信息
                            switch (CAN.DevCmdCallback.LanguageIDNum())
                            {
                                case 1: statusTxt = "调试完成"; break;
                                case 2: statusTxt = "Отладка завершена"; break;
                                case 3: statusTxt = "Depuración completa"; break;
                                case 4: statusTxt = "Hata Ayıklama tamamlandı"; break;
                                case 5: statusTxt = "Überprüfung abgeschlossen"; break;
                                case 6: statusTxt = "Debugging completato"; break;
                                case 7: statusTxt = "Correction des erreurs terminée"; break;
                                case 8: statusTxt = "Comissionamento completo"; break;
                                case 9: statusTxt = "調試完成"; break;
                                default: statusTxt = "Debugging completed"; break;
                            }
                            StatusTb.Text = statusTxt;
                            StatusTb.ToolTip = statusTxt;
                        }
                    }
                    break;
                // Only step 3 shows this value. The unit is added only for language 1, so a value
                // of 5 displays "5 台" there and "5 " with a trailing space in every other
                // language.
                case 10320:
                    if (_debugEnterFlag)
                    {
                        if (_debugStepsController.Current != null)
                        {
                            if (_debugStepsController.Current.StepIndex==3)
                            {
                                string unit = "";
                                if (CAN.DevCmdCallback.LanguageIDNum() == 1)
                                {
                                    unit = "台";
                                }
                                _debugStepsController.Current.SetNumberTbValue(val.ToString() + " " + unit);
                            }
                        }    
                    }
                    break;
                 // Same display as position 10320, but for step 4.
                 case 10321:
                    if (_debugEnterFlag)
                    {
                        if (_debugStepsController.Current != null)
                        {
                            if (_debugStepsController.Current.StepIndex == 4)
                            {
                                string unit = "";
                                if (CAN.DevCmdCallback.LanguageIDNum() == 1)
                                {
                                    unit = "台";
                                }
                                _debugStepsController.Current.SetNumberTbValue(val.ToString() + " " + unit);
                            }
                        }
                    }
                    break;
              // Step 3 disables Forward when the value equals 24628, and step 4 enables it when
              // the value equals 24676; other values leave Forward unchanged.
              case 4100:
                    if (_debugStepsController.Current != null)
                    {
                        if (_debugEnterFlag)
                        {
                            if (_debugStepsController.Current.StepIndex == 3)
                            {
                                if (Convert.ToInt32(val) == 24628)
                                {
                                    _debugStepsController.Current.CanForword = false;
                                }
                            }
                            if (_debugStepsController.Current.StepIndex == 4)
                            {
                                if (Convert.ToInt32(val) == 24676)
                                {
                                    _debugStepsController.Current.CanForword = true;
                                }
                            }
                        }
                    }
                    break;
                // All other positions go to the current step, narrowed to 16 bits; the step
                // ignores positions outside its SampleData.
                default:
                    if (_debugStepsController.Current != null && _debugEnterFlag)
                    {
                        _debugStepsController.Current.UpdateDevValues(devAddr, (UInt16)beginPos, val);  
                    }
                    break;

            }
        }

        /// <summary>
        /// Updates that carry a device display name have no effect on this page.
        /// </summary>
        public void UpdateUIDevDataWithDevName<T>(string devDispName, int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible
        {
            
        }

        /// <summary>
        /// Hides the popup when the page loses focus, whether it was only open or only visible.
        /// </summary>
        public void OnLostFocus()
        {
            if (this.stepInfoPopup.Visibility == Visibility.Visible || this.stepInfoPopup.IsOpen)
            {
                this.stepInfoPopup.Visibility = Visibility.Collapsed;
                this.stepInfoPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Resets the steps and popup before sending the start key, so the old state is cleared
        /// before the device replies. The frame carries 8, 113 and 43 at DebugKeysPos; break, skip,
        /// back and forward send the same frame with 62, 79, 45 and 44.
        /// </summary>
        private void DebugActionButton_Click(object sender, RoutedEventArgs e)
        {
            ResetUIContent();
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(), 
                                               8, 
                                               113,
                                               43,
                                               CANFrameHelper.DebugKeysPos);
        }

        private void BreakButton_Click(object sender, RoutedEventArgs e)
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                                               8,
                                               113,
                                               62,
                                               CANFrameHelper.DebugKeysPos);
        }
        
        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                                               8,
                                               113,
                                               79,
                                               CANFrameHelper.DebugKeysPos);
        }

        /// <summary>
        /// Resets every step through the controller and closes the popup. It is used only before
        /// starting; an exit seen at 8020 calls the controller's own ResetUIContent instead.
        /// </summary>
        private void ResetUIContent()
        {
            _debugStepsController.Reset();

            this.stepInfoPopup.Visibility = Visibility.Collapsed;
            this.stepInfoPopup.IsOpen = false;
        }

        private void stepInfoCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.stepInfoPopup.Visibility = Visibility.Collapsed;
            this.stepInfoPopup.IsOpen = false;
        }

        private void stepInfoPopup_Opened(object sender, EventArgs e)
        {

        }
    }
    /// <summary>
    /// Info of debug data 
    /// </summary>
    public class DebugInfoItem: INotifyPropertyChanged 
    {
        /// <summary>
        /// The parameter position and the key under which the entry is stored in the popup's
        /// dictionary.
        /// </summary>
        public int Index
        {
            set;
            get;
        }

        public string Description
        {
            set;
            get;
        }
        string _lasDesc;
        /// <summary>
        /// The only property that raises PropertyChanged, so the list text bound to LasDesc updates
        /// when it is reassigned; the other properties do not notify.
        /// </summary>
        public string LasDesc 
        {  
            get
            {
                return _lasDesc;
            }
            set
            {
                _lasDesc = value;
                OnPropertyChanged("LasDesc");
            }
 
        }

        public int Addr
        {
             set;
             get;
        }
        
        public DateTime LastSampleTime
        {
            set;
            get;
        }


        public DateTime FirSampleTime
        {
            set;
            get;
        }
        
        /// <summary>
        /// Returns Description, which is null until it has been set.
        /// </summary>
        public override string ToString()
        {
            return this.Description;
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }  
    
    /// <summary>
    /// Debug step data context
    /// </summary>
    public class DebugStep: IDebugStepCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// The view this step drives directly, both for its images and number text and through data
        /// binding.
        /// </summary>
        protected DebugStepUI _ui;

        protected DebugStepController _controller;

        protected bool _canForward = false;

        protected bool _canBack = false;

        //when the connection wrong in the 10 step your can enter ignore level
        protected bool _U6sign = false;
        /// <summary>
        /// Read only in the error branch of Transmit, where it lets step 10 keep Forward enabled
        /// after an error.
        /// </summary>
        public bool U6sign
        {
            get
            {
                return _U6sign;
            }
            set
            {
                _U6sign = value;
            }
        }
        
        /// <summary>
        /// When false, the small status image is collapsed at the end of the success and error
        /// branches, overriding the Visible set just before.
        /// </summary>
        protected bool _showDebugStepInfoWnd = false;

        public bool ShowDebugStepInfoWnd
        {
            get
            {
                return _showDebugStepInfoWnd;
            }
            set
            {
                _showDebugStepInfoWnd = value;
            }
        }
        
        /// <summary>
        /// A plain field with no change notification; on step 9 a running status re-enables and
        /// shows Forward only if the step had passed before.
        /// </summary>
        protected bool _isPassed = false;

        public bool IsPassed
        {
            get
            {
                return _isPassed;
            }
            set
            {
                _isPassed = value;
            }
        }
        
        /// <summary>
        /// Compared with fixed numbers 3 to 10 across the page and this class to select per-step
        /// behaviour.
        /// </summary>
        public int StepIndex
        {
            set;
            get;
        }
        
        /// <summary>
        /// Each DebugStep instance creates its own set of these status images from relative pack
        /// URIs when it is constructed.
        /// </summary>
        protected BitmapImage _successImage = new BitmapImage(new Uri("/CentralACDebugger;component/Images/debugok.png", UriKind.Relative));

        protected BitmapImage _runningImage = new BitmapImage(new Uri("/CentralACDebugger;component/Images/debugRunning.png", UriKind.Relative));

        protected BitmapImage _failureImage = new BitmapImage(new Uri("/CentralACDebugger;component/Images/debugFailure.png", UriKind.Relative));

        protected BitmapImage _expDebugStepStaImage = new BitmapImage(new Uri("/CentralACDebugger;component/Images/debugInfoErr.png", UriKind.Relative));

        protected BitmapImage _okDebugStepStaImage = new BitmapImage(new Uri("/CentralACDebugger;component/Images/debugInfoOk.png", UriKind.Relative));

        /// <summary>
        /// Forward and Back start hidden; most of the logic here changes CanForword and CanBack
        /// only when the matching button is visible.
        /// </summary>
        protected Visibility _hasForwardCap = Visibility.Hidden;

        protected Visibility _hasBackCap = Visibility.Hidden;

        protected string _desc = "";

        //process bar props
        protected Visibility _isProcessbarVisible = Visibility.Collapsed;

        /// <summary>
        /// Button captions are looked up once when the step is constructed; a later language change
        /// needs the setters.
        /// </summary>
        protected string _nextBtnContent = CAN.DevCmdCallback.FindResource("Next");

        protected string _backBtnContent = CAN.DevCmdCallback.FindResource("Back");

        /// <summary>
        /// Parameter positions this step reports; they are listed in the info popup and checked in
        /// UpdateDevValues.
        /// </summary>
        protected HashSet<int> _sampleData = new HashSet<int>();

        //Value box props
        protected Visibility _isValueBoxVisible = Visibility.Collapsed;

        ObservableCollection<DebugInfoItem> _sampleDataInfo = new ObservableCollection<DebugInfoItem>();

        /// <summary>
        /// Makes this object the view's binding source and its callback, so the view's buttons and
        /// bindings reach Back, Forward and the properties below. The view must not be null.
        /// </summary>
        public DebugStep(DebugStepUI ui, DebugStepController controller)
        {
            _ui = ui;
            _ui.DataContext = this;
            _ui.DebugStepCallBack = this;
            _controller = controller;
        }

        public void ShowNumberTb()
        {
            this._ui.NumberTb.Visibility = Visibility.Visible; ;
        }

        public void SetNumberTbValue(string value)
        {
            this._ui.NumberTb.Text = value;
        }

        public void SetProccessBarValue(int val)
        {
            this._ui.SetProccessBarValue(val);   
        }

        /// <summary>
        /// The info lines of this step's sampled data.
        /// </summary>
        public List<string> Summary()
        {
            // Returns the LasDesc of each item in SampleDataInfo, in collection order; an empty
            // collection gives an empty list.
            return this.SampleDataInfo.Select(item => item.LasDesc).ToList();
        }

        /// <summary>
        /// Clears both images and turns Back, Forward and the passed flag off. Step 9 also hides
        /// Forward again, since only a running status after passing makes it visible; other steps
        /// keep their visibility.
        /// </summary>
        public void Reset()
        {
            //reset the relative ui
            this._ui.image.Source = null;
            this._ui.debugStepStaImage.SmallImageSource = null;

            this.CanBack = false;
            this.CanForword = false;
            this.IsPassed = false;
            if (this.StepIndex == 9)
            {
                this.IsForwordVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Disables whichever of Back and Forward is visible; hidden buttons keep their flags.
        /// </summary>
        public virtual void ChangeStep()
        {
            if (this.IsBackVisible == Visibility.Visible)
            {
                this.CanBack = false;
            }
            if (this.IsForwordVisible == Visibility.Visible)
            {
                this.CanForword = false;
            }
        }

        /// <summary>
        /// Maps a status to images and button flags. Running swaps an existing small image to the
        /// ok icon and collapses it, re-enables a visible Back, and on step 9 enables and shows
        /// Forward if the step had passed. Success and error are described below. Any other status
        /// leaves everything as it was.
        /// </summary>
        public virtual void Transmit(DebugStepStatus dstepSta)
        {
            switch (dstepSta)
            {
                case DebugStepStatus.DSS_RUNNING:
                    this._ui.image.Source = _runningImage;
                    if (this._ui.debugStepStaImage.SmallImageSource != null)
                    {
                        this._ui.debugStepStaImage.SmallImageSource = _okDebugStepStaImage;
                        this._ui.debugStepStaImage.Visibility = Visibility.Collapsed;
                    }
        
                    if (this.StepIndex == 9)
                    {
                        if (IsPassed)
                        {
                            this.CanForword = true;
                            this.IsForwordVisible = Visibility.Visible; 
                        }
                    }
                    if (this.IsBackVisible == Visibility.Visible)
                    {
                        this.CanBack = true;
                    }
                    break;
                case DebugStepStatus.DSS_SUCCESS:
                    this._ui.image.Source = _successImage;
                    this._ui.debugStepStaImage.SmallImageSource = _okDebugStepStaImage;
                    this._ui.debugStepStaImage.Visibility = Visibility.Visible;
                    // SetPassed disables both buttons, so Forward has to be enabled after this
                    // call; in the other order Forward would stay off. Step 10 keeps Forward
                    // disabled here and relies on position 8546 instead.
                    this.SetPassed(true);
                    if (this.IsForwordVisible == Visibility.Visible)
                    {
                        if (this.StepIndex == 10)
                        {
                         this.CanForword = false;
                        }
                        else
                        {
                            this.CanForword = true;    
                        }
                    }
                    if (!this.ShowDebugStepInfoWnd)
                    {
                        this._ui.debugStepStaImage.Visibility = Visibility.Collapsed;
                    }
                    break;

                case DebugStepStatus.DSS_ERROR:
                    this._ui.image.Source = _failureImage;
                    this._ui.debugStepStaImage.SmallImageSource = _expDebugStepStaImage;
                    this._ui.debugStepStaImage.Visibility = Visibility.Visible;
                    // On step 10 Forward is enabled only if U6sign was set, otherwise it keeps its
                    // current state; on every other step an error disables Forward.
                    this.SetPassed(false);
                    if (this.IsBackVisible == Visibility.Visible)
                    {
                        this.CanBack = true;
                    }
                    if (this.IsForwordVisible == Visibility.Visible)
                    {
                        if (this.StepIndex == 10)
                        {
                            if (this.U6sign)
                            {
                                this.CanForword = true;   
                            }
                        }
                        else
                        {
                            this.CanForword = false; 
                        }
                    }

                    if (!this.ShowDebugStepInfoWnd)
                   {
                       this._ui.debugStepStaImage.Visibility = Visibility.Collapsed;
                   }
                    break;
            }
        }

        /// <summary>
        /// Goes through the virtual Transmit so that a derived step's handling is used.
        /// </summary>
        public void UpdateDebugStepStatus(DebugStepStatus dstepSta)
        {
            this.Transmit(dstepSta);
        }

        /// <summary>
        /// Acts only when position 8538 is in this step's SampleData; the value is cast to
        /// DebugStepStatus as at the page level, and every other position is ignored.
        /// </summary>
        public void UpdateDevValues<T>(int devAddr, UInt16 beginIndex, T val) where T : IConvertible
        {
            if (this.SampleData.Contains(beginIndex))
            {
                if (beginIndex == 8538)
                {
                    UpdateDebugStepStatus((DebugStepStatus)Convert.ToInt32(val));
                }
               
            }

        }

        /// <summary>
        /// Passing false only records the flag; the image and buttons are then set by the error
        /// branch of Transmit. Passing true shows the success image, disables the visible buttons
        /// and fills a visible progress bar to 100.
        /// </summary>
        public void SetPassed(bool isPassed)
        {
            this._isPassed = isPassed;
            if (isPassed)
            {
                this._ui.image.Source = _successImage;
                if (this.IsBackVisible == Visibility.Visible)
                {
                    this.CanBack = false;
                }
                if (this.IsForwordVisible == Visibility.Visible)
                {
                    this.CanForword = false;
                }
                if(this.IsProcessbarVisible == Visibility.Visible)
                {
                    this._ui.progressBar.Value = 100;
                }
            }
 
        }

        /// <summary>
        /// Sends the back key as the same frame as the page buttons, with 45.
        /// </summary>
        public virtual void Back()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                                                8,
                                                113,
                                                45,
                                                CANFrameHelper.DebugKeysPos);
        }

        /// <summary>
        /// Sends the forward key with 44; after it the step is changed through the controller,
        /// which this class does not call.
        /// </summary>
        public virtual void Forward()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(), 
                                               8,
                                               113, 
                                               44,
                                               CANFrameHelper.DebugKeysPos);
        }
        
        #region Step props

        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
                OnPropertyChanged("Desc");
            }
        }

        /// <summary>
        /// Raises PropertyChanged so the bound Forward button's enabled state follows every change.
        /// </summary>
        public bool CanForword
        {
            get
            {
                return _canForward;
            }
            set
            {
                _canForward = value;
                OnPropertyChanged("CanForword");
            }
        }

        public bool CanBack
        {
            get
            {
                return _canBack;
            }
            set
            {
                _canBack = value;
                OnPropertyChanged("CanBack");
            }
        }

        public Visibility IsForwordVisible
        {
            get
            {
                return _hasForwardCap;
            }
            set
            {
                _hasForwardCap = value;
                OnPropertyChanged("IsForwordVisible");
            }
        }

        public Visibility IsBackVisible
        {
            get
            {
                return _hasBackCap;
            }
            set
            {
                _hasBackCap = value;
                OnPropertyChanged("IsBackVisible");
            }
        }

        public Visibility IsProcessbarVisible
        {
            get
            {
                return _isProcessbarVisible;
            }
            set
            {
                _isProcessbarVisible = value;
                OnPropertyChanged("IsProcessbarVisible");

            }
        }

        public string NextBtnContent
        {
            get
            {
                return _nextBtnContent;
            }
            set
            {
                _nextBtnContent = value;
                OnPropertyChanged("NextBtnContent");
            }
        }
        public string BackBtnContent
        {
            get
            {
                return _backBtnContent;
            }
            set
            {
                _backBtnContent = value;
                OnPropertyChanged("BackBtnContent");
            }
        }

        /// <summary>
        /// Only the reference is read-only; callers fill the set, which decides both the popup list
        /// and the positions this step reacts to.
        /// </summary>
        public HashSet<int> SampleData
        {
            get
            {
                return _sampleData;
            }
        }
        public ObservableCollection<DebugInfoItem> SampleDataInfo
        {
            get
            {
                return _sampleDataInfo;
            }
        }
        #endregion

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// Raised by the notifying properties so the bound step view refreshes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion


    }
}
