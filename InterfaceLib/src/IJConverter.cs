/*
 * Declares two Justify overloads for a double value, one also taking a hasPlus flag.
 */
namespace InterfaceLib
{
    public interface IJConverter
    {
       double Justify(double preVal, bool hasPlus);

       double Justify(double preVal);
    }
}
