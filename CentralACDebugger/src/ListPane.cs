/*
 * ListPane turns the pane's list of parameter indexes into TextUIItem values for one device, then
 * formats some of them as summary lines. UpdatePane sets PaneInfo and resolves ProtMeta from the
 * pane's MetaKey. AddDev then stores the device and rebuilds TextUIItemData through
 * GetTextUIItemControls. GetDevDispSummary builds DispContent from the items whose index is in the
 * device's DevSummaryInfo, and UpdateDevValues later rewrites those entries in place as samples
 * arrive. Index 4103 is shown as MAC bytes, index 4100 as an id plus the protocol key, and indexes
 * 4608 to 4633 are folded into two 13-character strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;
using System.Text;
using System.Windows.Input;
using System;

namespace CentralACDebugger
{
    /// <summary>
    /// Builds the text items and per-device summary lines shown for the device on display, using
    /// the pane's protocol metadata.
    /// </summary>
    public class ListPane
    {
        private List<TextUIItemControl> _textUIItemControls;

        /// <summary>
        /// Summary entries keyed by parameter index. GetDevDispSummary replaces this dictionary (or
        /// sets it to null when there are no items), and UpdateDevValues only edits entries already
        /// in it.
        /// </summary>
        private NotifyDictionary<int, DevSummaryListItem> _dispContent;

        /// <summary>
        /// Starts as an empty list, so the Count checks in the summary methods work before AddDev
        /// has run.
        /// </summary>
        private List<TextUIItem> _textUIItemData = new List<TextUIItem>();

        #region public Porperties

        public List<TextUIItemControl> TextUIItemControls { get { return _textUIItemControls; } }

        public List<TextUIItem> TextUIItemData { get { return _textUIItemData; } set { _textUIItemData = value; } }

        public NotifyDictionary<int, DevSummaryListItem> DispContent { get { return _dispContent; } set { _dispContent = value; } }

        /// <summary>
        /// Its DispItems supply the parameter indexes to show, in display order.
        /// </summary>
        public MidDataPaneMeta PaneInfo { get; set; }

        /// <summary>
        /// Supplies the name, unit and reference name for each item; it is resolved from
        /// PaneInfo.MetaKey in UpdatePane.
        /// </summary>
        public ProtocolMeta ProtMeta { get; set; }

        /// <summary>
        /// Supplies current values. GetDevDispSummary and GetDevSummary dereference it without a
        /// null check.
        /// </summary>
        public Device DispDevice { get; set; }

        #endregion

        #region Prviate Methods

        //从ProtMeta获取将要展示得所有text类型UIItem
        private List<TextUIItem> GetTextUIItemControls()
        {

            // Holds one item per shown index. Indexes 4608 to 4633 other than 4620 and 4633 are
            // not added on their own, because their values are folded into those two items.
            var items = new List<TextUIItem>();
            if (PaneInfo != null && PaneInfo.DispItems != null)
            {
                for (int i = 0; i < PaneInfo.DispItems.Count; i++)
                {
                    var txtItem = new TextUIItem();
                    try
                    {
                        // Each DispItems entry must cast to ushort; a failed cast is caught below
                        // and skips only this entry.
                        var itemIndex = (ushort)PaneInfo.DispItems[i];

                        // If UpdatePane never set ProtMeta, the NullReferenceException here is
                        // caught below and this entry is skipped.
                        var paraLabelInfo = ProtMeta.GetParamLabelInfo(itemIndex);
                        txtItem.Name = paraLabelInfo.Name;
                        txtItem.Index = itemIndex;
                        txtItem.Unit = ProtMeta.GetParamLabelInfo(itemIndex).Unit;
                        //获取当前值
                        txtItem.Value = DispDevice.GetParamDispValue(itemIndex);
                        // The tip text is looked up by the parameter's reference name, not by its
                        // display name.
                        txtItem.Tip = AppResourcesDic.TryFindTip(paraLabelInfo.RefrenceName);
                        //普通UIItem
                        if (itemIndex < 4608 || itemIndex > 4633)
                        {
                            // Ordinary indexes keep the value returned by GetParamDispValue
                            // unchanged.
                            items.Add(txtItem);
                        }
                        else if (itemIndex == 4620)//依次读取0-9,A-Z数据
                        {
                            //获取当前值
                            var tmp = new byte[13];
                            // Reads indexes itemIndex-12 to itemIndex, so 4620 covers 4608..4620
                            // and 4633 covers 4621..4633.
                            for (int num = 0; num < 13; num++)
                            {
                                // With itemIndex 4620, num 0 reads 4608 and num 12 reads 4620
                                // itself.
                                var valIndex = Convert.ToUInt16(itemIndex + num - 12);
                                var val = Convert.ToByte(Convert.ToInt32(DispDevice.GetParamDispValue(valIndex)));
                                // Only ASCII digits and letters are kept; any other byte becomes
                                // '_' (95). A value outside 0..255 makes Convert.ToByte throw,
                                // which drops the whole item through the outer catch.
                                if ((val > 47 && val < 58) || (val > 64 && val < 91) || (val > 96 && val < 123))
                                {
                                 
                                    tmp[num] =( val);
                                    
                                }
                                else
                                {
                                    tmp[num] =( 95);
                                }

                                


                            }
                            // The 13 filtered bytes become a 13-character string that replaces the
                            // value read earlier for this index.
                            txtItem.Value = Encoding.ASCII.GetString(tmp);
                            items.Add(txtItem);


                        }
                        else if (itemIndex == 4633)
                        {
                            //获取当前值
                            var tmp = new byte[13];
                            for (int num = 0; num < 13; num++)
                            {
                                // With itemIndex 4633, num 0 reads 4621 and num 12 reads 4633. The
                                // filtering below matches the 4620 branch.
                                var valIndex = Convert.ToUInt16(itemIndex + num - 12);
                                var val = Convert.ToByte(Convert.ToInt32(DispDevice.GetParamDispValue(valIndex)));
                                 if ((val > 47 && val < 58) || (val > 64 && val < 91) || (val > 96 && val < 123))
                                {
                                    tmp[num] = val;
                                }
                                else
                                {
                                    tmp[num] = (95);
                                }

                            }
                            txtItem.Value = Encoding.ASCII.GetString(tmp);
                            items.Add(txtItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item skips only that item; the rest of the list is
                        // still built.
                        AppDebugInfoHelper.WriteLine("GetTextUIItemControls:" + ex.Message);
                    }
                }
            }
            // Can be empty, either when PaneInfo or its DispItems is null or when every entry
            // failed.
            return items;
        }

      

        #endregion

     


        #region Public Methods

        /// <summary>
        /// Replaces any earlier device rather than adding to a list. DispContent is not rebuilt
        /// here; GetDevDispSummary must be called afterwards.
        /// </summary>
        public void AddDev(Device dev)
        {
            
            DispDevice = dev;
            // Call this after UpdatePane: with PaneInfo null the item list comes back empty.
            TextUIItemData = GetTextUIItemControls();

            
        }

        public Dictionary<int,DevSummaryListItem> GetDevDispSummary()
        {
            // With no text items the summary becomes null and is returned as null.
            if (TextUIItemData.Count != 0)
            {
                // Items are visited in TextUIItemData order, and only those whose Index is listed
                // in the device's DevSummaryInfo produce an entry.
                var itemComeator = TextUIItemData.GetEnumerator();
                // A new dictionary is built on each call. UpdateDevValues then edits this new
                // instance, not any earlier one.
                var temp=new NotifyDictionary<int,DevSummaryListItem>();
                 while (itemComeator.MoveNext())
                 {
                     if (DispDevice.DevMeta.DevSummaryInfo.Contains(itemComeator.Current.Index))
                     {
                         if (itemComeator.Current.Index == 4103)
                         {
                         
                             try
                             {
                                 // The MAC value is held in a double. Its 8 bytes come out in
                                 // machine byte order, and the last two are left out, so six hex
                                 // bytes are shown, for example "MAC:01 02 03 04 05 06 ".
                                 var temp1 = BitConverter.GetBytes(Convert.ToDouble(itemComeator.Current.Value));
                                 if (temp1.Length == 0)
                                     continue;
                             
                                 var str = new StringBuilder();
                                 str.Append("MAC:");
                                 // Length is always 8 here, so the loop runs over bytes 0 to 5.
                                 for (int i = 0; i < temp1.Length - 2; i++)
                                 {
                                     str.Append(string.Format("{0:X2} ", temp1[i]));
                                 }
                                 // A repeated index in TextUIItemData makes Add throw. Here the
                                 // catch then adds again, so that exception leaves the method.
                                 temp.Add(itemComeator.Current.Index, new DevSummaryListItem() { Content = str.ToString() });
                             }
                             catch (Exception ex)
                             {
                                 // A value that cannot convert to double shows as "MAC:--" instead
                                 // of failing the whole summary.
                                 temp.Add(itemComeator.Current.Index, new DevSummaryListItem() { Content ="MAC:--" });
                             }
                         }
                         else if (itemComeator.Current.Index == 4100)
                         {
                             var str = new StringBuilder();
                             str.Append("Id:");
                             try
                             {
                                 // The id is shown in hex with at least two digits, so 10 prints
                                 // as "0A". A value that cannot convert to a ushort shows "--".
                                 str.Append(string.Format("{0:X2} ", Convert.ToUInt16(itemComeator.Current.Value)));
                             }
                             catch (Exception ex)
                             {
                                 str.Append("--");
                             }
                             // Nothing separates the two parts except the space after the id, for
                             // example "Id:0A PVer:" followed by the protocol key.
                             str.Append("PVer:");
                             if (DispDevice != null)
                                 str.Append(DispDevice.DevMeta.TemplateProtocol.Key);
                             temp.Add(itemComeator.Current.Index, new DevSummaryListItem() { Content = str.ToString() });
                         }
                         else
                         {
                             // Every other summary index uses the item's own string form.
                             temp.Add(itemComeator.Current.Index, new DevSummaryListItem() { Content = itemComeator.Current.ToString() });
                         }
                     }
                 }
                // Any previous DispContent is replaced, including entries that UpdateDevValues had
                // changed.
                DispContent = temp;
              }
              else
              {
                  DispContent = null;
              }
              return DispContent;

            }
            
        

        /// <summary>
        /// Same formatting as GetDevDispSummary, but without its fallbacks: a conversion error here
        /// throws to the caller. Returns null when there are no items.
        /// </summary>
        public List<string> GetDevSummary()
        {
            // Builds the same lines as a plain list and leaves DispContent untouched.
            if(TextUIItemData.Count != 0)
            {
                var itemComeator = TextUIItemData.GetEnumerator();
                var temp = new List<string>();
                while (itemComeator.MoveNext())
                {
                    if (DispDevice.DevMeta.DevSummaryInfo.Contains(itemComeator.Current.Index))
                    {
                        if (itemComeator.Current.Index == 4103)
                        {
                            // Throws to the caller if the value cannot convert to double.
                            var temp1 = BitConverter.GetBytes(Convert.ToDouble(itemComeator.Current.Value));
                            if (temp1.Length == 0)
                                continue;

                            var str = new StringBuilder();
                            str.Append("MAC:");
                            for (int i = 0; i < temp1.Length - 2; i++)
                            {
                                str.Append(string.Format("{0:X2} ", temp1[i]));
                            }
                            temp.Add(str.ToString());
                        }
                        else if(itemComeator.Current.Index ==4100)
                        {
                            var str=new StringBuilder();
                            str.Append("Id:");
                            // A value outside the ushort range makes Convert.ToUInt16 throw out of
                            // this method.
                            str.Append(string.Format("{0:X2} ", Convert.ToUInt16(itemComeator.Current.Value)));
                            str.Append("PVer:");
                            str.Append(DispDevice.DevMeta.TemplateProtocol.Key);
                            temp.Add(str.ToString());
                        }
                        else
                        {
                            temp.Add(itemComeator.Current.ToString());
                        }
                    }
                }
                return temp;
            }
            return null;
		}


        /// <summary>
        /// UpdatePane
        /// </summary>
        /// <param name="paneInfo"></param>
        public void UpdatePane(MidDataPaneMeta paneInfo)
        {
            // A new pane keeps the current DispDevice but drops the old items; AddDev must run
            // again to rebuild them.
            if (paneInfo != null)
            {
                if (_textUIItemData != null && _textUIItemData.Count != 0)
                {
                    // The list is cleared in place, so a caller holding the TextUIItemData
                    // reference also sees it emptied. DispContent is left as it was.
                    _textUIItemData.Clear();
                }

                PaneInfo = paneInfo;
                // The protocol comes from the pane's MetaKey, not from the device, so it can
                // differ from DispDevice's template protocol.
                ProtMeta = ProtocolMetas.GetProtocolMeta(PaneInfo.MetaKey);
            }
            else
            {
                if (_textUIItemData != null && _textUIItemData.Count != 0)
                {
                    _textUIItemData.Clear();
                }


                // With no pane, the device is dropped as well, but DispContent keeps its last
                // entries.
                PaneInfo = null;
                ProtMeta = null;
                DispDevice = null;
            }
        }


		/// <summary>
		/// Changes only an entry that is already in DispContent and only for the displayed device;
		/// values for other devices or indexes are ignored.
		/// </summary>
		public void UpdateDevValues<T>(int devAddr, ushort beginIndex, T val, DateTime sampleTime) where T:IConvertible
		{
            // devAddr is matched against the device's IpAddress. Only indexes that
            // GetDevDispSummary already put into DispContent are updated.
            if (DispDevice != null && DispDevice.DevInfo.IpAddress == devAddr && DispContent != null && DispContent.ContainsKey(beginIndex))
            {
                if (beginIndex == 4103)
                {
                    // Uses the same six-byte MAC formatting as GetDevDispSummary, but a conversion
                    // failure throws to the caller.
                    var temp1 = BitConverter.GetBytes(Convert.ToDouble(val));
                    if (temp1.Length == 0)
                        return;

                    var str = new StringBuilder();
                    str.Append("MAC:");
                    for (int i = 0; i < temp1.Length - 2; i++)
                    {
                        str.Append(string.Format("{0:X2} ", temp1[i]));
                    }
                    DispContent[beginIndex].Content = str.ToString();
                }
                else if (beginIndex == 4100)
                {
                    var str = new StringBuilder();
                    str.Append("Id:");
                    // Only this branch and the MAC branch use val. Other indexes read their value
                    // again from DispDevice.
                    str.Append(string.Format("{0:X2} ", Convert.ToUInt16(val)));
                    str.Append("PVer:");
                    str.Append(DispDevice.DevMeta.TemplateProtocol.Key);
                    DispContent[beginIndex].Content = str.ToString();
                }
                else if (beginIndex != 4620 && beginIndex != 4633)
                {
                    // Name and unit come from the device's template protocol rather than ProtMeta,
                    // so they can differ from the names in TextUIItemData.
                    var protMeta = DispDevice.DevMeta.TemplateProtocol;
                    if (protMeta != null)
                    {
                        var item = protMeta.GetParamItemMeta(beginIndex);
                        // An index unknown to the template protocol keeps its previous content.
                        if (item != null)
                            DispContent[beginIndex].Content = string.Format("{0}:{1} {2}", item.Name, DispDevice.GetParamDispValue(beginIndex), item.Unit);
                    }
                }
            }

		}
        #endregion



    }
}
