/*
 * Reads a remote server object's ID once, from appSettings key
 * "GroupCode.MineCode.ServerObjectName" (for example "G01.M01.MapService"), giving "" when the key
 * is absent.
 */
using System;
using System.Configuration;

namespace IXVOTEC.MSRP.SystemConfig
{
    /// <summary>
    /// 远程服务器对象信息(appSettings键为"分公司代码.矿井代码.服务器对象名称")
    /// </summary>
    public class ServerObjectInfo
    {
        //服务器对象ID(没有注册时为"")
        private string m_ServerObjectID;

        public ServerObjectInfo(string GroupCode, string MineCode, string ServerObjectName)
        {
            m_ServerObjectID = ConfigurationManager.AppSettings[GroupCode + "." + MineCode + "." + ServerObjectName] ?? "";
        }

        public string ServerObjectID
        {
            get { return m_ServerObjectID; }
        }
    }
}
