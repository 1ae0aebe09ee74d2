namespace WpfPelriDex
{
    /// <summary>
    /// Turns a buffered curve value into the text shown beside its legend button.
    /// </summary>
    public interface ICurveTransform
    {
        string GetDispValue(int curveKey, double transformingVal);
    }
}
