/*
 * TcpServiceConnect checks whether an IPv4 TCP endpoint accepts a connection within a timeout. It
 * starts an asynchronous connect and waits on a manual-reset event that the callback or Close
 * sets. MyAdsl redials through RASDisplay.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
namespace SelveZa.net.util
{
    /// <summary>
    /// 用于TCP连接测试
    /// </summary>
    public class TcpServiceConnect
    {
        protected EventWaitHandle m_event;

        public TcpServiceConnect()
        {
            m_event = new EventWaitHandle(true, EventResetMode.ManualReset);
        }
        public void Close()
        {
            m_event.Set();
        }
        public bool TryConnect(string ip, int port, int timeout)
        {
            // Resets before connecting so a signal left over from an earlier call cannot end the
            // wait early.
            m_event.Reset();
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(ip), port);
            Socket socket = new Socket(AddressFamily.InterNetwork,
                SocketType.Stream, ProtocolType.Tcp);

            socket.BeginConnect(remoteEP, ConnectCallBack, socket);

            // Returns when the callback fires, Close is called, or the timeout passes; success is
            // judged by socket.Connected.
            m_event.WaitOne(timeout, false); //超时时间内有响应信号即返回

            bool result = socket.Connected;
            socket.Close();
            return result;
        }

        private void ConnectCallBack(IAsyncResult asyncresult)
        {
            try
            {
                Socket socket = (Socket)asyncresult.AsyncState;
                // EndConnect throws when the connection is refused; the exception is swallowed so
                // the event is still set.
                socket.EndConnect(asyncresult);
            } catch { }
            m_event.Set();
        }
    }
    /// <summary>
    /// 用于路由器远程拨号
    /// </summary>
    public class MyAdsl
    {
        private RASDisplay ras = new RASDisplay();
        public MyAdsl()
        {

        }
        /// <summary>
        /// Disconnects first, then dials the entry named "ADSL".
        /// </summary>
        public void Reconnect()
        {
            ras.Disconnect();
            ras.Connect("ADSL");
        }
    }
}
