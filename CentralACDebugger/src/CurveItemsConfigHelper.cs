/*
 * Builds, per device address, the list of curve items a UI layout can plot. GetProvidedCurveItems
 * walks each data pane the layout defines, looks up the protocol metadata by that pane's MetaKey,
 * and hands both to GetCurveItemsInternal. That method keeps only the pane's display parameters
 * that some curve layer lists in its Filters. Each kept parameter becomes a CurveItemIndexInfo
 * carrying the pane header, label name, unit and scale, and that set is handed to every address
 * the pane covers. All panes write into one shared dictionary, so an address served by several
 * panes ends up with their items concatenated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterfaceLib;
using WpfPelriDex;

namespace CentralACDebugger
{
    public class CurveItemsConfigHelper
    {
        protected static void GetCurveItemsInternal( ProtocolMeta protMeta,
                                                     MidDataPaneMeta paneMeta,
                                                     List< LayerMeta > layerMetas,
                                                     Dictionary< int, List< CurveItemIndexInfo > > totalDic )
        {
            // Template list built once per pane; the loop over DevAddrs below gives each address
            // its own list of new instances constructed from these entries.
            List< CurveItemIndexInfo > tmpList = new List< CurveItemIndexInfo >( );
            if ( paneMeta != null )
            {
                if (paneMeta.DispItems.Count != 0)
                {
                    foreach (var item in paneMeta.DispItems)
                    {
                        // Parameters not named by any curve layer are dropped, so a pane can show
                        // values that never become curves.
                        if (IsProvidedCurveItem(item.Value, layerMetas))
                        {
                            ParamLabelInfo labelInfo = protMeta.GetParamLabelInfo((UInt16)item.Value);
                            CurveItemIndexInfo info = new CurveItemIndexInfo()
                            {
                                Header = paneMeta.Header,
                                Index = item.Value,
                                DispName = labelInfo.Name,
                                Unit = labelInfo.Unit,
                                Times = CurvesTransformer.GetScale(protMeta, (UInt16)item.Value)
                            };

                            tmpList.Add(info);

                        }
                    }
                }
                // Runs even when no display item survived, so every address in DevAddrs still gets
                // a key, possibly with an empty list.
                foreach ( var addr in paneMeta.DevAddrs )
                {
                    List<CurveItemIndexInfo> addrCurveInfos = new List<CurveItemIndexInfo>();
                    foreach ( var info in tmpList )
                        addrCurveInfos.Add( new CurveItemIndexInfo( info ) );
                    // An address already added by an earlier pane keeps its items and gets this
                    // pane's appended after them.
                    if ( totalDic.ContainsKey( addr ) )
                        totalDic[ addr ].AddRange( addrCurveInfos );//可能同一个设备存在多个曲线
                    else
                        totalDic[ addr ] = addrCurveInfos;
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any layer's Filters contains the index; with an empty layer list
        /// the result is false.
        /// </summary>
        protected static bool IsProvidedCurveItem( int paramIndex, List<LayerMeta> layerMetas )
        {
            foreach ( var layerMeta in layerMetas )
            {
                if ( layerMeta.Filters.Contains( paramIndex ) )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 添加新的协议时这里需要扩展
        /// </summary>
        /// <param name="uiMeta"></param>
        /// <returns></returns>
        public static Dictionary< int, List< CurveItemIndexInfo > > GetProvidedCurveItems( TextUIMeta uiMeta )
        {
            // Panes are visited in a fixed order (top, bottom, water tank, hot water producer,
            // master, standalone window), which is also the order of items in a list shared by
            // several panes.
            Dictionary< int, List< CurveItemIndexInfo > > dic = new Dictionary< int, List< CurveItemIndexInfo > >( );
            // A null layout yields an empty dictionary rather than null.
            if ( null == uiMeta )
                return dic;

            if ( null != uiMeta.TopMidDataPaneInfo )
            {
                GetCurveItemsInternal( ProtocolMetas.GetProtocolMeta( uiMeta.TopMidDataPaneInfo.MetaKey ),
                                       uiMeta.TopMidDataPaneInfo,
                                       uiMeta.CurveLayerInfo,
                                       dic );
            }

            if ( null != uiMeta.BottomMidDataPaneInfo )
            {
                GetCurveItemsInternal( ProtocolMetas.GetProtocolMeta( uiMeta.BottomMidDataPaneInfo.MetaKey ),
                                       uiMeta.BottomMidDataPaneInfo,
                                       uiMeta.CurveLayerInfo,
                                       dic );
            }

            if ( null != uiMeta.WaterTankDataPaneInfo )
            {
                GetCurveItemsInternal( ProtocolMetas.GetProtocolMeta( uiMeta.WaterTankDataPaneInfo.MetaKey ),
                                       uiMeta.WaterTankDataPaneInfo,
                                       uiMeta.CurveLayerInfo,
                                       dic );
            }

            if ( null != uiMeta.HotWaterProducerDataPaneInfo )
            {
                GetCurveItemsInternal( ProtocolMetas.GetProtocolMeta( uiMeta.HotWaterProducerDataPaneInfo.MetaKey ),
                                       uiMeta.HotWaterProducerDataPaneInfo,
                                       uiMeta.CurveLayerInfo,
                                       dic );
            }

            if ( null != uiMeta.MasterDataPaneInfo )
            {
                GetCurveItemsInternal( ProtocolMetas.GetProtocolMeta( uiMeta.MasterDataPaneInfo.MetaKey ),
                                       uiMeta.MasterDataPaneInfo,
                                       uiMeta.CurveLayerInfo,
                                       dic );
            }
            if ( null != uiMeta.StandaloneWindow )
            {
                GetCurveItemsInternal(ProtocolMetas.GetProtocolMeta(uiMeta.StandaloneWindow.MetaKey),
                                       uiMeta.StandaloneWindow,
                                       uiMeta.CurveLayerInfo,
                                       dic);
            }
            

            return dic;
        }
    }
}
