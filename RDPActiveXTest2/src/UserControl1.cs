/*
 * Hosts the Remote Desktop client and drives one RemoteApp launch for the page. connect stores the
 * launch details, shows the Form1 progress window and starts the client. The client's events then
 * move the progress bar, start the program and report back through the page's events. The window
 * is closed (raising onUnMask) before onResult, onError or onDiscon is raised, and every report
 * carries the details stored by the last connect call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxMSTSCLib;

namespace RDPActiveXTest2
{
    /// <summary>
    /// The control the page creates: it shows Form1 while the Remote Desktop client opens the
    /// RemoteApp, and answers the page through the events of UserControl1Events.
    /// </summary>
    [ComVisible(true)]
    [Guid("683E61D3-F14E-48DB-B63B-F15814659377")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(UserControl1Events))]
    public class UserControl1 : UserControl
    {
        private AxMsRdpClient9NotSafeForScripting rdpClient;
        private Form1 form;
        private string app_cname;
        private string server_name;
        private int session_id;
        private bool use_tscon;
        /// <summary>
        /// Set only by OnConnected. It decides whether a later disconnect is reported as onDiscon
        /// or as onError, and its current value goes out with every report.
        /// </summary>
        private bool connected;

        public event TestHandler testEvent;
        public event TestHandler onResult;
        public event TestHandler onDiscon;
        public event TestHandler onError;
        public event UnMaskHandler onUnMask;

        /// <summary>
        /// The client is added as a child control, so it gets a window handle once the page is
        /// shown; its events arrive through that window.
        /// </summary>
        public UserControl1()
        {
            this.rdpClient = new AxMsRdpClient9NotSafeForScripting();
            this.rdpClient.OnConnected += new EventHandler(this.rdpClient_OnConnected);
            this.rdpClient.OnLoginComplete += new EventHandler(this.rdpClient_OnLoginComplete);
            this.rdpClient.OnDisconnected += new IMsTscAxEvents_OnDisconnectedEventHandler(this.rdpClient_OnDisconnected);
            this.rdpClient.OnRemoteProgramResult += new IMsTscAxEvents_OnRemoteProgramResultEventHandler(this.rdpClient_OnRemoteProgramResult);
            base.Controls.Add(this.rdpClient);
        }

        public void test(string app_cname, string server_name, int session_id, bool use_tscon, string message, string desc, bool connected)
        {
            if (this.testEvent != null)
            {
                this.testEvent(app_cname, server_name, session_id, use_tscon, message, desc, connected);
            }
        }

        /// <summary>
        /// lang is cast to Lang and used as a row index into LanguageBag's captions, so a value
        /// other than 0, 1 or 2 throws before any window is shown. The fields stored here are what
        /// raise sends with each later event.
        /// </summary>
        public void connect(string app_cname, string server_name, int session_id, bool use_tscon, bool isFirst, int lang)
        {
            this.app_cname = app_cname;
            this.server_name = server_name;
            this.session_id = session_id;
            this.use_tscon = use_tscon;
            // Cleared on each call, so a connect that never reaches OnConnected ends in onError.
            this.connected = false;
            LanguageBag.setLang((Lang) lang);
            this.form = new Form1(isFirst, (Lang) lang);
            this.form.Show();
            this.form.timer1.Start();
            // Server and RemoteApp mode are set before Connect.
            this.rdpClient.Server = server_name;
            this.rdpClient.RemoteProgram2.RemoteProgramMode = true;
            this.rdpClient.Connect();
        }

        private void rdpClient_OnConnected(object sender, EventArgs e)
        {
            this.connected = true;
            // 20 starts the login stage of the progress bar, as 85 below starts the opening stage.
            this.form.pbSetTo(20);
        }

        private void rdpClient_OnLoginComplete(object sender, EventArgs e)
        {
            this.form.pbSetTo(85);
            // "||" names the RemoteApp by its alias.
            this.rdpClient.RemoteProgram2.ServerStartProgram("||" + this.app_cname, "", "", false, "", false);
        }

        private void rdpClient_OnRemoteProgramResult(object sender, IMsTscAxEvents_OnRemoteProgramResultEvent e)
        {
            this.form.pbSetTo(100);
            // The window closes first, so the page gets onUnMask before the result; a later
            // disconnect finds form null and sends no second onUnMask.
            this.closeForm();
            // lError 0 means the program started, and desc then holds the program name, for
            // example "||Notepad".
            if (e.lError == 0)
            {
                this.raise(this.onResult, "RemoteApp opened", e.bstrRemoteProgram);
            }
            else
            {
                this.raise(this.onError, "RemoteApp failed", e.lError.ToString());
            }
        }

        private void rdpClient_OnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            this.closeForm();
            // For example, if the server goes away after the RemoteApp has opened, connected is
            // still true and the page gets onDiscon with desc "3".
            if (this.connected)
            {
                this.raise(this.onDiscon, "Disconnected", e.discReason.ToString());
            }
            else
            {
                this.raise(this.onError, "Connection failed", e.discReason.ToString());
            }
        }

        /// <summary>
        /// Safe to call more than once: form is set to null, so later calls do nothing and onUnMask
        /// is raised at most once for each connect.
        /// </summary>
        private void closeForm()
        {
            if (this.form != null)
            {
                this.form.timer1.Stop();
                this.form.Close();
                this.form = null;
                if (this.onUnMask != null)
                {
                    this.onUnMask();
                }
            }
        }

        /// <summary>
        /// Sends the details stored by connect together with the current connected flag; with no
        /// subscriber, nothing is raised.
        /// </summary>
        private void raise(TestHandler handler, string message, string desc)
        {
            if (handler != null)
            {
                handler(this.app_cname, this.server_name, this.session_id, this.use_tscon, message, desc, this.connected);
            }
        }
    }
}
