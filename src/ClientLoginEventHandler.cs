namespace IXVOTEC.MSRP.ServerCommon
{
    /// <summary>
    /// 客户端登录事件代理(该类型为保留接口，尚未在系统中使用)
    /// </summary>
    public delegate void ClientLoginEventHandler(object sender,ClientLoginEventArgs args);
}
