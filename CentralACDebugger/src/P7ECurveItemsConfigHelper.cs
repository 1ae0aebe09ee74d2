/*
 * Builds, per device address, the list of parameters that may be drawn as curves, taken from the
 * master, top-mid and left-mid data panes of a text UI layout. A displayed parameter qualifies
 * when any curve layer lists its index in Filters. Each qualifying parameter gets a display name,
 * unit and scale from the pane's protocol. A copy of the pane's list is then added for every
 * address in the pane's DevCurveAddrs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WpfPelriDex;
using System.Windows.Controls;
using InterfaceLib;

namespace CentralACDebugger
{
    public class P7ECurveItemsConfigHelper
    {
        /// <summary>
        /// Adds to totalDic rather than replacing it, so an address shared by several panes
        /// collects items from each in call order.
        /// </summary>
        protected static void GetCurveItemsInternal(ProtocolMeta protMeta, MidDataPaneMeta paneMeta, List<LayerMeta> layerMetas, Dictionary<int, List<CurveItemIndexInfo>> totalDic)
        {
            List<CurveItemIndexInfo> items = new List<CurveItemIndexInfo>();
            if (paneMeta != null)
            {
                if (paneMeta.DispItems.Count != 0)
                {
                    foreach (var item in paneMeta.DispItems)
                    {
                        var paramIndex = item.Value;
                        if (IsProvidedCurveItem(paramIndex,layerMetas))
                        {
                            ParamLabelInfo pli = protMeta.GetParamLabelInfo((ushort)item.Value);
                            // Example: pane header "A" and parameter name "T" give DispName "A T".
                            CurveItemIndexInfo el = new CurveItemIndexInfo
                            {
                                Header = paneMeta.Header,
                                Index = paramIndex,
                                DispName = paneMeta.Header + " " + pli.Name,
                                Unit = pli.Unit,
                                Times = CurvesTransformer.GetScale(protMeta, (ushort)paramIndex)
                            };

                            items.Add(el);
                        }
                    }
                }

                // New objects are built from each item for every address, so no two addresses
                // share a list or an item object.
                foreach (var addr in paneMeta.DevCurveAddrs)
                {
                    List<CurveItemIndexInfo> curveItemInfos = new List<CurveItemIndexInfo>();
                    foreach (var item in items)
                    {
                        curveItemInfos.Add(new CurveItemIndexInfo(item));
                    }
                    // An address seen before gets these items appended after the earlier pane's
                    // items.
                    if (totalDic.ContainsKey(addr))
                    {
                        totalDic[addr].AddRange(curveItemInfos);
                    }
                    else
                    {
                        totalDic[addr] = curveItemInfos;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any layer's Filters contains the index; an empty layer list gives
        /// false.
        /// </summary>
        protected static bool IsProvidedCurveItem(int paramIndex,List<LayerMeta> layerMetas)
        {
            var enumerator = layerMetas.GetEnumerator();

            while(enumerator.MoveNext())
            {
                if(enumerator.Current.Filters.Contains(paramIndex))
                {
                    return true;
                }
            }
            return false;
        }

        public static Dictionary<int, List<CurveItemIndexInfo>> GetProvidedCurveItems(TextUIMeta uiMeta)
        {
            var curveItems = new Dictionary<int, List<CurveItemIndexInfo>>();

            // A null layout yields an empty dictionary, not null.
            if (uiMeta == null)
            {
                return curveItems;
            }

            // Panes are read in the fixed order master, top-mid, left-mid, which sets the item
            // order for an address shared between panes.
            if (uiMeta.MasterDataPaneInfo != null)
            {
                GetCurveItemsInternal(ProtocolMetas.GetProtocolMeta(uiMeta.MasterDataPaneInfo.MetaKey), uiMeta.MasterDataPaneInfo, uiMeta.CurveLayerInfo, curveItems);
            }

            if (uiMeta.TopMidDataPaneInfo != null)
            {
                GetCurveItemsInternal(ProtocolMetas.GetProtocolMeta(uiMeta.TopMidDataPaneInfo.MetaKey), uiMeta.TopMidDataPaneInfo, uiMeta.CurveLayerInfo, curveItems);
            }

            if(uiMeta.LeftMidDataPaneInfo != null)
            {
                GetCurveItemsInternal(ProtocolMetas.GetProtocolMeta(uiMeta.LeftMidDataPaneInfo.MetaKey), uiMeta.LeftMidDataPaneInfo, uiMeta.CurveLayerInfo, curveItems);
            }

            return curveItems;
        }
    }
}
