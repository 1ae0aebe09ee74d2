namespace WpfPelriDex
{
    /// <summary>
    /// Tag of a legend button in use: the curve it shows, the layer drawing it and the factor its
    /// values are multiplied by when drawn.
    /// </summary>
    public class ToggleButtonTag
    {
        public int CurveKey { get; set; }
        public Layer Layer { get; set; }
        public int CurveValTimes { get; set; }
    }
}
