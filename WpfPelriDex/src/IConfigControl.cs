namespace WpfPelriDex
{
    /// <summary>
    /// Implemented by CurvesControl; no member is called through it.
    /// </summary>
    public interface IConfigControl
    {
    }
}
