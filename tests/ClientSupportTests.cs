/*
 * Checks the client-side helpers of ClientSupport: the local machine name and IPv4 address,
 * finding registered remoting server objects, the arguments carried by the login event, and the UI
 * helpers run through their delegates on a live form's own thread. The UI test starts a real
 * message loop on a separate STA thread and marshals every call and every check onto it with
 * Form.Invoke.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using IXVOTEC.MSRP.SystemConfig;
using Xunit;

namespace IXVOTEC.MSRP.ServerCommon.Tests
{
    public class ClientSupportTests
    {
        [Fact]
        public void GetClientMachineInfoGivesThisHostAndItsFirstIPv4Address()
        {
            string name, ip;
            // The expected address is the first InterNetwork entry in the host's list, so IPv6
            // addresses that may come earlier are skipped.
            Assert.True(ClientSupport.GetClientMachineInfo(out name, out ip));
            Assert.Equal(Dns.GetHostName(), name);
            Assert.Equal(Dns.GetHostEntry(name).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString(), ip);
        }

        [Fact]
        public void GetRemotingServerInfoFindsOnlyRegisteredObjects()
        {
            Assert.Equal("MapServer01", ClientSupport.GetRemotingServerInfo("G01", "M01", "MapServer").ServerObjectID);
            // A server object name that was never registered gives null rather than an exception.
            Assert.Null(ClientSupport.GetRemotingServerInfo("G01", "M01", "NoSuchServer"));
        }

        [Fact]
        public void LoginEventCarriesItsArgsToTheHandler()
        {
            ServerObjectInfo info = new ServerObjectInfo("G01", "M01", "MapServer");
            ClientLoginEventArgs received = null;
            // The handler is invoked directly, so this only checks that ClientLoginEventArgs keeps
            // the three constructor arguments in its properties unchanged.
            ClientLoginEventHandler handler = (sender, args) => received = args;
            handler(this, new ClientLoginEventArgs(false, info, "已登出"));
            Assert.False(received.IsLoginOrOut);
            Assert.Same(info, received.CurServerConnInfo);
            Assert.Equal("已登出", received.NotifyMessage);
        }

        [Fact]
        public void UiHelpersCalledThroughTheDelegatesChangeTheFormsControls()
        {
            Form form = null;
            Label label = new Label();
            ToolStripLabel toolStripLabel = new ToolStripLabel();
            Button button = new Button { Top = 30 };
            Panel mapControl = new Panel { Top = 60 };
            ManualResetEvent shown = new ManualResetEvent(false);
            // Windows Forms needs an STA thread with its own message loop; Invoke is used only
            // after Shown, because a form whose handle does not exist yet cannot be invoked on,
            // and the 30-second wait makes a hung UI fail instead of blocking.
            Thread ui = new Thread(() =>
            {
                form = new Form();
                ToolStrip strip = new ToolStrip();
                strip.Items.Add(toolStripLabel);
                form.Controls.AddRange(new Control[] { label, button, mapControl, strip });
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(30000));

            form.Invoke(new SetControlTextDelegate(ClientSupport.SetControlText), label, "已连接");
            form.Invoke(new SetToolStripLabelTextDelegate(ClientSupport.SetControlText), toolStripLabel, "在线");
            form.Invoke(new SetControlEnabledDelegate(ClientSupport.SetControlEnabled), button, false);
            // The child form is created on the UI thread so that its handle belongs to the thread
            // running the message loop.
            Form child = (Form)form.Invoke(new Func<Form>(() => new Form()));
            form.Invoke(new ShowFormDelegate(ClientSupport.ShowForm), child, form);
            MapClass map = new MapClass();
            bool painted = false;
            mapControl.Paint += (s, e) => painted = true;
            form.Invoke(new MapControlRefreshDelegate(ClientSupport.MapControlRefresh), mapControl, map);

            // Control properties are read on their owning thread, and a failed assert inside the
            // delegate is rethrown from Invoke onto the test thread; painted is read in the very
            // next Invoke, so the repaint has to happen during MapControlRefresh.
            form.Invoke(new Action(() =>
            {
                Assert.Equal("已连接", label.Text);
                Assert.Equal("在线", toolStripLabel.Text);
                Assert.False(button.Enabled);
                Assert.Same(form, child.Owner);
                Assert.True(child.Visible);
                Assert.True(painted);
            }));
            Assert.Equal(1, map.RefreshCount);
            // Closing the form ends Application.Run, so the foreground ui thread exits and Join
            // returns.
            form.Invoke(new Action(form.Close));
            ui.Join();
        }
    }
}
