/*
 * Data classes for text data panes. TextUIMeta groups one descriptor per screen area with curve
 * layers and x-plane settings. TextUIItem is one bindable name, value and unit row whose setters
 * raise PropertyChanged. MidDataPaneMeta adds a sub-area count and an int-to-int item map to its
 * base pane type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace InterfaceLib
{
    public class TextUIMeta
    {
        public DevTreePaneMeta DevTreePaneInfo { get; set; }

        public MidDataPaneMeta TopMidDataPaneInfo { get; set; }

        public LeftDataPaneMeta LeftTopDataPaneInfo { get; set; }

        public MidDataPaneMeta LeftMidDataPaneInfo { get; set; }

        public MidDataPaneMeta MidMidDataPaneInfo { get; set; }

        public MidDataPaneMeta HotWaterProducerDataPaneInfo { get; set; }

        public MidDataPaneMeta WaterTankDataPaneInfo { get; set; }

        public MidDataPaneMeta NewFANDataPaneInfo { get; set; }

        public MidDataPaneMeta BottomMidDataPaneInfo { get; set; }

        public LeftDataPaneMeta LeftBottomDataPaneInfo { get; set; }

        public MidDataPaneMeta Bottom1DataPaneInfo { get; set; }

        public MidDataPaneMeta Bottom2DataPaneInfo { get; set; }

        public MidDataPaneMeta Bottom3DataPaneInfo { get; set; }

        public MidDataPaneMeta Bottom4DataPaneInfo { get; set; }

        public MidDataPaneMeta MasterDataPaneInfo { get; set; }

        public MidDataPaneMeta DevSummaryPaneInfo { get; set; }

        public MidDataPaneMeta StandaloneWindow { get; set; }

        public DevTreePaneMeta DeviceTreePaneInfo { get; set; }

        public List<LayerMeta> CurveLayerInfo { get; set; }

        public XPlaneMeta XaixsPlaneInfo { get; set; }

        /// <summary>
        /// Leaves every descriptor null; callers assign the ones a system uses.
        /// </summary>
        public TextUIMeta()
        {

        }
    }

    /// <summary>
    /// Name, Value, Unit, Index and Tip notify on every set, even an unchanged one; Foreground and
    /// FontWeight notify only on a real change.
    /// </summary>
    public class TextUIItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Properties
        private String _name;
        public String Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private String _value;
        public String Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        private String _unit;
        public String Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                NotifyPropertyChanged("Unit");
            }
        }

        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                NotifyPropertyChanged("Index");
            }
        }


        /// <summary>
        /// Each item starts with its own black brush.
        /// </summary>
        protected SolidColorBrush _foreground = new SolidColorBrush(Colors.Black);
        public SolidColorBrush Foreground
        {
            get { return _foreground; }
            set
            {
                // Compares colors, not brushes: a new brush of the same color is dropped and
                // nothing is raised. The value must not be null.
                if (value.Color != _foreground.Color)
                {
                    _foreground = value;
                    NotifyPropertyChanged("Foreground");
                }
            }
        }

        protected FontWeight _fontWeight = FontWeights.Normal;
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                if (value != _fontWeight)
                {
                    _fontWeight = value;
                    NotifyPropertyChanged("FontWeight");
                }
            }
        }

        private String _toolTipContent;
        public String Tip
        {
            get { return _toolTipContent; }
            set
            {
                _toolTipContent = value;
                NotifyPropertyChanged("Tip");
            }
        }

        #endregion properties

        /// <summary>
        /// Example: Name "T", Value "25", Unit "C" gives "T:25 C"; null parts add nothing, leaving
        /// the colon and space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Name);
            sb.Append(":");
            sb.Append(Value);
            sb.Append(" ");
            sb.Append(Unit);
            return sb.ToString();
        }
    }

    public class MidDataPaneMeta : DataPaneMetaBase
    {
        public int SubAreaCount { get; set; }

        /// <summary>
        /// The setter replaces the whole map; each instance starts with its own empty one.
        /// </summary>
        public Dictionary<int, int> DispItems 
        {
            get { return _items; }
            set { _items = value; }
        }
        private Dictionary<int, int> _items = new Dictionary<int, int>();

        /// <summary>
        /// isRegistered is only passed on to DataPaneMetaBase.
        /// </summary>
        public MidDataPaneMeta(bool isRegistered)
            : base(isRegistered)
        {
        }
    }
}
