using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace WpfPelriDex
{
    /// <summary>
    /// The drawing surface of CurvesControl. Left of Origin stands one Y axis band of AxisSpan
    /// pixels per layer, below it the time band. The first drawn sample is the buffer's CurrentPos,
    /// at Origin.X; later samples follow to the right, up to the head, one pixel per sample times
    /// the X zoom. While the drawing screen is on, the host repaints itself from the owner's buffer.
    /// </summary>
    public class CurvesPanelHostX : FrameworkElement
    {
        private CurvesControl _owner;
        private DrawingVisual _planeVisual = new DrawingVisual();
        private DrawingVisual _valLineVisual = new DrawingVisual();
        private DispatcherTimer _drawTimer = new DispatcherTimer();
        private bool _isDrawingScreen;
        private XPlaneInfo _xAxisPlaneInfo;
        private double _xScale = 1.0;
        private double _yScale = 1.0;

        // Offset of the value line from CurrentPos, in samples.
        private int _valLineOffset;

        public CurvesPanelHostX(CurvesControl owner)
        {
            _owner = owner;
            // Used until ResetXPlaneInfo hands in the settings of a device group; the 50 pixel band
            // matches the width of the layer strips CurvesControl lays over the axes.
            _xAxisPlaneInfo = new XPlaneInfo()
            {
                Background = Colors.Transparent,
                Foreground = Colors.Black,
                GridlineColor = Colors.Gray,
                XSpan = 100,
                YSpan = 20,
                AxisSpan = 50,
                OriginXOffset = 0,
                TextOffset = 4,
                HasGridline = true,
            };

            ClipToBounds = true;
            AddVisualChild(_planeVisual);
            AddVisualChild(_valLineVisual);

            _drawTimer.Interval = TimeSpan.FromMilliseconds(500);
            _drawTimer.Tick += new EventHandler(DrawTimer_Tick);
        }

        public XPlaneInfo XAxisPlaneInfo
        {
            get { return _xAxisPlaneInfo; }
            set { _xAxisPlaneInfo = value; }
        }

        /// <summary>
        /// Where the time axis meets the Y axis of the last layer.
        /// </summary>
        public Point Origin
        {
            get
            {
                return new Point(_xAxisPlaneInfo.OriginXOffset + _owner.LayerMap.Count * _xAxisPlaneInfo.AxisSpan,
                                 ActualHeight - _xAxisPlaneInfo.AxisSpan);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 2; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return index == 0 ? _planeVisual : _valLineVisual;
        }

        public void SetDrawingScreen(bool isDrawingScreen)
        {
            _isDrawingScreen = isDrawingScreen;
            if (isDrawingScreen)
            {
                _drawTimer.Start();
            }
            else
            {
                _drawTimer.Stop();
            }
        }

        void DrawTimer_Tick(object sender, EventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// Places the Y axis of each layer, in LayerMap order, one band right of the one before;
        /// the axis' foot lies OriginYOffsetBase pixels above the time axis.
        /// </summary>
        public void UpdateLayersInfo()
        {
            Point origin = Origin;
            int i = 0;
            foreach (Layer layer in _owner.LayerMap.Values)
            {
                i++;
                layer.AxisY = new Point(_xAxisPlaneInfo.OriginXOffset + i * _xAxisPlaneInfo.AxisSpan,
                                        origin.Y - layer.OriginYOffsetBase);
            }
            Draw();
        }

        public void AdjustAxisScaleSpans(Tuple<double, double> scale)
        {
            _xScale = scale.Item1;
            _yScale = scale.Item2;
            Draw();
        }

        /// <summary>
        /// Moves the value line to the sample nearest to the point and shows that sample's values.
        /// </summary>
        public void SetValLinePosition(Point pt)
        {
            _valLineOffset = (int)Math.Round((pt.X - Origin.X) / _xScale);
            MoveValLine();
        }

        /// <summary>
        /// Keeps the value line on the drawn samples after CurrentPos or the line moved and shows the
        /// values of the sample under it.
        /// </summary>
        public void AdjustValLinePosition()
        {
            Draw();
            MoveValLine();
        }

        private void MoveValLine()
        {
            CurvesBuffer buffer = _owner.CurvesDataBuffer;
            int drawnCount = GetDrawnCount();
            _valLineOffset = Math.Max(0, Math.Min(_valLineOffset, drawnCount - 1));

            using (DrawingContext dc = _valLineVisual.RenderOpen())
            {
                if (drawnCount > 0)
                {
                    double x = Origin.X + _valLineOffset * _xScale;
                    dc.DrawLine(new Pen(new SolidColorBrush(_xAxisPlaneInfo.Foreground), 1), new Point(x, 0), new Point(x, Origin.Y));
                }
            }

            _owner.SetValTextBlocksContent(drawnCount > 0 ? (buffer.CurrentPos + _valLineOffset) % CurvesBuffer.Size : -1);
        }

        /// <summary>
        /// Repaints the time plane, the layers and their switched-on curves; with the drawing screen
        /// off the surface is cleared.
        /// </summary>
        public void Draw()
        {
            using (DrawingContext dc = _planeVisual.RenderOpen())
            {
                if (!_isDrawingScreen)
                {
                    return;
                }

                Point origin = Origin;
                CurvesBuffer buffer = _owner.CurvesDataBuffer;
                int drawnCount = GetDrawnCount();

                DrawXPlane(dc, origin, buffer, drawnCount);

                foreach (Layer layer in _owner.LayerMap.Values)
                {
                    if (layer.IsVisible)
                    {
                        DrawLayer(dc, origin, layer);
                        DrawCurves(dc, origin, layer, buffer, drawnCount);
                    }
                }
            }

            if (!_isDrawingScreen)
            {
                _valLineVisual.RenderOpen().Close();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Layers handed in before the host had a size are placed once it has one.
            if (sizeInfo.PreviousSize.Height == 0)
            {
                UpdateLayersInfo();
                return;
            }
            // The axes keep their distance to the time axis, which moves with the bottom edge.
            double dy = sizeInfo.NewSize.Height - sizeInfo.PreviousSize.Height;
            foreach (Layer layer in _owner.LayerMap.Values)
            {
                layer.AxisY = new Point(layer.AxisY.X, layer.AxisY.Y + dy);
            }
            Draw();
        }

        /// <summary>
        /// Number of samples drawn from CurrentPos on: as many as fit right of the origin, never
        /// past the head; none while the drawing screen is off.
        /// </summary>
        private int GetDrawnCount()
        {
            CurvesBuffer buffer = _owner.CurvesDataBuffer;
            if (!_isDrawingScreen || buffer.Count == 0 || buffer.CurrentPos == -1)
            {
                return 0;
            }

            int fitCount = (int)((ActualWidth - Origin.X) / _xScale) + 1;
            if (fitCount < 1)
            {
                return 0;
            }

            int last = buffer.Forward(fitCount - 1);
            int drawnCount = (last - buffer.CurrentPos + CurvesBuffer.Size) % CurvesBuffer.Size + 1;
            // Once the drawn samples reach the right edge and it shows the newest, the view follows
            // new samples.
            if (drawnCount == fitCount && last == buffer.Head)
            {
                _owner.SetScrolling(true);
            }
            return drawnCount;
        }

        private void DrawXPlane(DrawingContext dc, Point origin, CurvesBuffer buffer, int drawnCount)
        {
            dc.DrawRectangle(new SolidColorBrush(_xAxisPlaneInfo.Background), null,
                             new Rect(0, origin.Y, ActualWidth, _xAxisPlaneInfo.AxisSpan));

            Pen axisPen = new Pen(new SolidColorBrush(_xAxisPlaneInfo.Foreground), 1);
            Pen gridPen = new Pen(new SolidColorBrush(_xAxisPlaneInfo.GridlineColor), 0.5);
            dc.DrawLine(axisPen, origin, new Point(ActualWidth, origin.Y));

            // A grid line and a time label every XSpan samples, widened with the X zoom.
            double span = _xAxisPlaneInfo.XSpan * _xScale;
            for (int i = 0; origin.X + i * span <= ActualWidth; i++)
            {
                double x = origin.X + i * span;
                if (_xAxisPlaneInfo.HasGridline)
                {
                    dc.DrawLine(gridPen, new Point(x, 0), new Point(x, origin.Y));
                }
                dc.DrawLine(axisPen, new Point(x, origin.Y), new Point(x, origin.Y + _xAxisPlaneInfo.TextOffset));

                int offset = i * _xAxisPlaneInfo.XSpan;
                if (offset < drawnCount)
                {
                    DateTime time = buffer.SampleTime[(buffer.CurrentPos + offset) % CurvesBuffer.Size];
                    FormattedText text = CreateText(time.ToString("HH:mm:ss"), _xAxisPlaneInfo.Foreground);
                    dc.DrawText(text, new Point(x - text.Width / 2, origin.Y + _xAxisPlaneInfo.TextOffset));
                }
            }
        }

        private void DrawLayer(DrawingContext dc, Point origin, Layer layer)
        {
            double top = GetY(layer, layer.MaxScale);
            double bottom = GetY(layer, layer.MinScale);

            if (layer.HasBackground)
            {
                dc.DrawRectangle(new SolidColorBrush(layer.Background), null,
                                 new Rect(new Point(origin.X, top), new Point(Math.Max(origin.X, ActualWidth), bottom)));
            }

            Pen axisPen = new Pen(new SolidColorBrush(layer.Foreground), 1);
            Pen gridPen = new Pen(new SolidColorBrush(layer.GridlineColor), 0.5);
            dc.DrawLine(axisPen, new Point(layer.AxisY.X, top), new Point(layer.AxisY.X, bottom));

            for (long val = layer.MinScale; val <= layer.MaxScale; val += layer.ScaleStep)
            {
                double y = GetY(layer, val);
                if (layer.HasGridline)
                {
                    dc.DrawLine(gridPen, new Point(origin.X, y), new Point(ActualWidth, y));
                }
                dc.DrawLine(axisPen, new Point(layer.AxisY.X - _xAxisPlaneInfo.TextOffset, y), new Point(layer.AxisY.X, y));

                FormattedText text = CreateText(val.ToString(), layer.Foreground);
                dc.DrawText(text, new Point(layer.AxisY.X - _xAxisPlaneInfo.TextOffset - text.Width, y - text.Height / 2));
            }
        }

        private void DrawCurves(DrawingContext dc, Point origin, Layer layer, CurvesBuffer buffer, int drawnCount)
        {
            if (drawnCount == 0)
            {
                return;
            }

            foreach (var curve in layer.LayerCurves)
            {
                if (!curve.Value.IsDrawing)
                {
                    continue;
                }

                // Bit items carry a factor so that their 0/1 values show against the layer's scale.
                int row = buffer.CurvesMap[curve.Key];
                int times = ((ToggleButtonTag)_owner.UsedCurveButtons[curve.Key].Tag).CurveValTimes;

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    for (int i = 0; i < drawnCount; i++)
                    {
                        double val = buffer.Items[row, (buffer.CurrentPos + i) % CurvesBuffer.Size] * times;
                        Point pt = new Point(origin.X + i * _xScale, GetY(layer, val));
                        if (i == 0)
                        {
                            ctx.BeginFigure(pt, false, false);
                        }
                        else
                        {
                            ctx.LineTo(pt, true, false);
                        }
                    }
                }
                geometry.Freeze();
                dc.DrawGeometry(null, new Pen(curve.Value.Brush, 1), geometry);
            }
        }

        /// <summary>
        /// MinScale sits at AxisY; each ScaleStep above it is YSpan pixels higher, times the Y zoom.
        /// </summary>
        private double GetY(Layer layer, double val)
        {
            return layer.AxisY.Y - (val - layer.MinScale) / layer.ScaleStep * _xAxisPlaneInfo.YSpan * _yScale;
        }

        private FormattedText CreateText(string text, Color clr)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                     new Typeface(_owner.FontFamily, _owner.FontStyle, _owner.FontWeight, _owner.FontStretch),
                                     _owner.FontSize, new SolidColorBrush(clr), VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
