/*
 * Byte-stream connection contract: connect to a host and port, send, receive into buffers, and
 * close.
 */
namespace Shared
{
    public interface IOnDeviceSocket
    {
        bool Connect(string ip, int port);
        int Send(byte[] data);
        int Receive(byte[] buffer);
        int Receive(byte[] buffer, int total, int bytesToRead);
        void Close();
    }
}
