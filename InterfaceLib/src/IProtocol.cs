/*
 * A protocol stage that receives and sends bytes, resets, removes devices and links to a
 * NextReceiver.
 */
namespace InterfaceLib
{
    public interface IProtocol : IServerCallback
    {
        IProtocol NextReceiver { get; set; }

        void Recv(byte[] data);

        void Send(byte[] data);

        void Reset();

        void RemoveDevice(Device dev);
    }
}
