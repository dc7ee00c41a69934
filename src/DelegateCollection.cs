using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

namespace IXVOTEC.MSRP.ServerCommon
{
    /// <summary>
    /// 显示窗口代理
    /// </summary>
    /// <param name="DestForm">要显示的窗口</param>
    /// <param name="ParentForm">从属窗口</param>
    public delegate void ShowFormDelegate(Form DestForm, Form ParentForm);
    /// <summary>
    /// 设置控件是否启用代理
    /// </summary>
    /// <param name="DestCtrl">设置对象控件</param>
    /// <param name="bEnabled">是否启用</param>
    public delegate void SetControlEnabledDelegate(Control DestCtrl, bool bEnabled);
    /// <summary>
    /// 在线用户信息代理
    /// </summary>
    /// <param name="UserLoginID">用户ID</param>
    /// <param name="ClientName">用户登录名</param>
    public delegate void RemoteOnlineUserInfoDelegate(string UserLoginID, string ClientName);

    /// <summary>
    /// 加载内存地图代理
    /// </summary>
    /// <returns>bool</returns>
    public delegate bool LoadMemoryMapDelegate();

    /// <summary>
    /// 更新SDE地图代理
    /// </summary>
    /// <param name="pWorkspace">引用的数据空间</param>
    public delegate void UpDateSdeMapDelegate(IWorkspace pWorkspace);

    /// <summary>
    /// 地图控件刷新代理
    /// </summary>
    /// <param name="pMapControl">地图控件</param>
    /// <param name="pActiveView">地图视图</param>
    public delegate void MapControlRefreshDelegate(Control pMapControl,IActiveView pActiveView);
    /// <summary>
    /// 清除列表视图项代理
    /// </summary>
    /// <param name="lvwDest">列表视图</param>
    public delegate void ClearListViewItemDelegate(ListView lvwDest);
    /// <summary>
    /// 添加列表视图项代理
    /// </summary>
    /// <param name="li">列表项</param>
    /// <returns>列表项</returns>
    public delegate ListViewItem AddListViewItemDelegate(ListViewItem li);

    /// <summary>
    /// 客户端与服务器连接与断开代理
    /// </summary>
    public delegate void LoginInOutServerDelegate();

    /// <summary>
    /// 设置ToolStripLabel的Text属性代理
    /// </summary>
    /// <param name="tslbl">控件对象</param>
    /// <param name="strText">显示内容</param>
    public delegate void SetToolStripLabelTextDelegate(ToolStripLabel tslbl, string strText);
    /// <summary>
    /// 设置控件Text属性代理
    /// </summary>
    /// <param name="DestCtrl">控件对象</param>
    /// <param name="strText">显示内容</param>
    public delegate void SetControlTextDelegate(Control DestCtrl, string strText);



}
