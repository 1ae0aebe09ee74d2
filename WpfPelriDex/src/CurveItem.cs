namespace WpfPelriDex
{
    /// <summary>
    /// An entry of the curve lists that CurveSelectionDlg keeps.
    /// </summary>
    public class CurveItem
    {
    }
}
