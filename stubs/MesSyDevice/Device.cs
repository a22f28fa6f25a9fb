// Stand-in for the MesSy measurement devices: the TCP side they share. Clients connect and only
// read; each connected client gets its own stream of packets.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MesSyDevice
{
    public abstract class Device
    {
        private TcpListener listener;
        private volatile bool running;

        /// <summary>
        /// Takes one item of the configuration, already split into words.
        /// </summary>
        public abstract void Configure(string[] item);

        /// <summary>
        /// Writes to the client until it goes or the device stops.
        /// </summary>
        protected abstract void Serve(NetworkStream stream, Func<bool> running);

        public void Start(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Start();
            running = true;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            running = false;
            listener.Stop();
        }

        private void Accept()
        {
            while (running)
            {
                try
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (client)
                        {
                            try
                            {
                                Serve(client.GetStream(), () => running);
                            }
                            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
                            {
                                // The client has gone.
                            }
                        }
                    }) { IsBackground = true }.Start();
                }
                catch (SocketException)
                {
                    // The listener was stopped.
                }
            }
        }

        protected static void WriteBigEndian(byte[] buffer, int offset, ulong value, int length)
        {
            for (int i = 0; i < length; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * (length - 1 - i)));
            }
        }
    }
}
