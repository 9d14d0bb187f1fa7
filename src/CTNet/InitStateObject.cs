/*
 * State for reading a message's 4-byte length prefix, possibly across several receives.
 */
using System.Net.Sockets;

namespace CTNet
{
    public class InitStateObject
    {
        public Socket workSocket = null;
        public byte[] LenBuffer = new byte[4];
        public int lenRead = 0;
    }
}
