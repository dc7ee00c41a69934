/*
 * Lazily created process-wide singleton that writes messages to a dedicated Windows event log, or
 * quietly does nothing if that log could not be opened. All callers share one EventLog through
 * Instance.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace IXVOTEC.MSRP.ServerCommon
{
    public class MSRPDiagnostics
    {
        private static object syncRoot = new object();
        /// <summary>
        /// volatile lets the double-checked read in Instance see a fully built object from other
        /// threads.
        /// </summary>
        private static volatile MSRPDiagnostics _Instance = null;

        private const string MSRPEventLogName = "MSRP数据服务";

        //系统诊断对象
        private EventLog m_SysEventLog = null;
        private MSRPDiagnostics()
        {
            try//初始化系统事件日志记录器
            {
                // If creating the source or opening the log fails, the catch leaves m_SysEventLog
                // null and every LoginEvent overload does nothing.
                if (!EventLog.SourceExists(MSRPEventLogName))
                {
                    EventLog.CreateEventSource(MSRPEventLogName, MSRPEventLogName);
                }
                m_SysEventLog = new EventLog(MSRPEventLogName);
                m_SysEventLog.Source = MSRPEventLogName;
            }
            catch//不记录日志
            {
                m_SysEventLog = null;
            }
        }

        public void LoginEvent(object sender, string strMessage, EventLogEntryType MessageType)
        {
            if (m_SysEventLog != null)
            {
                // Convert.ToString(null) returns an empty string, so a null sender gives the
                // prefix, "--:" and then the message.
                m_SysEventLog.WriteEntry("MSRP数据服务--" + Convert.ToString(sender) + ":" + strMessage, MessageType);
            }
        }
        public void LoginEvent(object sender, string strMessage)
        {
            if (m_SysEventLog != null)
            {
                m_SysEventLog.WriteEntry("MSRP数据服务--" + Convert.ToString(sender) + ":" + strMessage, EventLogEntryType.Information);
            }
        }
        public void LoginEvent(string strMessage)
        {
            if (m_SysEventLog != null)
            {
                m_SysEventLog.WriteEntry("MSRP数据服务:" + strMessage, EventLogEntryType.Information);
            }
        }
        public static MSRPDiagnostics Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // The lock and second null check stop two threads that both saw null from each
                    // building an instance.
                    lock (syncRoot)
                    {
                        if (_Instance == null)
                            _Instance = new MSRPDiagnostics();
                    }
                }
                return _Instance;
            }
        }
    }
}
