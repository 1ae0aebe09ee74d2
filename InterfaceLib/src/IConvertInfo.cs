/*
 * Defines three refrigerant kinds and a query interface for conversion flags, the refrigerant in
 * use and registration state.
 */
namespace InterfaceLib
{
    /// <summary>
    /// Members take implicit values by order: R22 is 0, R410A is 1 and R32 is 2.
    /// </summary>
    public enum RefrigerantType
    {
        R22,
        R410A,
        R32
    }

    public interface IConvertInfo
    {
        bool HasUIConverted();

        bool HasPresTempADConverted();

        RefrigerantType GetRefrigerantType();

        bool IsRegisterd();
    }
}
