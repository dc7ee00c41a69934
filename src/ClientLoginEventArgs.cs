/*
 * Packages the result of a client login or logout as event data: the direction, a success flag,
 * server object information and a notify message. Both constructors set the success flag to true,
 * and the properties have only getters, so every instance reports success and its values stay
 * fixed after construction.
 */
using System;

using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.ServerCommon
{
    /// <summary>
    /// 客户端登录事件参数(该类型为保留接口，尚未在系统中使用)
    /// </summary>
    public class ClientLoginEventArgs : EventArgs
    {
        /// <summary>
        /// True means login and false means logout, as the constructor parameter docs state.
        /// </summary>
        private bool m_IsLoginOrOut;///是登入还是登出系统
        /// <summary>
        /// The false initializer never shows, because each constructor overwrites it with true.
        /// </summary>
        private bool m_IsSuccess = false;///是否成功
        private ServerObjectInfo m_CurServerObjectInfo;///服务器对象信息

        private string m_NotifyMessage;//提示消息

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="IsLoginOrOut">true：登录false：登出</param>
        /// <param name="CurServerConnInfo">服务器连接信息</param>
        public ClientLoginEventArgs(bool IsLoginOrOut, ServerObjectInfo CurServerConnInfo)
        {
            this.m_IsLoginOrOut = IsLoginOrOut;
            // Success is set unconditionally, since neither constructor takes a failure argument.
            this.m_IsSuccess = true;
            this.m_CurServerObjectInfo = CurServerConnInfo;
            // An empty string rather than null, so NotifyMessage callers get a string when no
            // message was supplied.
            this.m_NotifyMessage = "";
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="IsLoginOrOut">true：登录 false：登出</param>
        /// <param name="CurServerConnInfo">服务器对象信息</param>
        /// <param name="NotifyMessage">提示消息</param>
        public ClientLoginEventArgs(bool IsLoginOrOut, ServerObjectInfo CurServerConnInfo,string NotifyMessage)
        {
            this.m_IsLoginOrOut = IsLoginOrOut;
            this.m_IsSuccess = true;
            this.m_CurServerObjectInfo = CurServerConnInfo;
            // The message is stored as given, so a null argument makes NotifyMessage return null.
            this.m_NotifyMessage = NotifyMessage;
        }

        /// <summary>
        /// 是登入还是登出系统
        /// </summary>
        public bool IsLoginOrOut
        {
            get
            {
                return m_IsLoginOrOut;
            }
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return m_IsSuccess;
            }
        }

        /// <summary>
        /// 服务器对象信息
        /// </summary>
        public ServerObjectInfo CurServerConnInfo
        {
            get
            {
                return m_CurServerObjectInfo;
            }
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        public string NotifyMessage
        {
            get
            {
                return m_NotifyMessage;
            }
        }
    }
}
