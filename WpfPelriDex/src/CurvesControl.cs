/*
 * A WPF templated control that plots sampled curves, keeps their values in a CurvesBuffer and
 * lists each shown curve as a coloured toggle button with a value text block and a unit text
 * block. OnApplyTemplate looks up the named template parts, wires the mouse and command handlers
 * and hosts a CurvesPanelHostX on the canvas, so the colour list and the IAppConfig must be set
 * before the template is applied. A curve gets the lowest-numbered free button slot and the first
 * layer in the layer map that accepts it. Samples come in one at a time through AddSample or in
 * bulk through FillCurveData, and the slider and value line pick positions inside the buffer.
 * Dragging on the canvas changes the zoom scale, dragging the 50 pixel strip over a layer's Y axis
 * shifts that layer up or down, and dragging a toggle button onto another row swaps the two rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using InterfaceLib;

using ColorPickerControl;

namespace WpfPelriDex
{
    public class CurvesControl : Control, IFillCurveData, IConfigControl
    {
        #region Fields

        protected Canvas _curveCanvas;
        protected Button _curveConfigBtn;
        private CurvesPanelHostX _curvesPanelHost;
        private XPlaneInfo _xPlaneInfo;
        private Slider _curveXSlider;
        private StackPanel _buttonPanel;
        public static RoutedCommand CurveSelCmd = new RoutedCommand();
        public static RoutedCommand ToggleButtonClickCmd = new RoutedCommand();
        protected TextBlock _timeTxtBlock;
        protected TextBlock _canvasBackgroundTxtBlock;
        protected Grid _contentGrid;
        /// <summary>
        /// Curve items grouped under an integer key, passed as they are to the curve selection
        /// dialog.
        /// </summary>
        private Dictionary<int, List<CurveItemIndexInfo>> _providedCurves = new Dictionary<int, List<CurveItemIndexInfo>>();
        private ObservableCollection<Device> _devAddrs = new ObservableCollection<Device>();
        /// <summary>
        /// Free button slots, keyed by the number in the button name ("b_1003" gives 1003); being
        /// sorted, First() always yields the lowest free slot.
        /// </summary>
        protected SortedDictionary<int, ToggleButton> _usableCurveButtons = new SortedDictionary<int, ToggleButton>();
        /// <summary>
        /// One colour per button slot, in slot order from 1000; SetCurvesColorInternal reads it, so
        /// it must be set before the template is applied.
        /// </summary>
        protected List<System.Windows.Media.Color> _curveColors;

        /// <summary>
        /// Value text blocks keyed by their full name, such as "t_1000".
        /// </summary>
        protected Dictionary<string, TextBlock> _contentTextBlocks = new Dictionary<string, TextBlock>();
        /// <summary>
        /// Unit text blocks keyed by their full name, such as "c_1000".
        /// </summary>
        protected Dictionary<string, TextBlock> _unitTextBlocks = new Dictionary<string, TextBlock>();
        /// <summary>
        /// The curves picked in the last confirmed selection dialog; null until a dialog is
        /// confirmed.
        /// </summary>
        private ObservableCollection<CurveItemIndexInfo> _drawedCurves;
        /// <summary>
        /// Buttons that show a curve, keyed by curve key (address &lt;&lt; 16 plus item index).
        /// </summary>
        protected Dictionary<int, ToggleButton> _usedCurveButtons = new Dictionary<int, ToggleButton>();
        private Dictionary<string, Layer> _layerMap = new Dictionary<string, Layer>();
        /// <summary>
        /// Maps each shown curve key to the layer that draws it.
        /// </summary>
        private Dictionary<int, Layer> _curves = new Dictionary<int, Layer>();
        protected CurvesBuffer _curvesBuffer = new CurvesBuffer();

        protected bool _isDrawingScreen;
        /// <summary>
        /// Set when the left button goes down on a toggle button in the content grid, and cleared
        /// on button up.
        /// </summary>
        protected bool _isMoveCurveToggleBtnDown;
        /// <summary>
        /// Set only by a mouse move while the flag above is set, so a plain click never swaps rows.
        /// </summary>
        protected bool _isMoveCurveToggleBtnMoving;
        protected bool _isZooming;
        /// <summary>
        /// Last mouse point of a zoom drag; each move measures from here and then moves it forward.
        /// </summary>
        protected Point? _zoomingBgnPos;

        protected List<Rectangle> _scrollAreas = new List<Rectangle>();
        /// <summary>
        /// Brush names registered in this control's name scope, so ClearScrollAreas can unregister
        /// them and the names can be used again.
        /// </summary>
        protected List<string> _registeredBrushs = new List<string>();

        protected ILoadCurveData _iLoadCurveData;
        protected IAppConfig _iAppConfig;
        protected ICurveTransform _iCurveTransform;
        private bool _isScrollAxisDown;
        private Point _downPt;

        /// <summary>
        /// Pixels of drag that change a zoom scale by 1.0.
        /// </summary>
        protected float _zoomingScaleCalBase = 200.0f;
        /// <summary>
        /// Current X and Y zoom scales, each kept within the limits set in CurveCanvas_MouseMove.
        /// </summary>
        protected Tuple<double, double> _zoomingScale = new Tuple<double, double>(1.0, 1.0);

        #endregion

        #region Properteis

        /// <summary>
        /// The setter replaces the dictionary itself, so ResetProvidedCurveItems clears whatever
        /// instance was last set.
        /// </summary>
        public Dictionary<int, List<CurveItemIndexInfo>> ProvidedCurves
        {
            get { return _providedCurves; }
            set { _providedCurves = value; }
        }

        public ObservableCollection<Device>ProvidesDevAddrs
        {
            get { return _devAddrs; }
        }


        Layer CurrentYScrollingLayer
        {
            get;
            set;
        }

        public Dictionary<int,ToggleButton> UsedCurveButtons
        {
            get { return _usedCurveButtons; }
        }

        public Dictionary<string, Layer> LayerMap
        {
            get { return _layerMap; }
        }

        public Tuple<double,double> ZoomingScale
        {
            get { return _zoomingScale; }
        }

        #endregion

        #region Methods

        public void SetCurvesColor(List<Color> clrs)
        {
            _curveColors = clrs;
        }

        public void SetILoadCurveData(ILoadCurveData iLoadCurveData)
        {
            _iLoadCurveData = iLoadCurveData;
        }

        public void SetIAppConfig(IAppConfig iAppConfig)
        {
            _iAppConfig = iAppConfig;
        }

        public void SetICurveTransform(ICurveTransform iCurveTransform)
        {
            _iCurveTransform = iCurveTransform;
        }

        /// <summary>
        /// Overrides the default style key so that WPF looks up the default style, and with it the
        /// template, for CurvesControl rather than for Control.
        /// </summary>
        static CurvesControl()
        {
            //https://msdn.microsoft.com/en-us/library/system.window.defaultstylekeyproperty.aspx
            Control.DefaultStyleKeyProperty.OverrideMetadata(typeof(CurvesControl),
                new FrameworkPropertyMetadata(typeof(CurvesControl)));
        }

        public CurvesBuffer CurvesDataBuffer
        {
            get { return _curvesBuffer; }
        }

        public void SetCurveSliderMaximum(double maximum)
        {
            _curveXSlider.Maximum = maximum;
        }

        /// <summary>
        /// Only turns the slider on; it never turns the slider off.
        /// </summary>
        public void EnableCurveSlider(bool isEnable)
        {
            if (!_curveXSlider.IsEnabled)
            {
                _curveXSlider.IsEnabled = true;
            }
        }

        public void SetCurveSliderThumbPos(int pos)
        {
            _curveXSlider.Value = pos;
        }

        //http://searchcode.com/codesearch/view/36319503/
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            CommandBinding cb = new CommandBinding(CurveSelCmd,
                                    CurveSelExecuted,
                                    CanCurSelCmdExecuted);
            this.CommandBindings.Add(cb);

            CommandBinding cbTc = new CommandBinding(ToggleButtonClickCmd,
                                    ToggleButtonClickExecuted,
                                    CanToggleButtonClickCmdExecuted);
            this.CommandBindings.Add(cbTc);

            // Takes keyboard focus, so the routed commands bound above can reach this control.
            Focus();

            _curveCanvas = GetTemplateChild("ConCanvas") as Canvas;
            _curveConfigBtn = GetTemplateChild("ConfigBtn") as Button;

            _contentGrid = GetTemplateChild("contentGrid") as Grid;


            _buttonPanel = GetTemplateChild("ButtonPanel") as StackPanel;


            // The slider starts at range 0..1 with snapping to whole ticks, so its value is always
            // a whole buffer position; AddSample and FillCurveDataInternal widen the maximum as
            // data arrives.
            _curveXSlider = GetTemplateChild("CurveXSlider") as Slider;
            _curveXSlider.IsEnabled = true;
            _curveXSlider.Maximum = 1;
            _curveXSlider.Minimum = 0;
            _curveXSlider.Value = 0;
            _curveXSlider.TickFrequency = 1;
            _curveXSlider.SmallChange = 1;
            _curveXSlider.TickPlacement = TickPlacement.None;
            _curveXSlider.IsSnapToTickEnabled = true;

            _curveXSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(CurveXSlider_ValueChanged);

            // Slots are numbered from 1000, so with a CurveCount of 8 the buttons are "b_1000" to
            // "b_1007"; all of them start out free.
            for (int i = 1000; i < 1000 + CurvesBuffer.CurveCount; i++)
            {
                string name = "b_" + i;
                _usableCurveButtons.Add(i, GetTemplateChild(name) as ToggleButton);
            }

            // Each value text block also opens a colour picker on click to change its curve's
            // colour.
            for (int i = 1000; i < 1000 + CurvesBuffer.CurveCount; i++)
            {
                string name = "t_" + i;
                var tb = GetTemplateChild(name) as TextBlock;
                tb.MouseLeftButtonDown += new MouseButtonEventHandler(Tb_MouseLeftButtonDown);
                _contentTextBlocks.Add(name, tb);
            }

            for (int i = 1000; i < 1000 + CurvesBuffer.CurveCount; i++)
            {
                string name = "c_" + i;
                _unitTextBlocks.Add(name, GetTemplateChild(name) as TextBlock);
            }


            _timeTxtBlock = GetTemplateChild("TimeTxtBlock") as TextBlock;
            _canvasBackgroundTxtBlock = GetTemplateChild("CanvasBackgroundTxtBlock") as TextBlock;
            _canvasBackgroundTxtBlock.MouseLeftButtonDown += new MouseButtonEventHandler(CanvasBackgroundTxtBlock_MouseLeftButtonDown);

            // The host is made here, so panel settings given earlier are only stored in fields and
            // are handed over now.
            _curvesPanelHost = new CurvesPanelHostX(this);
            if (_xPlaneInfo != null)
                _curvesPanelHost.XAxisPlaneInfo = _xPlaneInfo;
            _curvesPanelHost.SetDrawingScreen(_isDrawingScreen);

            _curveCanvas.Children.Add(_curvesPanelHost);


            // Needs _usableCurveButtons filled above, since it sets button colours by slot number.
            SetCurvesColorInternal();

            Loaded += new RoutedEventHandler(CurvesControl_Loaded);
            _curveConfigBtn.Click += new RoutedEventHandler(CurveConfigBtn_Click);


            _curveCanvas.MouseMove += new MouseEventHandler(CurveCanvas_MouseMove);

            // _iAppConfig is dereferenced here without a null check, so SetIAppConfig must be
            // called before the template is applied.
            _curveCanvas.Background = new System.Windows.Media.SolidColorBrush(_iAppConfig.GetCanvasBackground());
            _canvasBackgroundTxtBlock.Background = _curveCanvas.Background;

            _curveCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(CurveCanvas_MouseLeftButtonDown);
            _curveCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(CurveCanvas_MouseLeftButtonUp);

            //Mouse Events
            _contentGrid.PreviewMouseLeftButtonDown+=new MouseButtonEventHandler(ContentGrid_PreviewMouseLeftButtonDown);
            _contentGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ContentGrid_PreviewMouseLeftButtonUp);
            _contentGrid.PreviewMouseMove+=new MouseEventHandler(ContentGrid_PreviewMouseMove);
        }

        void ContentGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMoveCurveToggleBtnDown)
            {
                _isMoveCurveToggleBtnMoving = true;
            }
        }

        /// <summary>
        /// Finishes a button drag: finds the grid child under the pointer and, if it is another
        /// toggle button in a different row, swaps the rows of the two buttons together with their
        /// value and unit text blocks.
        /// </summary>
        void ContentGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isMoveCurveToggleBtnMoving)
            {
                int destRow = -1;

                UIElement children = null;

                foreach (UIElement chd in _contentGrid.Children)
                {
                    // Descendant bounds are local to the child, so they are shifted by the child's
                    // offset before being tested against the pointer's position in the grid.
                    var r = VisualTreeHelper.GetDescendantBounds(chd);
                    if (r == Rect.Empty)
                        continue;

                    r.Offset(VisualTreeHelper.GetOffset(chd));
                    if (r.Contains(e.GetPosition(_contentGrid)))
                    {
                        destRow = Grid.GetRow(chd);

                        children = chd;
                        break;
                    }
                }

                // The dragged button is the event source, because the grid's preview handlers see
                // the event routed from the button that was pressed.
                ToggleButton curtBtn = e.Source as ToggleButton;
                ToggleButton destBtn = children as ToggleButton;
                int curtRow = Grid.GetRow(curtBtn);


                if (destBtn != null && destRow != curtRow)
                {
                    // From "b_1001" this takes "_1001", which gives the partners "t_1001" and
                    // "c_1001" below.
                    string btnId=curtBtn.Name.Substring(curtBtn.Name.IndexOf("_"));
                    string dbtnId=destBtn.Name.Substring(destBtn.Name.IndexOf("_"));

                    TextBlock curtTb = _contentGrid.FindName("t" + btnId) as TextBlock;
                    TextBlock curtTu = _contentGrid.FindName("c" + btnId) as TextBlock;

                    TextBlock destTb = _contentGrid.FindName("t" + dbtnId) as TextBlock;
                    TextBlock destTu = _contentGrid.FindName("c" + dbtnId) as TextBlock;

                    #region Row Swap
                    Grid.SetRow(curtBtn, destRow);
                    Grid.SetRow(curtTb, destRow);
                    Grid.SetRow(curtTu, destRow);

                    Grid.SetRow(destBtn, curtRow);
                    Grid.SetRow(destTb, curtRow);
                    Grid.SetRow(destTu, curtRow);

                    #endregion
                }
            }

            // Reset on every button up, even when nothing was dragged, so the next press starts
            // clean.
            _isMoveCurveToggleBtnDown = false;
            _isMoveCurveToggleBtnMoving = false;
            _contentGrid.Cursor = Cursors.Arrow;
        }

        void ContentGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToggleButton btn = e.Source as ToggleButton;
            if (btn != null)
            {
                _isMoveCurveToggleBtnDown = true;
                _contentGrid.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Lets the user pick the canvas background; the choice is shown at once and, when a config
        /// is set, saved through it.
        /// </summary>
        void CanvasBackgroundTxtBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
            colorPickerDialog.StartingColor = Colors.LightGray;
            colorPickerDialog.Owner = Application.Current.MainWindow;
            colorPickerDialog.ShowInTaskbar = false;

            bool? result = colorPickerDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                SetCanvasBackgroundTxtBlockBk(colorPickerDialog.SelectedColor);

                if (_iAppConfig != null)
                {
                    _iAppConfig.SetCanvasBackground(colorPickerDialog.SelectedColor);
                }
            }
        }

        void Tb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = e.Source as TextBlock;
            SetCurveCustomColor(tb);
        }

        /// <summary>
        /// Ends a zoom drag and releases the mouse captured on button down.
        /// </summary>
        void CurveCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isZooming = false;
            _zoomingBgnPos = null;
            if (!_isZooming)
            {
                _curveCanvas.Cursor = Cursors.Arrow;
                _curveCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// A zoom drag only starts to the right of the host's origin, so pressing over the axis
        /// area does not zoom.
        /// </summary>
        void CurveCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pt = e.GetPosition(_curveCanvas);
            if (pt.X > _curvesPanelHost.Origin.X)
            {
                _isZooming = true;
                _zoomingBgnPos = pt;
            }

            if (_isZooming)
            {
                _curveCanvas.Cursor = Cursors.Hand;
                // Capturing the mouse keeps move events coming while the pointer is outside the
                // canvas.
                _curveCanvas.CaptureMouse();
            }
        }



        /// <summary>
        /// Always moves the value line to the pointer; during a zoom drag it also changes both
        /// scales by the distance moved since the last move.
        /// </summary>
        void CurveCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            var pt = e.GetPosition(_curveCanvas);
            _curvesPanelHost.SetValLinePosition(pt);

            if (_isZooming && _zoomingBgnPos.HasValue)
            {
                Vector delta = Point.Subtract(pt, _zoomingBgnPos.Value);

                // Dragging right widens X and dragging up widens Y, because screen Y grows
                // downward; from (1.0, 1.0) a move of 100 px right and 40 px up gives 1.0 +
                // 100/200 = 1.5 and 1.0 + 40/200 = 1.2.
                double xscale = this._zoomingScale.Item1 + delta.X / _zoomingScaleCalBase;
                double yscale = this._zoomingScale.Item2 - delta.Y / _zoomingScaleCalBase;

                // X is held to 0.05..5 and Y to 0.2..5.
                if (xscale < 0.05)
                {
                    xscale = 0.05;
                }

                if (yscale < 0.2)
                {
                    yscale = 0.2;
                }


                if (xscale > 5.0)
                {
                    xscale = 5.0;
                }

                if (yscale > 5)
                {
                    yscale = 5;
                }

                this._zoomingScale = new Tuple<double, double>(xscale, yscale);

                // Moving the start point makes the next move add only its own step rather than the
                // whole drag again.
                _zoomingBgnPos = pt;

                _curvesPanelHost.AdjustAxisScaleSpans(this._zoomingScale );
            }
        }


        /// <summary>
        /// The slider snaps to whole ticks, so the cast only drops a zero fraction; the new value
        /// becomes the buffer's current position and the value line follows it.
        /// </summary>
        void CurveXSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int val = (int)e.NewValue;

            CurvesDataBuffer.CurrentPos = val;

            _curvesPanelHost.AdjustValLinePosition();

        }

        public void SetScrolling(bool isScrolling)
        {
            CurvesDataBuffer.IsScrolling = isScrolling;
        }

        /// <summary>
        /// A device is not added when it is already in the list or when a listed device has the
        /// same IP address.
        /// </summary>
        public void AddDev(Device dev)
        {
            if (!_devAddrs.Contains(dev))
            {
                var e = _devAddrs.GetEnumerator();
                if (e != null)
                {
                    while (e.MoveNext())
                    {
                        if (e.Current.DevInfo.IpAddress == dev.DevInfo.IpAddress)
                            return;
                    }
                }

                _devAddrs.Add(dev);
            }
        }

        public void RemoveDev(Device dev)
        {
            if (_devAddrs.Contains(dev))
            {
                _devAddrs.Remove(dev);
            }
        }

        /// <summary>
        /// Strips are only rebuilt when there is a host and at least one layer.
        /// </summary>
        public void UpdateLayersInfo()
        {
            if (_curvesPanelHost != null)
                _curvesPanelHost.UpdateLayersInfo();

            if (_layerMap.Count > 0 && _curvesPanelHost != null)
            {
                InitScrollAreas();
            }
        }


        /// <summary>
        /// One brush is shared by the text block and the canvas, so both always show the same
        /// colour.
        /// </summary>
        public void SetCanvasBackgroundTxtBlockBk(Color clr)
        {
            var br = new SolidColorBrush(clr);
            _canvasBackgroundTxtBlock.Background = br;

            _curveCanvas.Background = br;
        }


        /// <summary>
        /// Fills each shown curve's value text block with its value at a buffer position, and sets
        /// the time text.
        /// </summary>
        public void SetValTextBlocksContent(int valPos)
        {
            // The position wraps around the buffer size; with a size of 100, 250 maps to 50, and a
            // negative value keeps its sign under C# remainder, so -1 stays -1 and leaves the
            // texts as they are.
            int pos = valPos % CurvesBuffer.Size;

            var e = UsedCurveButtons.GetEnumerator();
            while (e.MoveNext())
            {
                // From "b_1002" this takes "_1002", which names the text block "t_1002".
                string btnName = e.Current.Value.Name.Substring(e.Current.Value.Name.LastIndexOf("_"));
                string tbname = "t" + btnName;

                if (_contentTextBlocks.ContainsKey(tbname))
                {
                    ToggleButtonTag tag = e.Current.Value.Tag as ToggleButtonTag;
                    // The curve key in the button's tag gives the row in the buffer's Items array;
                    // a key missing from CurvesMap throws here.
                    int index = CurvesDataBuffer.CurvesMap[tag.CurveKey];

                    if (pos != -1)
                    {
                        // Unchecked curves show "-" instead of a value.
                        if (e.Current.Value.IsChecked.Value)
                        {
                            _contentTextBlocks[tbname].Text = _iCurveTransform.GetDispValue(tag.CurveKey, CurvesDataBuffer.Items[index, pos]);
                            _contentTextBlocks[tbname].ToolTip = _contentTextBlocks[tbname].Text;
                        }
                        else
                        {
                            _contentTextBlocks[tbname].Text = "-";
                        }


                    }
                }
            }

            if (pos != -1)
            {
                _timeTxtBlock.Text = CurvesDataBuffer.SampleTime[pos].ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Opens the selection dialog; on OK the new selection replaces every shown curve and the
        /// loader is asked to load data for it.
        /// </summary>
        protected void CurveConfigBtn_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new CurveSelectionDlg(_devAddrs, ProvidedCurves, _layerMap, _drawedCurves);

            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowInTaskbar = false;

            bool? rlst = dlg.ShowDialog();

            if (rlst.HasValue)
            {
                if (rlst == true)
                {
                    _drawedCurves = dlg.SelectedCurves;



                    ResetContentTxtBlocks();
                    ResetUnitTxtBlocks();

                    // Every curve is removed first, so AddSelectedCurve hands out slots again from
                    // the lowest free one.
                    UndisplayAllCurveItems();

                    // This control is passed as the IFillCurveData target for the loaded data.
                    _iLoadCurveData.LoadCurveDataEx(dlg.SelectedCurves.ToList(), this);

                }
            }
        }


        /// <summary>
        /// Removes the Y shift strips from the canvas, clears each layer's link to its strip and
        /// unregisters the strips' brush names.
        /// </summary>
        private void ClearScrollAreas()
        {

            if (_scrollAreas.Count > 0)
            {
                for (int i = 0; i < _scrollAreas.Count; i++)
                {
                    _curveCanvas.Children.Remove(_scrollAreas[i]);
                }
                _scrollAreas.Clear();
            }

            foreach (var layer in _layerMap.Values)
            {
                layer.YShiftFocusArea = null;
            }

            if (_registeredBrushs.Count > 0)
            {
                for (int i = 0; i < _registeredBrushs.Count; i++)
                {
                    this.UnregisterName(_registeredBrushs[i]);
                }
                _registeredBrushs.Clear();
            }
        }

        /// <summary>
        /// Builds a 50 pixel wide hover strip over each layer's Y axis for vertical shifting.
        /// Existing strips are cleared first, so each call rebuilds the strips for all layers.
        /// </summary>
        private void InitScrollAreas()
        {
            // Clearing first sets every layer's strip to null, so the check below lets each layer
            // get exactly one new strip.
            ClearScrollAreas();

            var e = _layerMap.GetEnumerator();
            int i = 0;
            while (e.MoveNext())
            {
                if (e.Current.Value.YShiftFocusArea != null)
                    continue;

                System.Windows.Media.SolidColorBrush rectBrush = new System.Windows.Media.SolidColorBrush(
                                System.Windows.Media.Color.FromArgb(100, 0, 155, 0));
                rectBrush.Opacity = 0.1;

                var myRect = new System.Windows.Shapes.Rectangle();
                myRect.Stroke = System.Windows.Media.Brushes.Black;
                myRect.Fill = rectBrush;
                myRect.Cursor = Cursors.Hand;

                myRect.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                myRect.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                myRect.Height = this.ActualHeight;
                myRect.Width = 50;

                // The strip's left edge is the layer's Y axis X position minus the X axis span, so
                // a layer's strip sits right next to its axis.
                myRect.RenderTransform = new System.Windows.Media.TranslateTransform(e.Current.Value.AxisY.X - _curvesPanelHost.XAxisPlaneInfo.AxisSpan, 0);
                Panel.SetZIndex(myRect, 1);


                _curveCanvas.Children.Add(myRect);
                _scrollAreas.Add(myRect);


                myRect.MouseEnter += myRect_MouseEnter;
                myRect.MouseLeave += myRect_MouseLeave;
                myRect.MouseLeftButtonDown += myRect_MouseLeftButtonDown;
                myRect.MouseMove += myRect_MouseMove;
                myRect.MouseUp += myRect_MouseUp;


                // Brushes are numbered per call from 0, so the names repeat between calls; that is
                // why ClearScrollAreas unregisters them.
                string myAnimatedBrushIndy = "MyAnimatedBrush" + i.ToString();


                try
                {
                    // Storyboards find their target by name, so the brush must be registered in
                    // this control's name scope; a failed registration is only traced and the loop
                    // goes on.
                    this.RegisterName(myAnimatedBrushIndy, rectBrush);
                    _registeredBrushs.Add(myAnimatedBrushIndy);
                }
                catch (Exception ae)
                {
                    System.Diagnostics.Trace.WriteLine(ae.Message);
                }


                e.Current.Value.MouseLeaveStoryboard = new Storyboard();
                ColorAnimation cal = new ColorAnimation();
                cal.To = Colors.LightBlue;
                cal.Duration = TimeSpan.FromSeconds(0.5);
                // Both animations target the brush by name; Begin(this) in the hover handlers
                // resolves the name in this control's scope.
                Storyboard.SetTargetName(cal, myAnimatedBrushIndy);
                Storyboard.SetTargetProperty(cal, new PropertyPath(SolidColorBrush.ColorProperty));


                // Hovering fades the strip's colour to light blue over half a second.
                e.Current.Value.MouseEnterStoryboard = new Storyboard();
                e.Current.Value.MouseEnterStoryboard.Children.Add(cal);


                // Leaving fades the strip's colour to gray over half a second.
                ColorAnimation cah = new ColorAnimation();
                cah.To = Colors.Gray;
                cah.Duration = TimeSpan.FromSeconds(0.5);
                Storyboard.SetTargetName(cah, myAnimatedBrushIndy);
                Storyboard.SetTargetProperty(cah, new PropertyPath(SolidColorBrush.ColorProperty));


                e.Current.Value.MouseLeaveStoryboard = new Storyboard();
                e.Current.Value.MouseLeaveStoryboard.Children.Add(cah);

                e.Current.Value.YShiftFocusArea = myRect;
                // The tag holds the layer name, which the strip handlers use to find their layer
                // in _layerMap.
                e.Current.Value.YShiftFocusArea.Tag = e.Current.Value.Name;

                i++;
            }
        }

        /// <summary>
        /// Builds the strips once the control is loaded and its ActualHeight is known.
        /// </summary>
        private void CurvesControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitScrollAreas();
        }

        /// <summary>
        /// Ends a Y shift drag and releases the capture taken on button down.
        /// </summary>
        void myRect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isScrollAxisDown)
            {
                var pt = Mouse.GetPosition(_curveCanvas);
                var srect = sender as Rectangle;
                srect.ReleaseMouseCapture();
            }

            _isScrollAxisDown = false;
        }

        /// <summary>
        /// Shifts the layer under drag vertically by the pointer's movement since the last move;
        /// pressing at y = 100 and moving to y = 112 moves the Y axis down by 12 and stores 12 as
        /// the scroll delta.
        /// </summary>
        void myRect_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isScrollAxisDown)
            {
                var pt = Mouse.GetPosition(_curveCanvas);
                var srect = sender as Rectangle;

                Layer curLayer = _layerMap[(string)srect.Tag];

                curLayer.YScrollDelta = pt.Y - _downPt.Y;
                curLayer.AxisY = new Point(curLayer.AxisY.X, curLayer.AxisY.Y + (pt.Y - _downPt.Y));

                // Storing the point makes each move add only its own step.
                _downPt = pt;
            }
        }

        /// <summary>
        /// Starts a Y shift drag only when the strip's layer is still in the map, and captures the
        /// mouse so the drag goes on outside the strip.
        /// </summary>
        void myRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var srect = sender as Rectangle;
            if (_layerMap.ContainsKey((string)srect.Tag))
            {
                _isScrollAxisDown = true;
                _downPt = Mouse.GetPosition(_curveCanvas);
                srect.CaptureMouse();
            }
        }

        void myRect_MouseLeave(object sender, MouseEventArgs e)
        {
            var srect = sender as Rectangle;
            if (_layerMap.ContainsKey((string)srect.Tag))
            {
                this._layerMap[(string)srect.Tag].MouseLeaveStoryboard.Begin(this);
            }
        }

        void myRect_MouseEnter(object sender, MouseEventArgs e)
        {
            var srect = sender as Rectangle;
            if (_layerMap.ContainsKey((string)srect.Tag))
            {
                this._layerMap[(string)srect.Tag].MouseEnterStoryboard.Begin(this);
            }
        }

        /// <summary>
        /// Maps curve key 12 to buffer row 0 and adds 50 samples whose values are 0 to 49, all
        /// stamped with the current time.
        /// </summary>
        protected void ConductTestData()
        {
            this._curvesBuffer.CurvesMap.Add(12, 0);
            for (int i = 0; i < 50; i++)
            {
                List<Tuple<int, double>> valst = new List<Tuple<int, double>>();
                valst.Add(new Tuple<int, double>(12, i));

                this._curvesBuffer.AddSample(valst, DateTime.Now);
            }
        }

        /// <summary>
        /// The host gets the width left of the button panel and the full height, and the slider
        /// matches the host's width.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            _curvesPanelHost.Width = this.ActualWidth - _buttonPanel.ActualWidth;
            _curvesPanelHost.Height = this.ActualHeight;

            _curveXSlider.Width = _curvesPanelHost.Width;
        }


        /// <summary>
        /// Returns the existing layer of that name, or makes one with default colours and a scale
        /// from -100 to 1000 in steps of 50.
        /// </summary>
        public Layer AddLayer(string layerName)
        {
            if (!_layerMap.ContainsKey(layerName))
            {
                Layer lr = new Layer()
                {
                    Background = System.Windows.Media.Color.FromArgb(100, 100, 50, 50),
                    GridlineColor = System.Windows.Media.Color.FromArgb(255, 255, 0, 0),
                    Foreground = System.Windows.Media.Color.FromArgb(255, 0, 0, 255),
                    HasBackground = true,
                    HasGridline = true,
                    IsVisible = true,
                    MaxScale = 1000,
                    MinScale = -100,
                    ScaleStep = 50,
                    Name = layerName,
                };

                _layerMap.Add(layerName, lr);

            }

            return _layerMap[layerName];
        }

        /// <summary>
        /// Adds or replaces the layer stored under the layer's own name.
        /// </summary>
        public void AddLayer(Layer layer)
        {
            _layerMap[layer.Name] = layer;
        }

        public void RemoveLayer(string layerName)
        {
            _layerMap.Remove(layerName);
        }

        public void RemoveAllLayers()
        {
            _layerMap.Clear();
        }

        public void ResetXPlaneInfo(XPlaneInfo xplaneInfo)
        {
            // Kept for a host made later, in OnApplyTemplate.
            _xPlaneInfo = xplaneInfo;
            if (_curvesPanelHost != null)
                _curvesPanelHost.XAxisPlaneInfo = xplaneInfo;
        }


        /// <summary>
        /// Clears the provided curve items and the device list.
        /// </summary>
        public void ResetProvidedCurveItems()
        {
            if(ProvidedCurves!=null)
            {
                ProvidedCurves.Clear();
            }

            _devAddrs.Clear();
        }

        /// <summary>
        /// Clears all display state: the host is redrawn with its drawing screen off, strips are
        /// removed while the layers still exist, the layer map is emptied and then the curves of
        /// the last selection and the value and unit texts are cleared.
        /// </summary>
        public void ResetDispCurves()
        {
            if (_curvesPanelHost != null)
            {
                _curvesPanelHost.SetDrawingScreen(false);
                _curvesPanelHost.Draw();
            }

            // ClearScrollAreas walks _layerMap, so it must run before the map is cleared to reach
            // every layer's strip.
            ClearScrollAreas();
            _layerMap.Clear();

            ClearDrawingCurves();


            ResetContentTxtBlocks();
            ResetUnitTxtBlocks();


            if (_curvesPanelHost != null)
            {
                _curvesPanelHost.SetDrawingScreen(false);
            }

        }

        /// <summary>
        /// The flag is also stored, because OnApplyTemplate hands it to a host made later.
        /// </summary>
        public void SetDrawingScreen(bool hasDrawingScreen)
        {
            if (_curvesPanelHost != null)
            {
                _curvesPanelHost.SetDrawingScreen(hasDrawingScreen);
            }

            this._isDrawingScreen = hasDrawingScreen;

        }

        /// <summary>
        /// Returns the keys of the curves shown now.
        /// </summary>
        public int[] GetAllCurveIndexs()
        {
            return _curves.Keys.ToArray();
        }

        //记录每个设备的每种采样值的结果
        public void AddSample(List<Tuple<int, double>> sampleData, DateTime sampleDate)
        {
            // Appends one sample, widens the slider to the last filled position (Count - 1, at
            // least 0) and, if the slider is enabled, moves its thumb.
            CurvesDataBuffer.AddSample(sampleData, sampleDate);

            _curveXSlider.Maximum = (CurvesDataBuffer.Count - 1 > 0 ? CurvesDataBuffer.Count - 1 : 0);
            if (_curveXSlider.IsEnabled)
            {

                // Before the buffer wraps the thumb follows CurrentPos; once it has wrapped the
                // thumb goes to Size - RemainCount - 1, for example 99 with a size of 100 and a
                // RemainCount of 0.
                if (!CurvesDataBuffer.IsOverlapped)
                {
                    SetCurveSliderThumbPos(CurvesDataBuffer.CurrentPos);
                }
                else
                {
                    SetCurveSliderThumbPos(CurvesBuffer.Size - CurvesDataBuffer.RemainCount - 1);
                }
            }
        }

        private void CurveSelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var cmdParameter = e.Parameter;

            {
                List<UnitCurves> list = new List<UnitCurves>();
                UnitCurves uc = new();

                uc.Name = "ODU";
                uc.UnitItems = new List<int>() { 1, 3, 5, 8, 10 };
                uc.CurveItems = new List<string>() { "EXV", "OutletTemp", "InletTemp", "Freq" };

                UnitCurves idu = new();
                idu.Name = "IDU";
                idu.UnitItems = new List<int>() { 0, 2, 3, 5 };
                idu.CurveItems = new List<string>() { "EnvTemp", "SettedTemp", "InletTemp" };

                list.Add(uc);
                list.Add(idu);
            }
        }


        /// <summary>
        /// The curve selection command can only run when it comes from a Control.
        /// </summary>
        private void CanCurSelCmdExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is Control)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        private void CanToggleButtonClickCmdExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Turns drawing of the button's curve on or off in its layer to match the check state; an
        /// unset check state counts as off.
        /// </summary>
        private void ToggleButtonClickExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleButton src = e.OriginalSource as ToggleButton;
            if (src != null && src.Tag != null)
            {
                ToggleButtonTag tag = src.Tag as ToggleButtonTag;
                bool ischeck = false;
                if (src.IsChecked == true)
                {
                    ischeck = true;
                }
                else
                {
                    ischeck = false;
                }

                tag.Layer.SetCurveDrawing(tag.CurveKey, ischeck);
            }
        }

        /// <summary>
        /// Gives a curve a free button slot and a layer, and returns true when the curve is shown,
        /// either now or already before.
        /// </summary>
        bool AddSelectedCurve(CurveItemIndexInfo curveIndexInfo)
        {
            // The curve key packs the address into the high 16 bits: address 3 and index 7 give 3
            // * 65536 + 7 = 196615.
            int curveKey = (curveIndexInfo.Address << 16) + curveIndexInfo.Index;
            if (_curves.ContainsKey(curveKey))
            {
                return true;
            }

            // With every slot in use the curve cannot be shown and false is returned.
            if (_usableCurveButtons.Count == 0)
                return false;

            var pr = _usableCurveButtons.First();
            // The button text is "address:name", such as "5:T1" for address 5 and display name
            // "T1".
            string btnContent = string.Format("{0}:{1}", curveIndexInfo.Address, curveIndexInfo.DispName);

            if (AddCurveEntry(curveKey, pr.Value, btnContent, curveIndexInfo.Unit, curveIndexInfo.Times))
            {
                _usableCurveButtons.Remove(pr.Key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets the user pick a colour for one curve, paints the value text block and its button,
        /// passes the colour to the curve's layer and, when a config is set, saves it.
        /// </summary>
        private void SetCurveCustomColor(TextBlock tb)
        {
            ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
            colorPickerDialog.StartingColor = Colors.Red;
            colorPickerDialog.Owner = Application.Current.MainWindow;
            colorPickerDialog.ShowInTaskbar = false;

            bool? result = colorPickerDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                tb.Background = new SolidColorBrush(colorPickerDialog.SelectedColor);

                // "t_1002" becomes "b_1002", the button in the same slot.
                string tbBtnId = tb.Name.Replace('t', 'b');
                ToggleButton tgb = GetTemplateChild(tbBtnId) as ToggleButton;
                tgb.Background = tb.Background;

                if (tgb != null && tgb.Tag != null)
                {
                    ToggleButtonTag tag = tgb.Tag as ToggleButtonTag;
                    tag.Layer.SetCurveColor(tag.CurveKey, (System.Windows.Media.SolidColorBrush)tb.Background);

                }



                if (_iAppConfig != null)
                {
                    // The saved key is "curve" plus the slot number less 1000, so "b_1003" gives
                    // "curve3".
                    string itemInfo = "curve" + (Convert.ToInt32( tbBtnId.Substring( tbBtnId.IndexOf('_') + 1)) - 1000).ToString();

                    Dictionary<string, string> item = new Dictionary<string, string>() { { itemInfo, colorPickerDialog.SelectedColor.ToString() } };
                    _iAppConfig.SaveItems(item);
                }
            }
        }

        /// <summary>
        /// Registers the curve in the buffer and in the first layer that takes it, then binds it to
        /// the button; if no layer takes it, the buffer entry is removed again so both stay in
        /// step.
        /// </summary>
        private bool AddCurveEntry(int curveKey,ToggleButton btn,string btnContent, string unit, int curveValTimes)
        {
            if (CurvesDataBuffer.AddCurve(curveKey))
            {
                var lr = AddSelectedCurvesInternal(curveKey, ((SolidColorBrush)btn.Background));
                if (lr != null)
                {
                    // The tag carries the curve key, its layer and its value multiplier for the
                    // command and value handlers.
                    ToggleButtonTag tag = new ToggleButtonTag() {CurveKey=curveKey, Layer=lr,CurveValTimes= curveValTimes };
                    btn.Tag= tag;
                    btn.Content= btnContent;
                    btn.ToolTip = btnContent;

                    btn.IsChecked = true;

                    #region Content Txt Block

                    _usedCurveButtons.Add(curveKey, btn);
                    _usableCurveButtons.Remove(GetCurveToggleButtonId(btn));

                    this._curves.Add(curveKey, lr);

                    // "b_1002" becomes "t_1002", whose background takes the button's colour.
                    string tbname = btn.Name.Replace('b', 't');
                    _contentTextBlocks[tbname].Background = btn.Background;
                    GetUnitTextBlock(btn.Name).Text = unit;

                    return true;

                    #endregion
                }
                else
                {
                    CurvesDataBuffer.Remove(curveKey);
                }

            }

            return false;
        }

        /// <summary>
        /// Returns the value text block in the same slot as the button, or null when there is none.
        /// </summary>
        private TextBlock GetContentTextBlock(string toggleButtonName)
        {
            string tbname = toggleButtonName.Substring(toggleButtonName.LastIndexOf("_"));
            tbname = "t" + tbname;

            if (_contentTextBlocks.ContainsKey(tbname))
            {
                return _contentTextBlocks[tbname];
            }

            return null;
        }

        /// <summary>
        /// Returns the unit text block in the same slot as the button, or null when there is none.
        /// </summary>
        private TextBlock GetUnitTextBlock(string toggleButtonName)
        {
            string tbname = toggleButtonName.Substring(toggleButtonName.LastIndexOf("_"));
            tbname = "c" + tbname;

            if (_unitTextBlocks.ContainsKey(tbname))
            {
                return _unitTextBlocks[tbname];
            }

            return null;
        }


        /// <summary>
        /// Removes a shown curve from its layer and from the buffer, where a cached removal moves
        /// it to the idle set instead of dropping it, and returns its button to the free pool; an
        /// unknown key does nothing.
        /// </summary>
        private void RemoveCurveEntry(int curveKey, bool isCached)
        {
            if (this._curves.ContainsKey(curveKey))
            {
                Layer lr = this._curves[curveKey];

                if (isCached)
                    CurvesDataBuffer.MoveToIdleSet(curveKey);
                else
                    CurvesDataBuffer.Remove(curveKey);

                lr.RemoveCurve(curveKey);
                this._curves.Remove(curveKey);

                ToggleButton tg = _usedCurveButtons[curveKey];
                _usedCurveButtons.Remove(curveKey);

                tg.Tag = null;
                tg.Content = "-";
                tg.IsChecked = false;
                _usableCurveButtons.Add(GetCurveToggleButtonId(tg), tg);

                // Once the buffer maps no curves at all, its data is reset.
                if (CurvesDataBuffer.CurvesMap.Count == 0)
                {
                    CurvesDataBuffer.ResetCurveData();
                }
            }
        }

        /// <summary>
        /// Reads the slot number from a button name: "b_1004" gives 1004; a name with no underscore
        /// throws.
        /// </summary>
        private int GetCurveToggleButtonId(ToggleButton tb)
        {
            string[] split = tb.Name.Split(new char[] { '_' });
            return Convert.ToInt32(split[1]);
        }

        #region Methods n Members

        /// <summary>
        /// Removes every shown curve whose key is not among the given items.
        /// </summary>
        private void DeleteUnDispCurveItems(List<CurveItemIndexInfo> selItems)
        {
            List<int> keys = selItems.Select((item) => {
                return (item.Address << 16) + item.Index;
            }).ToList();
            List<int> unDispKeys = new List<int>();

            // Keys are collected first because RemoveCurveEntry changes _usedCurveButtons, which
            // cannot change while it is being enumerated.
            var it = _usedCurveButtons.GetEnumerator();

            while (it.MoveNext())
            {
                if (!keys.Contains(it.Current.Key))
                    unDispKeys.Add(it.Current.Key);
            }

            var it2 = unDispKeys.GetEnumerator();
            while (it2.MoveNext())
            {
                RemoveCurveEntry(it2.Current, false);
            }

        }

        private void UndisplayAllCurveItems()
        {
            // ToList takes a snapshot of the keys, since each removal changes the dictionary.
            var it = _usedCurveButtons.Keys.ToList().GetEnumerator();
            while (it.MoveNext())
            {
                RemoveCurveEntry(it.Current, false);
            }
        }


        /// <summary>
        /// Offers the curve to each layer in the map's order and returns the first one that accepts
        /// it, or null when none does.
        /// </summary>
        Layer AddSelectedCurvesInternal(int curveKey, SolidColorBrush clr)
        {
            var it = _layerMap.GetEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.Value.AddCurve(curveKey,clr))
                {
                    return it.Current.Value;
                }
            }

            return null;
        }

        void DrawLayer(Layer layer)
        {
        }

        #endregion

        /// <summary>
        /// Gives each button slot from 1000 on a background from the colour list and the opposite
        /// colour as its text, so (200, 30, 0) gets a foreground of (55, 225, 255).
        /// </summary>
        protected void SetCurvesColorInternal()
        {
            var pr = _curveColors.GetEnumerator();
            int index = 1000;
            // Runs once per colour; a null list, or more colours than slots, throws.
            while (pr.MoveNext())
            {
                _usableCurveButtons[index].Background = new SolidColorBrush(pr.Current);
                _usableCurveButtons[index].Foreground = new SolidColorBrush(Color.FromArgb(255, (byte)(255 - pr.Current.R), (byte)(255 - pr.Current.G), (byte)(255 - pr.Current.B)));

                index++;
            }

        
        }



        /// <summary>
        /// Removes the curves of the last confirmed selection and clears the buffer's drawing info.
        /// </summary>
        protected void ClearDrawingCurves()
        {
            if(_drawedCurves!=null)
            {
                for (int i = 0; i < _drawedCurves.Count; i++)
                {
                    var item = _drawedCurves[i];
                    // The index is masked to 16 bits so that it cannot run into the address bits.
                    int curveKey = (item.Address << 16) + (item.Index & 0xffff);
                    RemoveCurveEntry(curveKey, false);
                }

                _drawedCurves.Clear();
            }

            _curvesBuffer.ClearDrawingInfo();
        }



        public void FillCurveData(List<CurveItemIndexInfo> curveIndexInfo, List<JoinTableRecord> sequenceInfo, List<Tuple<int, List<double>>> itemData)
        {
            FillCurveDataInternal(curveIndexInfo, sequenceInfo, itemData);
        }

        /// <summary>
        /// Merges the records with the value rows by table index: each record takes one buffer
        /// position with its sample time, and when a row has the same index its values go to that
        /// position.
        /// </summary>
        protected void FillCurveDataInternal(List<CurveItemIndexInfo> curvesIndexInfo, List<JoinTableRecord> sequenceInfo, List<Tuple<int, List<double>>> itemData)
        {
            // With no records or no data the curves are only given slots and layers, and no values
            // or times are written.
            if (sequenceInfo == null || sequenceInfo.Count == 0 || itemData == null || itemData.Count == 0)
            {
                for (int i = 0; i < curvesIndexInfo.Count; i++)
                {
                    var item = curvesIndexInfo[i];
                    int address = item.Address;
                    int itemIndex = item.Index;

                    AddSelectedCurve(item);
                }

                return;
            }

            var it1 = sequenceInfo.GetEnumerator();
            // isSearched is true while the current record still seeks its row; it is set again
            // after every record.
            bool isSearched = true;
            int indexPos = 0;

            var it2 = itemData.GetEnumerator();

            // -1 means no row has been read yet, so the first pass reads one.
            int tableIndex = -1;

            while (it1.MoveNext())
            {
                int row = it1.Current.TableITY;

                while (isSearched)
                {
                    // is tableIndex is -1, then this would be changed to search the next
                    if (tableIndex == -1)
                    {
                        if (!it2.MoveNext())
                        {
                            break;
                        }

                        tableIndex = it2.Current.Item1;
                    }

                    // The same row can match again, so records that share a table index all get
                    // its values.
                    if (it1.Current.TableITY == tableIndex)
                    {
                        isSearched = false;
                        FillCurveData(curvesIndexInfo, indexPos, it2);

                    }
                    else if (it1.Current.TableITY < tableIndex)
                    {
                        isSearched = false;
                    }
                    else
                    {
                        if (!it2.MoveNext())
                        {
                            break;
                        }

                        tableIndex = it2.Current.Item1;

                        if (it1.Current.TableITY == tableIndex)
                        {
                            isSearched = false;
                            FillCurveData(curvesIndexInfo, indexPos, it2);
                        }
                        else if (it1.Current.TableITY < tableIndex)
                        {
                            isSearched = false;
                        }
                    }
                }

                // The sample time is written for every record, with or without values, and the
                // position wraps around the buffer size.
                CurvesDataBuffer.SampleTime[indexPos % CurvesBuffer.Size] = it1.Current.SampleTime;
                indexPos++;
                isSearched = true;
            }

            // The head is placed at the last record's position and the slider is widened to the
            // filled range.
            CurvesDataBuffer.AdjustHead(sequenceInfo.Count - 1);
            _curveXSlider.Maximum = (CurvesDataBuffer.Count - 1 > 0 ? CurvesDataBuffer.Count - 1 : 0);
        }

        /// <summary>
        /// Writes one row of values at one buffer position, pairing the k-th value with the k-th
        /// curve item and giving each curve a slot first if it lacks one.
        /// </summary>
        protected void FillCurveData(List<CurveItemIndexInfo> curvesIndexInfo, int bgnPos, List<Tuple<int, List<double>>>.Enumerator itCurveData)
        {
            var it1 = curvesIndexInfo.GetEnumerator();
            var it2 = itCurveData.Current.Item2.GetEnumerator();


            while (it1.MoveNext())
            {
                var cp = it1.Current;
                int address = cp.Address;
                int itemIndex = cp.Index;
                int curveKey = (address << 16) + itemIndex;

                AddSelectedCurve(cp);



                // The value is read for every item, even one not in the buffer, so the values stay
                // lined up with their items.
                it2.MoveNext();

                // A curve that got no slot or layer is not in CurvesMap, so its value is skipped.
                if (CurvesDataBuffer.CurvesMap.ContainsKey(curveKey))
                {
                    CurvesDataBuffer.Items[CurvesDataBuffer.CurvesMap[curveKey], bgnPos % CurvesBuffer.Size] = it2.Current;
                }
            }


        }

        public void ResetCurvesBuffer()
        {
            _curvesBuffer.ResetCurveData();
        }

        /// <summary>
        /// Shows "-" in every value text block and in the time text.
        /// </summary>
        public void ResetContentTxtBlocks()
        {
            var e = _contentTextBlocks.GetEnumerator();
            while (e.MoveNext())
            {
                e.Current.Value.Text = "-";
            }


            if (_timeTxtBlock != null)
                _timeTxtBlock.Text = "-";
        }

        /// <summary>
        /// Blanks every unit text block with a single space.
        /// </summary>
        public void ResetUnitTxtBlocks()
        {
            var e = _unitTextBlocks.GetEnumerator();
            while (e.MoveNext())
            {
                e.Current.Value.Text = " ";
            }
        }

        /// <summary>
        /// Looks up a string resource through the app config, or returns null when no config is
        /// set.
        /// </summary>
        public string FindResource(string key)
        {
            if (_iAppConfig != null)
            {
                return _iAppConfig.FindResource(key);
            }

            return null;
        }

        #endregion
    }
}
