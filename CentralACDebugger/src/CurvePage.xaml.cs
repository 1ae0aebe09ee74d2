/*
 * A WPF page wraps a curve control (CurvePane) and rebuilds it whenever the debug context reports
 * a new current device group. The constructor gives the control its colours, its data loader and
 * its config helper, then subscribes to the group-change event. ResetUI caches the new group and
 * looks up text UI metadata by a key derived from the group address. It then rebuilds the provided
 * curve items, the displayed curves, the X plane and the layers, in that order, and turns drawing
 * on or off. The cached group, metadata and provided-curve map are fields shared by these steps,
 * while Init supplies the curve transformer separately from group changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfPelriDex;
using InterfaceLib;

namespace CentralACDebugger
{
    public partial class CurvePage : Page
    {
    	/// <summary>
    	/// InitializeComponent has to run first, because it loads the XAML that creates the named
    	/// CurvePane element that ConfigCurveControl uses.
    	/// </summary>
    	public CurvePage()
        {
            InitializeComponent( );
            ConfigCurveControl( );

            // The handler is never removed, so the page stays referenced by the context for the
            // application's lifetime.
            App.DbgContext.CurrentDevGroupChanged += new EventHandler( DbgContext_CurrentDevGroupChanged );
        }

        /// <summary>
        /// The pane is set up here once, at construction; group changes later alter its items and
        /// layers but not these three settings.
        /// </summary>
        private void ConfigCurveControl()
        {
            this.CurvePane.SetCurvesColor( AppConfig.CurveColors );
            this.CurvePane.SetILoadCurveData( App.DbgContext.CurveDataLoader );
            this.CurvePane.SetIAppConfig( new AppConfigHelper( ) );
        }

        /// <summary>
        /// The handler does not look at the event arguments; ResetUI reads the current group from
        /// the context and decides on its own whether anything changed.
        /// </summary>
        private void DbgContext_CurrentDevGroupChanged( object sender, EventArgs e )
        {
            this.ResetUI( );
        }

        #region 公共方法
        /// <summary>
        /// The group is compared with == against the cached one. For example, going from a selected
        /// group to null clears the provided curves and turns drawing off, and a second null
        /// notification then returns at once.
        /// </summary>
        public void ResetUI( )
        {
            // Reset is skipped when the group is unchanged, which avoids rebuilding the curve
            // control on repeated notifications.
            if ( _dispDevGroup == App.DbgContext.CurrentDeviceGroup )
                return;
            // The cache must be updated before ResetUIParts runs, because ResetProvidedCurveItems
            // tests _dispDevGroup and not its argument.
            _dispDevGroup = App.DbgContext.CurrentDeviceGroup;
            if ( null != _dispDevGroup )
            {
                // The metadata key comes from the group's address, so groups whose addresses map
                // to the same key share one layout.
                string uiKey = App.DbgContext.GetDevUIMetaKey( _dispDevGroup.Addr );
                _textUIMeta = TextUIMetas.GetTextUIInfo(uiKey);
                // Provided items must be rebuilt before the displayed curves are reset, and layers
                // come last so their filters match the new items.
                ResetUIParts(_textUIMeta);
                // Drawing is enabled only after all the parts have been rebuilt, so the control
                // never draws with half-reset items.
                this.CurvePane.SetDrawingScreen( true );
            }
            else
            {
                // With null metadata, ResetXPlaneInfo and ResetLayers do nothing, so the control
                // keeps its previous X plane settings and layers while drawing is off.
                ResetUIParts( null );
                this.CurvePane.SetDrawingScreen( false );
            }
        }

        protected void ResetUIParts( TextUIMeta uiMeta )
        {
            // Order matters: the provided items are rebuilt first, then the displayed curves, the
            // X plane and the layers.
            this.ResetProvidedCurveItems( uiMeta );
            this.ResetDispCurveItems( );
            // When the metadata has no X plane info, this call leaves the control's existing plane
            // settings in place.
            this.ResetXPlaneInfo( uiMeta );
            this.ResetLayers( uiMeta );
        }

        protected void ResetXPlaneInfo( TextUIMeta uiMeta )
        {
            // The packed 32-bit colour values are laid out as ARGB from the high byte down:
            // 0xFF102030 gives A=255, R=0x10, G=0x20, B=0x30.
            if ( null != uiMeta && null != uiMeta.XaixsPlaneInfo )
            {
                // Every field is copied into a new XPlaneInfo on each call, and the three colours
                // are unpacked the same way.
                this.CurvePane.ResetXPlaneInfo( new XPlaneInfo( )
                                                    {
                                                        Background = Color.FromArgb( 
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Background >> 24 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Background >> 16 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Background >> 8 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Background ) & 0xff ) ),
                                                        XSpan = uiMeta.XaixsPlaneInfo.XSpan,
                                                        YSpan = uiMeta.XaixsPlaneInfo.YSpan,
                                                        Foreground = Color.FromArgb( 
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Foreground >> 24 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Foreground >> 16 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Foreground >> 8 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.Foreground ) & 0xff ) ),
                                                        GridlineColor = Color.FromArgb(
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.GridlineColor >> 24 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.GridlineColor >> 16 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.GridlineColor >> 8 ) & 0xff ),
                                                        ( byte )( ( uiMeta.XaixsPlaneInfo.GridlineColor ) & 0xff ) ),
                                                        AxisSpan = uiMeta.XaixsPlaneInfo.AxisSpan,
                                                        OriginXOffset = uiMeta.XaixsPlaneInfo.OriginXOffset,
                                                        TextOffset = uiMeta.XaixsPlaneInfo.TextOffset,
                                                        HasGridline = uiMeta.XaixsPlaneInfo.HasGridline
                                                    } );
            }
        }

        protected void ResetLayers( TextUIMeta uiMeta )
        {
            // A null uiMeta skips the whole step, so the old layers are neither removed nor
            // refreshed.
            if ( null != uiMeta )
            {
                // Layers are fully replaced rather than merged, and UpdateLayersInfo applies them
                // once after all are added.
                this.CurvePane.RemoveAllLayers( );
                // Layers are added in the order the metadata lists them.
                foreach ( var layerMeta in uiMeta.CurveLayerInfo )
                {
                    // ScaleStep is cut to its low 16 bits and then widened, so a stored 70000
                    // becomes 4464.
                    this.CurvePane.AddLayer( new Layer( )
                                                 {
                                                     Name = layerMeta.Name,
                                                     IsVisible = layerMeta.IsVisible,
                                                     Background = Color.FromArgb( ( byte )( ( layerMeta.Background >> 24 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.Background >> 16 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.Background >> 8 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.Background ) & 0xff ) ),
                                                     GridlineColor = Color.FromArgb(( byte )( ( layerMeta.GridlineColor >> 24 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.GridlineColor >> 16 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.GridlineColor >> 8 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.GridlineColor ) & 0xff ) ),
                                                     MaxScale = layerMeta.MaxScale,
                                                     MinScale = layerMeta.MinScale,
                                                     ScaleStep = ( UInt32 )( UInt16 )layerMeta.ScaleStep,
                                                     Foreground = Color.FromArgb( ( byte )( ( layerMeta.Foreground >> 24 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.Foreground >> 16 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.Foreground >> 8 ) & 0xff ),
                                                                                  ( byte )( ( layerMeta.Foreground ) & 0xff ) ),
                                                     HasBackground = layerMeta.HasBackgound,
                                                     HasGridline = layerMeta.HasGridline,
                                                     OriginYOffsetBase = layerMeta.OriginYOffsetBase,
                                                     Filters = layerMeta.Filters
                                                 } );
                }
                // This call runs once after every layer has been added, not once per layer, so the
                // control applies the full set together.
                this.CurvePane.UpdateLayersInfo( );
            }
        }

        protected void ResetProvidedCurveItems( TextUIMeta uiMeta)
        {
            // This tests _dispDevGroup, which was set just before, so uiMeta may still be null
            // here and then yields an empty map.
            if ( null != _dispDevGroup )
            {
                // The control's old provided items are cleared first, so items from the previous
                // group do not stay beside the new ones.
                this.CurvePane.ResetProvidedCurveItems( );
                // The map groups CurveItemIndexInfo lists under an int key. It is built from
                // uiMeta, which may be null here, and the same instance is kept in _providedCurves
                // and handed to the pane.
                _providedCurves = CurveItemsConfigHelper.GetProvidedCurveItems( uiMeta );
                this.CurvePane.ProvidedCurves = _providedCurves;
                // This reads CurrentDeviceGroup from the context, which ResetUI has just copied
                // into _dispDevGroup, and adds each device's value to the pane.
                foreach ( var dev in App.DbgContext.CurrentDeviceGroup.Devices )
                    this.CurvePane.AddDev( dev.Value );
            }
            else
            {
                // With no group selected, the curve sources are dropped and the known device
                // addresses are cleared.
                this.CurvePane.ProvidedCurves = null;
                // Dropping the known addresses means devices from the previous group are no longer
                // tracked by the pane.
                this.CurvePane.ProvidesDevAddrs.Clear( );
            }
        }

        protected void ResetDispCurveItems( )
        {
            // The displayed curves are reset after the provided items have been replaced, so no
            // curve still points at an item that no longer exists.
            this.CurvePane.ResetDispCurves( );
        }

        /// <summary>
        /// The device is handed straight to the pane, for devices that join the group between full
        /// resets.
        /// </summary>
        public void AddDev( Device dev )
        {
            this.CurvePane.AddDev( dev );
        }

        /// <summary>
        /// The device is passed to the pane's RemoveDev without any check of its own.
        /// </summary>
        public void RemoveDev( Device dev )
        {
            this.CurvePane.RemoveDev( dev );
        }

        /// <summary>
        /// The array is produced by the pane, and this page adds no filtering or copying.
        /// </summary>
        public int[] GetAllCurveIndexs( )
        {
            return this.CurvePane.GetAllCurveIndexs( );
        }

        /// <summary>
        /// Only the pane's curve buffer is reset; the items, layers and cached group are left
        /// unchanged.
        /// </summary>
        public void ResetCurvesBuffer( )
        {
            this.CurvePane.ResetCurvesBuffer( );
        }

        public void UpdateDeviceStatus( )
        {
            
        }

        /// <summary>
        /// This replaces the pane's transform with one built over the given device set, independent
        /// of the group changes handled by ResetUI.
        /// </summary>
        public void Init( Devices deviceSet )
        {
            // Each main window hands its own devices.
            this.CurvePane.SetICurveTransform( new CurvesTransformer(
                deviceSet ) );
        }
        #endregion

        #region 属性
        /// <summary>
        /// This holds the metadata looked up for the current group; it is reassigned only when a
        /// non-null group is selected.
        /// </summary>
        private TextUIMeta _textUIMeta;
        /// <summary>
        /// This is the group the page last rebuilt for, and ResetUI compares it with the context to
        /// skip repeated notifications.
        /// </summary>
        private UIDeviceGroup _dispDevGroup;
        /// <summary>
        /// This is the same map instance that was last given to the pane as ProvidedCurves.
        /// </summary>
        private Dictionary< int, List< CurveItemIndexInfo > > _providedCurves;
        #endregion
    }
}
