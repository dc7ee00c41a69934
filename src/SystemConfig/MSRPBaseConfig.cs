/*
 * Lazily builds one process-wide configuration on the first Instance access, using double-checked
 * locking. It reads the SDE connection string from appSettings and builds the SDEServiceInfo from
 * it, and both stay fixed afterwards.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace IXVOTEC.MSRP.SystemConfig
{
    /// <summary>
    /// 系统基础配置(读取当前程序配置文件的appSettings)
    /// </summary>
    public class MSRPBaseConfig
    {
        private static object syncRoot = new object();
        /// <summary>
        /// volatile makes a thread that skips the lock see a fully constructed object.
        /// </summary>
        private static volatile MSRPBaseConfig _Instance = null;

        //SDE数据库连接字符串
        private string m_MSRPSdeDBConnString;
        //SDE服务配置
        private SDEServiceInfo m_SdeServiceInfo;

        private MSRPBaseConfig()
        {
            // A missing key becomes "", which SqlConnectionStringBuilder accepts as empty. A
            // malformed string throws inside the builder on the first Instance access.
            m_MSRPSdeDBConnString = ConfigurationManager.AppSettings["MSRPSdeDBConnString"] ?? "";
            m_SdeServiceInfo = new SDEServiceInfo(new SqlConnectionStringBuilder(m_MSRPSdeDBConnString));
        }

        public static MSRPBaseConfig Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again because another thread may have created the instance while
                        // this one waited for the lock.
                        if (_Instance == null)
                            _Instance = new MSRPBaseConfig();
                    }
                }
                return _Instance;
            }
        }

        public string MSRPSdeDBConnString
        {
            get { return m_MSRPSdeDBConnString; }
        }

        public SDEServiceInfo SdeServiceInfo
        {
            get { return m_SdeServiceInfo; }
        }

        public SqlConnectionStringBuilder SdeDBConnInfo
        {
            get { return m_SdeServiceInfo.SdeDBConnInfo; }
        }
    }
}
