/*
 * Tests .NET Remoting channel registration in ServerCommonUtil and the service-log messages of
 * MSRPDiagnostics. EchoObject is published as a singleton well-known service, and calls to it
 * through proxies travel over the TCP and HTTP channels the tests register. Ports come from
 * TestSupport's Setting, and channels are looked up by the name pattern <name>_<protocol>_<port>.
 * Bad entries are expected to be logged and skipped rather than thrown.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Security;
using Xunit;
using static IXVOTEC.MSRP.ServerCommon.Tests.TestSupport;

namespace IXVOTEC.MSRP.ServerCommon.Tests
{
    /// <summary>
    /// As a MarshalByRefObject it is reached through a transparent proxy; EchoThrough takes another
    /// EchoObject, so passing a local one sends an object reference across the channel.
    /// </summary>
    public class EchoObject : MarshalByRefObject
    {
        public string Echo(string Text)
        {
            return Text;
        }

        public string EchoThrough(EchoObject Other, string Text)
        {
            return Other.Echo(Text);
        }
    }

    public class ServerCommonUtilTests
    {
        [Fact]
        public void ServerChannelsServeAnObjectCalledThroughAClientChannel()
        {
            NameValueCollection ports = new NameValueCollection { { "TCP", Setting("TcpPort") }, { "HTTP", Setting("HttpPort") } };
            Assert.True(ServerCommonUtil.RegisterServerChannel("MSRPTest", ports));
            Assert.NotNull(ChannelServices.GetChannel("MSRPTest_TCP_" + Setting("TcpPort")));
            Assert.NotNull(ChannelServices.GetChannel("MSRPTest_HTTP_" + Setting("HttpPort")));
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(EchoObject), "Echo", WellKnownObjectMode.Singleton);

            int defaultPort = Convert.ToInt32(Setting("ClientDefaultPort"));
            foreach (string protocol in new[] { "TCP", "HTTP" })
            {
                int port;
                string channelName;
                // The client port chosen must lie between defaultPort and 2*defaultPort-1; for a
                // default of 100, for example, that means 100 to 199.
                Assert.True(ServerCommonUtil.RegisterClientChannel(protocol + "Client", 1, protocol, defaultPort, out port, out channelName));
                Assert.InRange(port, defaultPort, 2 * defaultPort - 1);
                Assert.NotNull(ChannelServices.GetChannel(channelName));

                EchoObject echo = (EchoObject)Activator.GetObject(typeof(EchoObject), protocol.ToLower() + "://127.0.0.1:" + ports[protocol] + "/Echo");
                Assert.True(RemotingServices.IsTransparentProxy(echo));
                Assert.Equal("矿图" + protocol, echo.Echo("矿图" + protocol));
                // The object-reference checks below are run only on the binary TCP channels.
                if (protocol != "TCP") continue;
                // The binary channels, the server's and the client's listening one, refuse an object reference as an argument.
                foreach (int listening in new[] { Convert.ToInt32(ports[protocol]), port })
                {
                    EchoObject proxy = (EchoObject)Activator.GetObject(typeof(EchoObject), "tcp://127.0.0.1:" + listening + "/Echo");
                    // Both the server port and the client channel's own listening port are tried,
                    // so neither channel may accept a MarshalByRefObject argument; remoting
                    // reports this with a SecurityException.
                    Assert.Throws<SecurityException>(() => proxy.EchoThrough(new EchoObject(), "回调"));
                }
            }
        }

        [Fact]
        public void ChannelErrorsGiveFalseAndAFailingServerEntryIsLogged()
        {
            int port;
            string channelName;
            // An unknown protocol gives false and resets both out values, with port 0 and
            // channelName "".
            Assert.False(ServerCommonUtil.RegisterClientChannel("UdpClient", 1, "UDP", 20000, out port, out channelName));
            Assert.Equal(0, port);
            Assert.Equal("", channelName);

            // TCP has a port that is not a number, HTTPS is not one of the handled protocols, and
            // only HTTP is valid; a single registered channel is enough for true.
            NameValueCollection ports = new NameValueCollection { { "TCP", "no port" }, { "HTTPS", "28040" }, { "HTTP", Setting("SecondHttpPort") } };
            var entries = NewEventLogEntries(() => Assert.True(ServerCommonUtil.RegisterServerChannel("MSRPHalf", ports)));
            // At least one error entry must mention both FormatException and HTTPS.
            Assert.Contains(entries, e => e.EntryType == EventLogEntryType.Error && e.Message.Contains("在注册服务器信道过程中发生以下错误") && e.Message.Contains("FormatException") && e.Message.Contains("HTTPS"));
            Assert.Null(ChannelServices.GetChannel("MSRPHalf_HTTPS_28040"));
            Assert.NotNull(ChannelServices.GetChannel("MSRPHalf_HTTP_" + Setting("SecondHttpPort")));

            // With no entry registering a channel, the call returns false.
            Assert.False(ServerCommonUtil.RegisterServerChannel("MSRPNone", new NameValueCollection { { "TCP", "no port" }, { "UDP", "28050" } }));
        }
    }

    public class MSRPDiagnosticsTests
    {
        [Fact]
        public void LoginEventWritesEachOverloadToTheServiceLog()
        {
            var entries = NewEventLogEntries(() =>
            {
                // With a source, the message reads MSRP数据服务--source:text; the two-argument form
                // logs Information, and the one-argument form drops the source and the dashes.
                MSRPDiagnostics.Instance.LoginEvent("地图服务", "连接失败", EventLogEntryType.Warning);
                MSRPDiagnostics.Instance.LoginEvent("地图服务", "已连接");
                MSRPDiagnostics.Instance.LoginEvent("服务启动");
            });
            Assert.Equal(3, entries.Count);
            Assert.Equal("MSRP数据服务--地图服务:连接失败", entries[0].Message);
            Assert.Equal(EventLogEntryType.Warning, entries[0].EntryType);
            Assert.Equal("MSRP数据服务--地图服务:已连接", entries[1].Message);
            Assert.Equal(EventLogEntryType.Information, entries[1].EntryType);
            Assert.Equal("MSRP数据服务:服务启动", entries[2].Message);
        }
    }
}
