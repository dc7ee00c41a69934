/*
 * Static helpers for a Windows Forms client. They find the local host name and IPv4 address, look
 * up a server object record, set control properties while swallowing errors, and save and redraw
 * ArcGIS map data. The methods share no state.
 */
using System;

using System.Net;
using System.Net.Sockets;
using IXVOTEC.MSRP.SystemConfig;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

namespace IXVOTEC.MSRP.ServerCommon
{
    public static class ClientSupport
    {
        //获得客户机名称
        public static bool GetClientMachineInfo(out string ClientMachineName, out string ClientMachineIP)
        {
            try
            {
                ClientMachineName = Dns.GetHostName();
                ClientMachineIP = "";
                // The host name is resolved back through DNS and the first IPv4 address wins; if
                // only IPv6 addresses come back, the IP stays empty but the method still returns
                // true.
                IPHostEntry pIPHostEntry = Dns.GetHostEntry(ClientMachineName);
                foreach (IPAddress pIPAddress in pIPHostEntry.AddressList)
                {
                    if (pIPAddress.AddressFamily == AddressFamily.InterNetwork)//IP V4 low 32bits IP Address
                    {
                        ClientMachineIP = pIPAddress.ToString();
                        break;
                    }
                }
                return true;
            }
            catch (System.Exception exp)
            {
                // Out parameters must be set on every path, so a failure resets both to empty and
                // reports it through the false return.
                ClientMachineName = "";
                ClientMachineIP = "";
                return false;
            }
        }
        public static ServerObjectInfo GetRemotingServerInfo(string GroupCode, string MineCode, string ServerObjectName)
        {
            try
            {

                ServerObjectInfo objReg = new ServerObjectInfo(GroupCode, MineCode, ServerObjectName);
                // An empty ServerObjectID counts as not found, so callers get a filled object or
                // null, including when construction throws.
                if (objReg.ServerObjectID != "") return objReg;
                return null;
            }
            catch (System.Exception exp)
            {

                return null;
            }
        }
        public static void SetControlText(ToolStripLabel tslbl, string strText)
        {
            // Any exception from the property setter is discarded so the caller carries on.
            try
            {
                tslbl.Text = strText;
            }
            catch
            {
            }
        }
        public static void SetControlEnabled(Control DestCtrl, bool bEnabled)
        {
            try
            {
                DestCtrl.Enabled = bEnabled;
            }
            catch
            {
            }
        }
        public static void SetControlText(Control DestCtrl, string strText)
        {
            try
            {
                DestCtrl.Text = strText;
            }
            catch
            {
            }
        }
        public static void ShowForm(Form DestForm, Form ParentForm)
        {
            try
            {
                DestForm.Show(ParentForm);
            }
            catch
            {
            }
        }

        public static void UpDateSdeMap(IWorkspace pWorkspace)
        {

            //停止编辑，保存数据
            IWorkspaceEdit pWSEdit = pWorkspace as IWorkspaceEdit;
            // An open edit session is first closed with its edits saved; StartEditing(false) then
            // opens one without undo/redo, and StopEditing(true) saves it at once with no changes
            // in between.
            if (pWSEdit.IsBeingEdited()) pWSEdit.StopEditing(true);
            pWSEdit.StartEditing(false);
            pWSEdit.StopEditing(true);
        }

        public static void MapControlRefresh(Control pMapControl, IActiveView pActiveView) 
        { 
             // Focus comes first, then the ArcGIS view redraws its contents, then the WinForms
             // control repaints.
             pMapControl.Focus(); 
             pActiveView.Refresh(); 
             pMapControl.Refresh(); 
        } 
    }
}
