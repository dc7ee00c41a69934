/*
 * A process-wide factory hands out one shared EventLogger. That logger writes an exception's
 * Source and full text as an Error entry through MSRPDiagnostics.
 */
using System;
using System.Diagnostics;

using IXVOTEC.MSRP.ServerCommon;

namespace IXVOTEC.MSRP.SubSystemManager
{
    /// <summary>
    /// 事件记录器工厂(记录到MSRPDiagnostics的系统事件日志)
    /// </summary>
    public class EventLoggerFactory
    {
        private static EventLoggerFactory _Factory = new EventLoggerFactory();
        /// <summary>
        /// Created once with the factory, so every caller gets this same logger.
        /// </summary>
        private EventLogger m_FirstEventLogger = new EventLogger();

        public static EventLoggerFactory GetLoggerFactory()
        {
            return _Factory;
        }

        public EventLogger FirstEventLogger
        {
            get { return m_FirstEventLogger; }
        }
    }

    /// <summary>
    /// 事件记录器
    /// </summary>
    public class EventLogger
    {
        //异常记录为错误事件
        public void LogEvent(Exception ex)
        {
            // ex.ToString() includes the type, message, stack trace and inner exceptions. A null
            // ex throws NullReferenceException before anything is logged.
            MSRPDiagnostics.Instance.LoginEvent(ex.Source, ex.ToString(), EventLogEntryType.Error);
        }
    }
}
