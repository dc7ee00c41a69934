/*
 * Holds the SDE service settings, each read from the appSettings key of the same name when the
 * object is constructed. The database connection builder is passed in by MSRPBaseConfig and kept
 * by reference, so changes made to it through SdeDBConnInfo show through here. Values never change
 * after construction.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace IXVOTEC.MSRP.SystemConfig
{
    /// <summary>
    /// SDE服务配置信息(appSettings中与成员同名的键)
    /// </summary>
    public class SDEServiceInfo
    {
        private string m_SdeServiceServer;
        private string m_SdeInstance;
        private SqlConnectionStringBuilder m_SdeDBConnInfo;
        private string m_SdeUserID;
        private string m_SdePassword;
        private string m_SdeVersion;
        private int m_SdePort;
        private string m_SdeLayerOwner;

        public SDEServiceInfo(SqlConnectionStringBuilder SdeDBConnInfo)
        {
            // A missing string key gives null.
            m_SdeServiceServer = ConfigurationManager.AppSettings["SdeServiceServer"];
            m_SdeInstance = ConfigurationManager.AppSettings["SdeInstance"];
            m_SdeDBConnInfo = SdeDBConnInfo;
            m_SdeUserID = ConfigurationManager.AppSettings["SdeUserID"];
            m_SdePassword = ConfigurationManager.AppSettings["SdePassword"];
            m_SdeVersion = ConfigurationManager.AppSettings["SdeVersion"];
            // Convert.ToInt32(null) gives 0, so a missing SdePort becomes 0. A non-numeric value
            // throws FormatException.
            m_SdePort = Convert.ToInt32(ConfigurationManager.AppSettings["SdePort"]);
            // ZipClassName puts this owner in front of every layer name. A null owner concatenates
            // as empty, so layer 3 would be named ".L03".
            m_SdeLayerOwner = ConfigurationManager.AppSettings["SdeLayerOwner"];
        }

        public string SdeServiceServer
        {
            get { return m_SdeServiceServer; }
        }
        public string SdeInstance
        {
            get { return m_SdeInstance; }
        }
        public SqlConnectionStringBuilder SdeDBConnInfo
        {
            get { return m_SdeDBConnInfo; }
        }
        public string SdeUserID
        {
            get { return m_SdeUserID; }
        }
        public string SdePassword
        {
            get { return m_SdePassword; }
        }
        public string SdeVersion
        {
            get { return m_SdeVersion; }
        }
        public int SdePort
        {
            get { return m_SdePort; }
        }
        public string SdeLayerOwner
        {
            get { return m_SdeLayerOwner; }
        }
    }
}
