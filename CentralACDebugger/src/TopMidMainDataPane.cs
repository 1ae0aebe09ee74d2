/*
 * Drives one middle data pane that shows a single device's parameters as text controls. UpdatePane
 * must run first: it loads the pane layout and protocol metadata, builds one control per display
 * entry, and records the controls that have a unit convertor. AddDev then attaches a device whose
 * address the pane lists, builds a value item per displayed parameter, and binds each control to
 * the item keyed by its parameter index. After that, UpdateDevValue, UpdateUintSILabel and
 * SetDisconnectedDevUIContent change those shared items in place, so bound controls update without
 * being rebuilt.
 */
using CentralACDebugger;
using InterfaceLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;


namespace CentralACDebugger
{
    public class TopMidMainDataPane
    {
        //Do not access this directly!
		private NotifyDictionary<Int32, TextUIItem> _textUIItemData = new NotifyDictionary<Int32, TextUIItem>();
        #region Private members

        private List<TextUIItemControl> _textUIItemControls;
        /// <summary>
        /// The subset of the pane's controls whose parameter has a unit convertor; it is rebuilt
        /// with the controls and walked by UpdateUintSILabel.
        /// </summary>
        private List<TextUIItemControl> _uintSIUpdatingItems;
        /// <summary>
        /// The device currently shown. It stays null until AddDev accepts a device and returns to
        /// null after UpdatePane; while it is null, UpdateDevValue drops all input.
        /// </summary>
        private Device _device = null;

        #endregion

        #region Properties

        public List<TextUIItemControl> TextUIItemControls
        {
            get
            {
                return _textUIItemControls;
            }
        }

        public List<TextUIItemControl> UintSIUpdatingItems
        {
            get
            {
                return _uintSIUpdatingItems;
            }
        }

        public NotifyDictionary<Int32, TextUIItem> TextUIItemData
        {
            get
            {
                return _textUIItemData;
            }
            // Assigning here does not rebind the controls; only AddDev calls
            // ResetControlDataContext.
            set
            {
                _textUIItemData = value;
            }
        }

        public MidDataPaneMeta PaneInfo { get; set; }
        public ProtocolMeta ProtMeta { get; set; }
        #endregion

        #region Construction/Deconstruction
        #endregion

        #region Private methods

        /// <summary>
        /// Builds one control per display entry, taking the parameter index stored under keys 0, 1,
        /// 2 and so on of DispItems. Each control is labelled with the name, unit, convertor and
        /// tooltip from the protocol metadata. Returns null rather than an empty list when the pane
        /// has no display entries.
        /// </summary>
        private List<TextUIItemControl> GetTextUIItemControls()
        {
            List<TextUIItemControl> itemCtrls = new List<TextUIItemControl>();
            _uintSIUpdatingItems = new List<TextUIItemControl>();
            for (int i = 0; i < PaneInfo.DispItems.Count; ++i)
            {
                TextUIItemControl itemCtrl = new TextUIItemControl();
                UInt16 dispIdx = (UInt16)PaneInfo.DispItems[i];
                ParamLabelInfo lblInfo = ProtMeta.GetParamLabelInfo(dispIdx);
                itemCtrl.NameLabelContent = lblInfo.Name;
                itemCtrl.UnitLabelContent = lblInfo.Unit;
                itemCtrl.ParamIndex = dispIdx;
                itemCtrl.IXConvertor = lblInfo.IXConvertor;
                itemCtrl.SetToolTip(AppResourcesDic.TryFindTip(lblInfo.RefrenceName));
                itemCtrls.Add(itemCtrl);
                if (itemCtrl.IXConvertor != null)
                {
                    _uintSIUpdatingItems.Add(itemCtrl);
                }
            }
            if (itemCtrls.Count > 0)
            {
                return itemCtrls;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Shows dev in this pane only when the pane lists its address and it is not already the
        /// shown device. A repeat call with the same device keeps the existing items and bindings.
        /// </summary>
        public void AddDev(Device dev)
        {

            Byte aDev = dev.DevInfo.IpAddress;
            // Before the first UpdatePane there is no layout, so the device is ignored.
            if (PaneInfo == null)
            {
                return;
            }
            if (this.PaneInfo.DevAddrs.Contains(aDev) && _device != dev)
            {
                _textUIItemData = CreateTextUIItems(dev);
                _device = dev;
                ResetControlDataContext();
            }
        }
        /// <summary>
        /// Creates one display item per DispItems entry, keyed by the parameter index held in the
        /// entry's value. Index counts 0, 1, 2 in enumeration order, and Value is the device's
        /// current display text.
        /// </summary>
        private NotifyDictionary<Int32, TextUIItem> CreateTextUIItems(Device dev)
        {
            NotifyDictionary<Int32, TextUIItem> textUIItemData = new NotifyDictionary<Int32, TextUIItem>();
            Dictionary<Int32, Int32>.Enumerator paneItems = PaneInfo.DispItems.GetEnumerator();
            Int32 idx = 0;
            while (paneItems.MoveNext())
            {
                TextUIItem item = new TextUIItem() { Index = idx };
                ParamItemMeta itemMeta = dev.DevMeta.TemplateProtocol.GetParamItemMeta((UInt16)paneItems.Current.Value);
                item.Value = dev.GetParamDispValue((UInt16)paneItems.Current.Value);
                // Bit parameters get a colour: red when the bool is true, or when it is false for
                // parameters listed in DispInvertedBoolParams, and red entries are also bolded.
                // For example, a true value on an inverted parameter shows black at normal weight.
                if (itemMeta.IsBits)
                {
                    //If set to red
                    if (!dev.DevMeta.DispInvertedBoolParams.Contains((UInt16)paneItems.Current.Value))
                    {
                        item.Foreground.Color = dev.GetBoolValue((UInt16)paneItems.Current.Value) ? Colors.Red : Colors.Black;
                    }
                    else
                    {
                        item.Foreground.Color = dev.GetBoolValue((UInt16)paneItems.Current.Value) ? Colors.Black : Colors.Red;
                    }
                    //Set the Font Weight
                    if (item.Foreground.Color == Colors.Red)
                    {
                        item.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        item.FontWeight = FontWeights.Normal;
                    }
                }
                textUIItemData.Add(paneItems.Current.Value, item);
                idx++;
            }
            return textUIItemData;
        }
        /// <summary>
        /// Switches the pane to a new layout: clears controls and items, forgets the shown device,
        /// looks up protocol metadata by the layout's MetaKey, and rebuilds the controls. A device
        /// must be added again with AddDev before values appear.
        /// </summary>
        public void UpdatePane(MidDataPaneMeta paneInfo)
        {
            if (_textUIItemControls!=null && _textUIItemControls.Count != 0)
                _textUIItemControls.Clear();
            if (_textUIItemData.Count != 0)
                _textUIItemData.Clear();
            _device = null;
            PaneInfo = paneInfo;
            ProtMeta = ProtocolMetas.GetProtocolMeta(PaneInfo.MetaKey);
            _textUIItemControls = GetTextUIItemControls();
        }
        /// <summary>
        /// some item need to change display unit depend on convert coefficient
        /// </summary>
        public void UpdateUintSILabel()
        {
            // For each convertor-backed control whose convertor reports a unit, shows that unit.
            // When a device is shown, it also recomputes the display value so the number and unit
            // stay consistent. Controls whose convertor reports no unit keep their current label.
            if (_uintSIUpdatingItems != null)
            {
                foreach (TextUIItemControl item in _uintSIUpdatingItems)
                {
                    if (item.IXConvertor.GetUnit() != String.Empty)
                    {
                        item.UnitLabel.Text = item.IXConvertor.GetUnit();
                        if (_device!=null)
                            _textUIItemData[item.ParamIndex].Value = this._device.GetParamDispValue((UInt16)item.ParamIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Applies a live sample to the shown device's item at beginIndex. Samples from any other
        /// device, or arriving before AddDev, are dropped, as are indices the pane does not
        /// display. The text comes from UIUtilHelper.GetParamDispContent using this pane's protocol
        /// metadata.
        /// </summary>
        public void UpdateDevValue<T>(Int32 devAddr, UInt16 beginIndex, T vals, DateTime sampleTime) where T : IConvertible
        {
            if (_device==null || _device.DevInfo.IpAddress != devAddr)
            {
                return;
            }
            if (_textUIItemData.ContainsKey(beginIndex) &&
                this.PaneInfo.DevAddrs.Contains(devAddr)) //If within range
            {
                if(_textUIItemData.ContainsKey(beginIndex))
                {
                    ParamItemMeta itemMeta = ProtMeta.GetParamItemMeta((UInt16)beginIndex);
                    TextUIItem item = _textUIItemData[(Int32)beginIndex];
                    // Only Boolean samples recolour the item, using the same red/black and bold
                    // rule as CreateTextUIItems. Samples of other types leave the previous colour
                    // and weight.
                    item.Value = UIUtilHelper.GetParamDispContent<T>(devAddr, beginIndex, vals, itemMeta);
                    //If Bool parameter
                    if (vals.GetType() == typeof(Boolean))
                    {
                        //If Bool value is true
                        if (Convert.ToBoolean(vals))
                        {
                            //Check if the display needs to be inverted
                            if (_device.DevMeta.DispInvertedBoolParams.Contains(beginIndex))
                            {
                                item.Foreground.Color = Colors.Black;
                            }
                            else
                            {
                                item.Foreground.Color = Colors.Red;
                            }
                        }
                        else
                        {
                            //Check if the display needs to be inverted
                            if (_device.DevMeta.DispInvertedBoolParams.Contains(beginIndex))
                            {
                                item.Foreground.Color = Colors.Red;
                            }
                            else
                            {
                                item.Foreground.Color = Colors.Black;
                            }
                        }
                        //Set the Font Weight
                        if (item.Foreground.Color == Colors.Red)
                        {
                            item.FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            item.FontWeight = FontWeights.Normal;
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Binds each control to the item whose key equals its ParamIndex, so controls built by
        /// UpdatePane show the device items built by AddDev. It expects an item to exist for every
        /// control.
        /// </summary>
        protected void ResetControlDataContext()
        {
            if (this._textUIItemControls!=null && _textUIItemControls.Count!=0)
            {
                for (Int32 i=0; i< _textUIItemControls.Count; ++i)
                {
                    _textUIItemControls[i].DataContext = _textUIItemData[_textUIItemControls[i].ParamIndex];
                }
            }
        }
        #endregion

        #region Public methods
        #endregion

        /// <summary>
        /// Replaces every shown value with "--" when the pane lists dev's address, keeping colours
        /// and bindings. It does not check that dev is the device currently shown.
        /// </summary>
        public void SetDisconnectedDevUIContent(Device dev)
        {
            Int32 devAddr = dev.DevInfo.IpAddress;
            if (this.PaneInfo.DevAddrs.Contains(dev.DevInfo.IpAddress))
            {
                Dictionary<Int32, TextUIItem>.Enumerator itr = _textUIItemData.GetEnumerator();
                while (itr.MoveNext())
                {
                    itr.Current.Value.Value = "--";
                }
            }
        }
    }
}
