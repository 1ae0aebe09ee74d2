/*
 * Plain settable display properties for one layer: name, visibility, int color values, a scale
 * range and step, background and gridline flags, a Y offset base and a set of int filters. Filters
 * starts as null because no initializer creates it.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class LayerMeta
    {
        public string Name
        {
            get;
            set;
        }

        public bool IsVisible
        {
            get;
            set;
        }

        public int Background
        {
            get;
            set;
        }

        public int GridlineColor
        {
            get;
            set;
        }

        public int MaxScale
        {
            get;
            set;
        }

        public int MinScale
        {
            get;
            set;
        }

        public int ScaleStep
        {
            get;
            set;
        }

        public int Foreground
        {
            get;
            set;
        }

        public bool HasBackgound
        {
            get;
            set;
        }

        public bool HasGridline
        {
            get;
            set;
        }

        public int OriginYOffsetBase
        {
            get;
            set;
        }

        public HashSet<int> Filters
        {
            get;
            set;
        }
    }
}
