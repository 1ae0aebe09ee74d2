using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace WpfPelriDex
{
    /// <summary>
    /// One Y axis of the curve view with the curves drawn against it. The settings come from
    /// InterfaceLib's LayerMeta; AxisY is the point where the axis meets MinScale, placed by
    /// CurvesPanelHostX and moved up and down by dragging the layer's strip.
    /// </summary>
    public class Layer
    {
        internal class LayerCurve
        {
            public SolidColorBrush Brush { get; set; }
            public bool IsDrawing { get; set; }
        }

        private Dictionary<int, LayerCurve> _layerCurves = new Dictionary<int, LayerCurve>();

        public string Name { get; set; }
        public bool IsVisible { get; set; }
        public Color Background { get; set; }
        public Color GridlineColor { get; set; }
        public Color Foreground { get; set; }
        public bool HasBackground { get; set; }
        public bool HasGridline { get; set; }
        public int MaxScale { get; set; }
        public int MinScale { get; set; }
        public uint ScaleStep { get; set; }
        public int OriginYOffsetBase { get; set; }

        /// <summary>
        /// Item indexes (the low 16 bits of a curve key) this layer draws; null accepts every curve.
        /// </summary>
        public HashSet<int> Filters { get; set; }

        public Point AxisY { get; set; }
        public double YScrollDelta { get; set; }
        public Rectangle YShiftFocusArea { get; set; }
        public Storyboard MouseEnterStoryboard { get; set; }
        public Storyboard MouseLeaveStoryboard { get; set; }

        internal Dictionary<int, LayerCurve> LayerCurves
        {
            get { return _layerCurves; }
        }

        /// <summary>
        /// Takes the curve when the filters hold its item index; a taken curve is drawn at once.
        /// </summary>
        public bool AddCurve(int curveKey, SolidColorBrush clr)
        {
            if (Filters != null && !Filters.Contains(curveKey & 0xffff))
            {
                return false;
            }

            _layerCurves[curveKey] = new LayerCurve() { Brush = clr, IsDrawing = true };
            return true;
        }

        public void RemoveCurve(int curveKey)
        {
            _layerCurves.Remove(curveKey);
        }

        public void SetCurveDrawing(int curveKey, bool isDrawing)
        {
            _layerCurves[curveKey].IsDrawing = isDrawing;
        }

        public void SetCurveColor(int curveKey, SolidColorBrush clr)
        {
            _layerCurves[curveKey].Brush = clr;
        }
    }
}
