/*
 * Abstraction for anything that accepts a byte array to send.
 */
namespace InterfaceLib
{
    public interface ISend
    {
        void Send(byte[] data);
    }
}
