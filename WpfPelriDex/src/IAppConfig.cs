using System.Collections.Generic;
using System.Windows.Media;

namespace WpfPelriDex
{
    /// <summary>
    /// The application settings the curve control reads and writes: the canvas background, the
    /// curve colours and the localized strings.
    /// </summary>
    public interface IAppConfig
    {
        Color GetCanvasBackground();
        void SetCanvasBackground(Color clr);
        void SaveItems(Dictionary<string, string> items);
        string FindResource(string key);
    }
}
