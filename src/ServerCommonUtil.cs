/*
 * Registers .NET Remoting channels: one client channel on a randomly chosen local port for calling
 * remote objects, and server listening channels from a protocol-to-port list. TCP uses binary
 * formatters and HTTP uses SOAP formatters, with the binary server type filter level set to Low.
 * The client method returns the port and channel name it used through out values. Server failures
 * are gathered and written once through MSRPDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Collections.Specialized;
using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.ServerCommon
{
    public static class ServerCommonUtil
    {
        /// <summary>
        /// 注册客户端Channel通道到.net中,然后才能调用远程对象
        /// </summary>
        /// <param name="ClientName">客户端的名字,可以随便自己定义</param>
        /// <param name="SubSystemID">客户端的子系统ID</param>
        /// <param name="ServerProtocol">服务器端服务远程对象使用的通信协议，现在支持TCP和HTTP,正面开始我预想可以通过Http穿越防火墙访问，但是实际测试没有成功，最终使用了Tcp/IP的方式（要求服务器端发布的Tcp/IP的端口不被防火墙过滤）</param>
        /// <param name="ClientDefaultPort">客户端在调用远程对象是默认使用的端口，实际调用中可能会使用其它的端口</param>
        /// <param name="ClientRealPort">客户端在调用远程对象是实际使用的端口</param>
        /// <param name="ClientChannelName">客户端通道名字</param>
        /// <returns></returns>
        public static bool RegisterClientChannel(string ClientName, short SubSystemID, string ServerProtocol, int ClientDefaultPort, out int ClientRealPort, out string ClientChannelName)
        {
            
            try
            {
                bool bUseTcpChannel = false;
                
                // Matching is case-insensitive; HTTP and HTTPS both pick the HTTP channel, and any
                // other value returns false with empty outputs before anything is registered. A
                // null protocol throws into the outer catch with the same result.
                if (ServerProtocol.ToUpper() == "TCP")
                {
                    bUseTcpChannel = true;
                }
                else if (ServerProtocol.ToUpper() == "HTTP" || ServerProtocol.ToUpper() == "HTTPS")
                {
                    bUseTcpChannel = false;
                }
                else
                {
                    ClientChannelName = "";
                    ClientRealPort = 0;
                    return false;
                }
                //开始发起调用
                ClientRealPort = ClientDefaultPort;

                //产生随机端口
                int nSeed;
                // The seed is the clock's seconds and milliseconds, 0 to 59999; above twice the
                // default port it is folded into default..2*default-1, e.g. default 5000 and seed
                // 42500 give 42500 % 5000 + 5000 = 7500.
                nSeed = System.DateTime.Now.Second * 1000 + System.DateTime.Now.Millisecond;
                if (nSeed > ClientDefaultPort * 2) nSeed = nSeed % ClientDefaultPort + ClientDefaultPort;
                Random rd = new Random(nSeed);
                // Next returns 0..2*default-1 and draws below the default are raised by it, so the
                // port lands in default..2*default-1; with default 5000, a draw of 3200 becomes
                // 8200.
                ClientRealPort = rd.Next(ClientDefaultPort * 2);//取1000到2000的本地端口作为客户端的TCP端口
                if (ClientRealPort < ClientDefaultPort) ClientRealPort = ClientRealPort + ClientDefaultPort;
                // Client name, subsystem ID and current millisecond are joined, e.g. "Viewer", 3
                // and 457 give "Viewer3457".
                ClientChannelName = ClientName + SubSystemID.ToString() + System.DateTime.Now.Millisecond.ToString();

                //以编程方式注册服务器端口
                IDictionary props = new Hashtable();
                props["name"] = ClientChannelName;  //注册的通道名尽量避免冲突
                props["priority"] = "20";
                props["port"] = ClientRealPort.ToString();

                if (bUseTcpChannel)
                {

                    BinaryServerFormatterSinkProvider serverSinkProvider
                        = new BinaryServerFormatterSinkProvider();
                    IClientFormatterSinkProvider clientSinkProvider
                        = new BinaryClientFormatterSinkProvider();
                    serverSinkProvider.TypeFilterLevel
                        = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                    TcpChannel channel = new TcpChannel(props, clientSinkProvider, serverSinkProvider);

                    ChannelServices.RegisterChannel(channel, false);

                }
                else
                {

                    IServerFormatterSinkProvider serverSinkProvider
                        = new SoapServerFormatterSinkProvider();
                    IClientFormatterSinkProvider clientSinkProvider
                        = new SoapClientFormatterSinkProvider();
                    HttpChannel channel = new HttpChannel(props, clientSinkProvider, serverSinkProvider);

                    ChannelServices.RegisterChannel(channel, false);
                }
  
                return true;

            }
            catch (System.Exception exp)
            {

                // Any registration failure, such as a port in use or a channel name already
                // registered, resets both outputs and returns false.
                ClientChannelName = "";
                ClientRealPort = 0;
                return false;

            }
        }

        public static bool RegisterServerChannel(string ServiceName, NameValueCollection ProtocolAndPortInfo)
        {

            try
            {


                // ErrorInfo collects every failed entry and nCount counts successful ones.
                string ErrorInfo = "";
                int nCount = 0;
                 
                //逐个监听每个通讯端口,如果某个端口监听失败,不影响其它监听
                for (int i = 0; i < ProtocolAndPortInfo.Count; i++)
                {
                    try
                    {
                        string Protocol = ProtocolAndPortInfo.Keys[i];
                        // If a key holds several values, the int indexer joins them with commas,
                        // which fails Convert.ToInt32 and is recorded as that entry's error.
                        int port = Convert.ToInt32(ProtocolAndPortInfo[i]);
                        // Names take the form ServiceName_PROTOCOL_port, e.g. "MapSvc", "tcp" and
                        // 8085 give "MapSvc_TCP_8085", so each protocol and port pair gets its own
                        // name.
                        string ChannelName = ServiceName + "_" + Protocol.ToUpper() + "_" + port.ToString();
                        IDictionary props = new Hashtable();
                        props.Add("name", ChannelName);
                        props.Add("port", port.ToString());
                        props.Add("priority", "20");
                        if (Protocol.ToUpper() == "TCP")
                        {
                            BinaryServerFormatterSinkProvider serverSinkProvider = new BinaryServerFormatterSinkProvider();
                            IClientFormatterSinkProvider clientSinkProvider = new BinaryClientFormatterSinkProvider();

                            serverSinkProvider.TypeFilterLevel
                                = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                            //启用服务侦听
                            TcpChannel channel = new TcpChannel(props, clientSinkProvider,
                                                                serverSinkProvider);

                            //注册为信道服务
                            ChannelServices.RegisterChannel(channel, false);
                        }
                        else if (Protocol.ToUpper() == "HTTP")
                        {

                            
                            IServerFormatterSinkProvider serverSinkProvider = new SoapServerFormatterSinkProvider();
                            IClientFormatterSinkProvider clientSinkProvider = new SoapClientFormatterSinkProvider();

                            HttpChannel Httpchannel = new HttpChannel(props, clientSinkProvider,serverSinkProvider);
                            //注册为信道服务
                            ChannelServices.RegisterChannel(Httpchannel, false);

                        }
                        // The HTTP channel itself has no TLS, so an HTTPS entry is not served as plain HTTP.
                        else throw new NotSupportedException("Protocol not supported: " + Protocol);

                        nCount++;

                    }
                    catch (System.Exception exp)
                    {
                        // Errors are joined with carriage returns so they go out as one event log
                        // entry after the loop.
                        if (ErrorInfo == "") ErrorInfo = exp.ToString();
                        else ErrorInfo = ErrorInfo + "\r" + exp.ToString();
                    }

                }
                if (ErrorInfo != "") MSRPDiagnostics.Instance.LoginEvent(null, "在注册服务器信道过程中发生以下错误:" + ErrorInfo, System.Diagnostics.EventLogEntryType.Error);
                // Success needs at least one registered channel; an empty collection gives nCount
                // 0 and false, as does a null collection through the outer catch.
                if (nCount == 0) return false;

                return true;

            }
            catch (System.Exception exp)
            {
                return false;

            }
        }
    }
}
