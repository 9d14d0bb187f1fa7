/*
 * State for reading one message body: a receive buffer of at most 8192 bytes, the count still due,
 * and a stream that collects the chunks.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace CTNet
{
    public class StateObject
    {
        public Socket workSocket = null;
        public byte[] buffer;
        public int toReceive;
        public MemoryStream BufStream;
        public CTMessage message;

        public StateObject(int toRec)
        {
            this.toReceive = toRec;
            this.BufStream = new MemoryStream();
            this.buffer = new byte[Math.Max(0, Math.Min(toRec, 8192))];
        }
    }
}
