// Stand-in for the interop of Windows' Remote Desktop ActiveX client (mstscax.dll), which only
// Windows has. It speaks no RDP: Connect opens a TCP connection to Server on port 3389 and the
// client's events follow what happens to it, on the window thread as the real control's do.
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace AxMSTSCLib
{
    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);

    public delegate void IMsTscAxEvents_OnRemoteProgramResultEventHandler(object sender, IMsTscAxEvents_OnRemoteProgramResultEvent e);

    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int discReason;
    }

    public class IMsTscAxEvents_OnRemoteProgramResultEvent
    {
        public string bstrRemoteProgram;
        public int lError;
    }

    public class AxMsRdpClient9NotSafeForScripting : Control
    {
        public string Server;
        /// <summary>
        /// Stored but never read here; in the real client, setting it makes the next connection a
        /// RemoteApp session.
        /// </summary>
        public bool RemoteProgramMode;
        private TcpClient tcp;
        private bool connected;
        private byte[] buffer = new byte[256];

        public event EventHandler OnConnected;
        public event EventHandler OnLoginComplete;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;
        public event IMsTscAxEvents_OnRemoteProgramResultEventHandler OnRemoteProgramResult;

        // The real client hands out its RemoteApp part here; the stand-in is its own.
        public AxMsRdpClient9NotSafeForScripting RemoteProgram2
        {
            get { return this; }
        }

        public void Connect()
        {
            this.tcp = new TcpClient();
            this.tcp.BeginConnect(this.Server, 3389, new AsyncCallback(this.tcp_Connected), null);
        }

        public void ServerStartProgram(string bstrExecutablePath, string bstrFilePath, string bstrWorkingDirectory, bool vbExpandEnvVarInWorkingDirectoryOnServer, string bstrArguments, bool vbExpandEnvVarInArgumentsOnServer)
        {
            IMsTscAxEvents_OnRemoteProgramResultEvent e = new IMsTscAxEvents_OnRemoteProgramResultEvent();
            e.bstrRemoteProgram = bstrExecutablePath;
            // The result comes only from whether the TCP connection is still open; the real client
            // reports the server's answer to the start request.
            e.lError = this.connected ? 0 : 1;
            base.BeginInvoke(new MethodInvoker(() => this.OnRemoteProgramResult(this, e)));
        }

        private void tcp_Connected(IAsyncResult result)
        {
            try
            {
                this.tcp.EndConnect(result);
            }
            catch (SocketException)
            {
                this.disconnect(516);
                return;
            }
            this.connected = true;
            base.BeginInvoke(new MethodInvoker(() =>
            {
                this.OnConnected(this, EventArgs.Empty);
                this.OnLoginComplete(this, EventArgs.Empty);
            }));
            this.tcp.GetStream().BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.tcp_Read), null);
        }

        private void tcp_Read(IAsyncResult result)
        {
            int count = 0;
            try
            {
                count = this.tcp.GetStream().EndRead(result);
            }
            catch (IOException)
            {
            }
            if (count > 0)
            {
                this.tcp.GetStream().BeginRead(this.buffer, 0, this.buffer.Length, new AsyncCallback(this.tcp_Read), null);
            }
            else
            {
                this.disconnect(3);
            }
        }

        private void disconnect(int discReason)
        {
            this.connected = false;
            this.tcp.Close();
            IMsTscAxEvents_OnDisconnectedEvent e = new IMsTscAxEvents_OnDisconnectedEvent();
            e.discReason = discReason;
            base.BeginInvoke(new MethodInvoker(() => this.OnDisconnected(this, e)));
        }
    }
}
