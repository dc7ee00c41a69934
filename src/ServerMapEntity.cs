/*
 * Builds a server-side in-memory map of geodatabase layers and keeps it, with the edit workspace
 * behind it, in a static instance that whichever constructor ran last sets. Layer lists come
 * either from the caller or from a SQL Server dictionary table combined with per-coal-seam name
 * rules. LoadMemoryMap then initializes an ArcObjects license, opens the default version,
 * recreates a named child version to edit in, and adds the matching feature and raster layers to a
 * new map. ReloadSdeMapLayer, GetLayerByName and the MemoryMap and CurWorkSpace properties depend
 * on what LoadMemoryMap stores, and they fail or return null before it has succeeded.
 * ProcessConflict resolves reconcile conflicts on a version being edited, using fixed rules.
 * Failures are caught and turned into false or null return values, most often after being logged.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Runtime.Remoting;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.SystemUI;

using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.SubSystemManager;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.ServerCommon
{
    /// <summary>
    /// Each instance owns one map and one edit workspace. The static _instance is overwritten by
    /// every constructor, so Instance refers to the most recently built object, which need not be
    /// the one that has loaded a map.
    /// </summary>
    public class ServerMapEntity
    {
        /// <summary>
        /// Appended to the layer owner to name the default version that GetDefaultWorkspace
        /// connects to; with an owner of SDE, the VERSION property becomes SDE.DEFAULT.
        /// </summary>
        public const string CSDEDefaultVersionShortName = "DEFAULT";

        public override string ToString()
        {
            return "AO内存地图操作实体类";
        }

        #region 字段、构造和析构
        //此类是一个完全的单键实用类
        private static ServerMapEntity _instance = null;
        //license 对象
        private IAoInitialize m_pAoInitialize = null;
        //工作空间
        private IWorkspace m_pEditWorkSpace = null;
        /// <summary>
        /// Set by GetVersionedWorkspace to the workspace it was given, which is the connection to
        /// the default version that the edit version is created from.
        /// </summary>
        private IWorkspace m_pDefaultWorkspace = null;
        //应用系统内存地图对象
        private IMap m_pMemoryMap = null;

        //要使用的历史名称,与SDE数据库配置文件是相同的
        private string m_ShortVersionName = "MSRPServer";
        //要使用的有效图层名数组(Key为显示名称,值为数据集名称)
        private NameValueCollection m_NeedFeatureLayerName = new NameValueCollection();
        /// <summary>
        /// Raster entries carry an empty value, and only their keys are compared, against dataset
        /// names, when raster layers load. In the feature collection the value is matched to the
        /// feature dataset name and the key is used as the feature class name.
        /// </summary>
        private NameValueCollection m_NeedRasterLayerName = new NameValueCollection();
        //需要的分公司代码和矿井代码
        private string m_ToGroupCode = "";
        private string m_ToMineCode = "";

        //框架内存数据是否已经初始化完成
        private bool m_IsFinished = false;

        //带有参数的构造函数
        //NeedFeatureLayerName图层名称数组(数据集全称) NeedRasterLayerName图层名称数组(影像"")
        public ServerMapEntity(string GroupCode, string MineCode,
            NameValueCollection NeedFeatureLayerName, NameValueCollection NeedRasterLayerName)
        {
            // The collections are stored by reference, so later changes made by the caller show up
            // in what LoadMemoryMap loads. A null collection is accepted and is simply skipped
            // there.
            try
            {
                m_ToGroupCode = GroupCode;
                m_ToMineCode = MineCode;
                m_NeedFeatureLayerName = NeedFeatureLayerName;
                m_NeedRasterLayerName = NeedRasterLayerName;
                _instance = this;

            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
            }
        }
        //带有参数的构造函数
        //NeedFeatureLayerName图层名称数组(数据集全称) NeedRasterLayerName图层名称数组(影像"")
        public ServerMapEntity(string GroupCode, string MineCode)
        {
            // Both layer lists are built here, before any license or workspace exists: the feature
            // list from the dictionary table over a direct SQL connection, the raster list from
            // name rules alone. Either builder returns null on failure, and that null is stored as
            // it is.
            try
            {
                m_ToGroupCode = GroupCode;
                m_ToMineCode = MineCode;
                m_NeedFeatureLayerName = GetNeedFeatureLayerNameArrayByDB();
                m_NeedRasterLayerName = GetNeedRasterLayerNameArray();
                _instance = this;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
            }
        }

        //析构函数
        ~ServerMapEntity()
        {
            if (m_pAoInitialize != null)
            {
                //暂时不用释放,防止外部对象的释放带来的问题
            }
        }
        #endregion

        #region 版本协调方法
        //版本协调方法
        public bool ProcessConflict(IVersionEdit pCurVersionEdit)
        {
            // Takes the pre-reconcile, reconcile and start-editing versions from the version being
            // edited, so it belongs after a reconcile has reported conflicts. Each conflict class
            // gets three passes with fixed rules: deletions made in this session win, deletions
            // made on the other side are undone, and for rows both sides updated this session's
            // values are copied over. Changes applied before an exception stay in place, and the
            // method then returns false without logging.
            try
            {
                IVersion PreReconcileVersion = pCurVersionEdit.PreReconcileVersion;
                IVersionEdit PreReconcileVersionEdit = PreReconcileVersion as IVersionEdit;
                IVersion ReconcileVersion = pCurVersionEdit.ReconcileVersion;
                IVersionEdit ReconcileVersionEdit = ReconcileVersion as IVersionEdit;
                IVersion StartEditingVersion = pCurVersionEdit.StartEditingVersion;
                IVersionEdit StartEditingVersionEdit = StartEditingVersion as IVersionEdit;

                //对提交编辑图层进行循环
                IEnumConflictClass pEnumConflictClass = pCurVersionEdit.ConflictClasses;
                pEnumConflictClass.Reset();
                // The enumerator is reset and read once before the loop, and the loop ends when
                // Next returns null, so a version with no conflict classes returns true at once.
                IConflictClass pConfClass = pEnumConflictClass.Next();

                //特征工作空间
                IFeatureWorkspace StartEditingWorkspace = StartEditingVersionEdit as IFeatureWorkspace;
                IFeatureWorkspace PreReconcileWorkspace = PreReconcileVersionEdit as IFeatureWorkspace;
                // The version being edited, where the conflicts are resolved.
                IFeatureWorkspace CurWorkspace = pCurVersionEdit as IFeatureWorkspace;

                while (pConfClass != null)
                {
                    //处理编辑冲突类中的冲突
                    ISelectionSet pSet = pConfClass.DeleteUpdates;

                    // The conflict class is viewed as a dataset only to get its name, which opens
                    // the same feature class in each of the three workspaces.
                    IDataset ds = pConfClass as IDataset;

                    //编辑删除
                    if (pSet != null && pSet.Count > 0)
                    {

                        IEnumIDs pFeatIds = pSet.IDs;
                        int intOID = pFeatIds.Next();
                        // IEnumIDs.Next returns -1 once the IDs run out, which ends this loop; the
                        // two loops below follow the same pattern.
                        while (intOID != -1)
                        {
                            IFeatureClass pPreReconcileFeatClass = PreReconcileWorkspace.OpenFeatureClass(ds.Name);
                            IFeatureClass pCurFeatClass = CurWorkspace.OpenFeatureClass(ds.Name);
                            IFeatureClass pFromFeatClass = StartEditingWorkspace.OpenFeatureClass(ds.Name);

                            //删除该要素
                            IFeature pDestFeature = pCurFeatClass.GetFeature(intOID);
                            // The edit side deleted this feature and the other side updated it.
                            // Deleting it in the edited version makes the deletion win.
                            pDestFeature.Delete();

                            intOID = pFeatIds.Next();
                        }
                    }

                    //背景删除
                    pSet = pConfClass.UpdateDeletes;
                    // pSet is reused for each of the three conflict sets, and each set is checked
                    // for null and emptiness on its own.
                    if (pSet != null && pSet.Count > 0)
                    {

                        IEnumIDs pFeatIds = pSet.IDs;
                        int intOID = pFeatIds.Next();
                        // For each OID, RestoreRow puts the row back into the edited version, so
                        // this session's update is kept instead of the other side's deletion.
                        while (intOID != -1)
                        {
                            IFeatureClass pPreReconcileFeatClass = PreReconcileWorkspace.OpenFeatureClass(ds.Name);
                            IFeatureClass pCurFeatClass = CurWorkspace.OpenFeatureClass(ds.Name);
                            IFeatureClass pFromFeatClass = StartEditingWorkspace.OpenFeatureClass(ds.Name);

                            //调整保留该要素
                            pConfClass.RestoreRow(intOID);

                            intOID = pFeatIds.Next();
                        }
                    }


                    //两者修改
                    pSet = pConfClass.UpdateUpdates;
                    if (pSet != null && pSet.Count > 0)
                    {

                        IEnumIDs pFeatIds = pSet.IDs;
                        int intOID = pFeatIds.Next();
                        while (intOID != -1)
                        {
                            // The source row is read from the pre-reconcile workspace and the
                            // target row from the edited one, both by the same OID, which has to
                            // exist in each.
                            IFeatureClass pPreReconcileFeatClass = PreReconcileWorkspace.OpenFeatureClass(ds.Name);
                            IFeatureClass pCurFeatClass = CurWorkspace.OpenFeatureClass(ds.Name);
                            IFeatureClass pFromFeatClass = StartEditingWorkspace.OpenFeatureClass(ds.Name);

                            //将协调前版本中的要素复制到当前版本中
                            IFeature pDestFeature = pCurFeatClass.GetFeature(intOID);
                            // Both sides changed the feature. The pre-reconcile copy, which is
                            // this session's edit, overwrites the attributes and shape of the
                            // edited version's feature.
                            IFeature pSrcFeature = pPreReconcileFeatClass.GetFeature(intOID);
                            CloneFeature(pSrcFeature, pDestFeature);
                            intOID = pFeatIds.Next();
                        }
                    }
                    // Moving to the next class only after all three sets keeps a fixed order
                    // within each class: delete-update, then update-delete, then update-update.
                    pConfClass = pEnumConflictClass.Next();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as GetFeature failing for an OID that is not there, stops
                // processing and returns false with no log entry.
                return false;
            }
        }

        //根据源要素设置目标要素
        private bool CloneFeature(IFeature pSrcFeat, IFeature pDestFeat)
        {
            // Copies the source geometry and attribute values into the destination and stores it.
            // Fields are matched by name, so the two classes may order their fields differently,
            // and source fields missing from the destination are skipped.
            try
            {
                // ShapeCopy gives the destination its own geometry object rather than the source's
                // shape instance.
                pDestFeat.Shape = pSrcFeat.ShapeCopy;
                for (int i = 0; i < pSrcFeat.Fields.FieldCount; i++)
                {
                    IField pField = pSrcFeat.Fields.get_Field(i);
                    // The shape, length, area and OBJECTID fields are excluded by upper-cased
                    // name: the shape is set above, the length and area values are kept by the
                    // geodatabase, and the object ID identifies the destination row.
                    if (pField.Name.ToUpper() != "SHAPE" && pField.Name.ToUpper() != "SHAPE.LEN" && pField.Name.ToUpper() != "SHAPE.AREA" && pField.Name.ToUpper() != "OBJECTID")
                    {
                        int nIndex = pDestFeat.Fields.FindField(pField.Name);
                        if (nIndex > -1)
                        {
                            object obj = pSrcFeat.get_Value(i);
                            // Null and empty values are not copied, and DBNull falls here as well
                            // because its ToString is empty. Example: a source text field holding
                            // DBNull and a destination value of "old" leaves "old" in place.
                            if (obj != null && obj.ToString() != "") pDestFeat.set_Value(nIndex, obj);
                        }
                    }
                }
                // Store writes the row in the destination's workspace; without it none of the
                // values set above would be saved.
                pDestFeat.Store();
                return true;
            }
            catch
            {
                // Any failure while copying or storing returns false without logging.
                return false;
            }
        }

        #endregion

        #region 属性和方法

        /// <summary>
        /// Null until a constructor has run; after that it is the most recently constructed object.
        /// </summary>
        public static ServerMapEntity Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Null until LoadMemoryMap creates the map, which is the only place layers are added to
        /// it.
        /// </summary>
        public IMap MemoryMap
        {
            get { return m_pMemoryMap; }
        }

        /// <summary>
        /// Always MSRPServer, since nothing assigns the field again; it is the short name of the
        /// edit version that LoadMemoryMap recreates.
        /// </summary>
        public string ShortVersionName
        {
            get { return m_ShortVersionName; }
        }

        /// <summary>
        /// The workspace of the edit version opened by LoadMemoryMap, or null before that or when
        /// opening failed.
        /// </summary>
        public IWorkspace CurWorkSpace
        {
            get { return m_pEditWorkSpace; }
        }

        public NameValueCollection NeedFeatureLayerName
        {
            get { return m_NeedFeatureLayerName; }
        }
        public NameValueCollection NeedRasterLayerName
        {
            get { return m_NeedRasterLayerName; }
        }
        public string ToGroupCode
        {
            get { return m_ToGroupCode; }
        }
        public string ToMineCode
        {
            get { return m_ToMineCode; }
        }
        /// <summary>
        /// True only after LoadMemoryMap has got through the license, the workspace and both layer
        /// loads. Nothing resets it, so a later failing run leaves it as it was.
        /// </summary>
        public bool IsFinished
        {
            get { return m_IsFinished; }
        }

        //主方法,加载内存地图
        public bool LoadMemoryMap()
        {
            // Order matters: the license is initialized before any map or geodatabase object is
            // created, and the edit workspace must exist before layers are looked up in it.
            // GetVersionedWorkspace is called with DeleteOld true, so each successful run drops
            // the existing MSRPServer version under the configured layer owner and edits in a
            // fresh child of DEFAULT.
            try
            {
                //ArcEngine按钮容器助手类
                IDataObjectHelper pDataObjectHelper = new DataObjectHelperClass();

                //执行启动ESRI的License初始化工作
                m_pAoInitialize = GetAOInitializeObject();

                //根据自身的服务器配置信息创建一个新的应用系统内存地图
                m_pMemoryMap = new MapClass();

                //根据指定版本的名称,得出工作空间
                m_pEditWorkSpace = GetVersionedWorkspace(GetDefaultWorkspace(), m_ShortVersionName, MSRPBaseConfig.Instance.SdeServiceInfo.SdeLayerOwner, true);
                //判断工作空间(查看数据库是否正确)
                if (m_pEditWorkSpace == null)
                    throw new Exception("打开SDE工作空间错误");

                //加载矢量图层
                if (m_NeedFeatureLayerName != null && m_NeedFeatureLayerName.Count > 0)
                {
                    // A null or empty list is skipped rather than treated as an error, so a map
                    // can finish with only raster layers or with none. A false from a loader is
                    // turned into an exception so that the catch logs it and returns false.
                    if (!LoadFeatureLayerToMap(m_pMemoryMap, m_NeedFeatureLayerName))
                        throw new Exception("加载Feature图层错误");
                }
                //加载影像图层
                if (m_NeedRasterLayerName != null && m_NeedRasterLayerName.Count > 0)
                {
                    if (!LoadRasterLayerToMap(m_pMemoryMap, m_NeedRasterLayerName))
                        throw new Exception("加载Raster图层错误");
                }

                m_IsFinished = true;
                return true;
            }
            catch (Exception ex)
            {
                // A failure partway through leaves any map, license object and workspace already
                // assigned in the fields, with IsFinished unchanged.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        //根据名称得到实际图层
        public ILayer GetLayerByName(string strLayerName, bool bByAlias)
        {
            // Delegates to the static overload with this object's map; before LoadMemoryMap that
            // map is null and the result is null.
            return GetLayerByName(m_pMemoryMap, strLayerName, bByAlias);
        }

        //重载Sde和Map内存数据库中的数据
        public bool ReloadSdeMapLayer()
        {
            try
            {
                // Needs LoadMemoryMap to have set the edit workspace; if it is null, the call
                // below throws and the method logs and returns false. Any running session is
                // stopped with saving first, then an edit session without undo/redo is opened and
                // saved right away, leaving nothing pending.
                IWorkspaceEdit pWorkEdit = (IWorkspaceEdit)m_pEditWorkSpace;

                //强制停止编辑并保存，以确保SDE和Map中的数据为现在最新数据
                if (pWorkEdit.IsBeingEdited()) pWorkEdit.StopEditing(true);
                //强制开始编辑和编辑后停止编辑并保存，以确保SDE和Map中的数据重载
                pWorkEdit.StartEditing(false);
                pWorkEdit.StopEditing(true);

                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        //取得ESRI的许可对象,及初始化方法
        public static IAoInitialize GetAOInitializeObject()
        {
            // Tries product codes in a fixed order and initializes the first one available:
            // EngineGeoDB, Engine, Basic, Standard, Advanced. The two Engine branches also check
            // out Spatial Analyst and 3D Analyst when they are available, while the other three
            // enable Spatial Analyst through the extension manager. The object is returned only
            // when the final status is esriLicenseCheckedOut; otherwise, and on any exception, the
            // result is null.
            try
            {

            IAoInitialize pAoInitialize = new AoInitializeClass();

            //创建一个新的AoInitialize对象来初始化任何授权检查Object Licensing
            esriLicenseStatus licenseStatus = esriLicenseStatus.esriLicenseFailure;

            
            //首先执行SDE二次开发许可的检测
            if (pAoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB) == esriLicenseStatus.esriLicenseAvailable)
            {
                licenseStatus = pAoInitialize.Initialize(esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB);
                // licenseStatus is reassigned by each call, so the value tested at the end is the
                // last one set in this branch, the 3D Analyst availability or checkout status.
                // Example: the product initializes and Spatial Analyst is checked out, but 3D
                // Analyst is unavailable; the final status is then not esriLicenseCheckedOut and
                // null is returned.
                licenseStatus = pAoInitialize.IsExtensionCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB, esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst);
                if (licenseStatus == esriLicenseStatus.esriLicenseAvailable)
                    licenseStatus = pAoInitialize.CheckOutExtension(esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst);
                licenseStatus = pAoInitialize.IsExtensionCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngineGeoDB, esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
                if (licenseStatus == esriLicenseStatus.esriLicenseAvailable)
                    licenseStatus = pAoInitialize.CheckOutExtension(esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
            }
            else
                //然后执行Engine许可的检测
                if (pAoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngine) == esriLicenseStatus.esriLicenseAvailable)
                {
                    licenseStatus = pAoInitialize.Initialize(esriLicenseProductCode.esriLicenseProductCodeEngine);
                    licenseStatus = pAoInitialize.IsExtensionCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngine, esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst);
                    if (licenseStatus == esriLicenseStatus.esriLicenseAvailable)
                        licenseStatus = pAoInitialize.CheckOutExtension(esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst);
                    licenseStatus = pAoInitialize.IsExtensionCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeEngine, esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
                    if (licenseStatus == esriLicenseStatus.esriLicenseAvailable)
                        licenseStatus = pAoInitialize.CheckOutExtension(esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
                }
                else
                    //执行基础许可的检测
                    if (pAoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable)
                    {
                        licenseStatus = pAoInitialize.Initialize(esriLicenseProductCode.esriLicenseProductCodeBasic);
                        // In the Basic, Standard and Advanced branches the final status comes from
                        // Initialize alone; the helper's return value does not change it.
                        CheckOutSpatialAnalystLicense();
                    }
                    else
                        //执行标准许可的检测
                        if (pAoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable)
                        {
                            licenseStatus = pAoInitialize.Initialize(esriLicenseProductCode.esriLicenseProductCodeStandard);
                            CheckOutSpatialAnalystLicense();
                        }
                        else
                            //执行高级许可的检测
                            if (pAoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable)
                            {
                                licenseStatus = pAoInitialize.Initialize(esriLicenseProductCode.esriLicenseProductCodeAdvanced);
                                CheckOutSpatialAnalystLicense();
                            }

            // Initialize reports esriLicenseCheckedOut on success, which is why that value is
            // tested. When no product code is available, the initial esriLicenseFailure remains
            // and null is returned.
            if (licenseStatus == esriLicenseStatus.esriLicenseCheckedOut)
                return pAoInitialize;
            else return null;
           }
           catch(Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        //用于CheckOutSpatialAnalystLicense的许可
        public static bool CheckOutSpatialAnalystLicense()
        {
            // Registers the extension named by the UID string with a new extension manager, looks
            // it up again and sets it to enabled. The result is true only if the state reads back
            // as enabled; any exception is logged and gives false.
            try
            {
                IExtensionManagerAdmin pExtMgrAdm = new ExtensionManagerClass();
                UID sAUID = new UIDClass();
                sAUID.Value = "esriGeoAnalyst.SAExtension.1";
                // AddExtension takes this argument by ref, so a placeholder object has to be
                // passed.
                object gExt = new object();
                pExtMgrAdm.AddExtension(sAUID, ref gExt);
                IExtensionManager pExtMgr = (IExtensionManager)pExtMgrAdm;
                IExtensionConfig pExtConfig = (IExtensionConfig)pExtMgr.FindExtension(sAUID);
                pExtConfig.State = esriExtensionState.esriESEnabled;
                return (pExtConfig.State == esriExtensionState.esriESEnabled);
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        //传入一个SDE服务配置,打开其连接到的SDE数据库
        private IWorkspace GetSDEWorkspace(SDEServiceInfo CurSdeServiceInfo)
        {
            // Opens a connection from every value in the given service info, including its own
            // VERSION and the server name as configured, and returns null after logging when Open
            // throws.
            try
            {
                IWorkspaceFactory pSdeWorkspaceFactory = new SdeWorkspaceFactoryClass();
                IPropertySet pAOPropSet = new PropertySetClass();
                pAOPropSet.SetProperty("SERVER", CurSdeServiceInfo.SdeServiceServer);
                pAOPropSet.SetProperty("INSTANCE", CurSdeServiceInfo.SdeInstance);
                pAOPropSet.SetProperty("DATABASE", CurSdeServiceInfo.SdeDBConnInfo.InitialCatalog);
                pAOPropSet.SetProperty("USER", CurSdeServiceInfo.SdeUserID);
                pAOPropSet.SetProperty("PASSWORD", CurSdeServiceInfo.SdePassword);
                pAOPropSet.SetProperty("VERSION", CurSdeServiceInfo.SdeVersion);
                pAOPropSet.SetProperty("PORT", CurSdeServiceInfo.SdePort.ToString());

                // The 0 is the window handle for a connection dialog; none is given.
                IWorkspace pSDEWorkspace = pSdeWorkspaceFactory.Open(pAOPropSet, 0);
                pAOPropSet = null;
                return pSDEWorkspace;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        //获取服务器的名称(B/S分部式)
        public static string GetSdeServerName(string SdeServiceNameOrIP)
        {
            // Replaces an IP address that belongs to this machine with the machine name and
            // returns any other input unchanged. A host name fails TryParse and comes back as it
            // is, as does an address not found among the machine's own addresses, or the input
            // when the DNS lookup throws.
            try
            {
                //解析域名
                IPAddress pIPAddress = null;
                if (IPAddress.TryParse(SdeServiceNameOrIP, out pIPAddress))
                {
                    IPAddress[] localaddrs = Dns.GetHostAddresses(System.Environment.MachineName);
                    foreach (IPAddress ip in localaddrs)
                    {
                        // Both sides are upper-cased, so IPv6 text written in a different letter
                        // case still matches.
                        if (SdeServiceNameOrIP.ToUpper() == ip.ToString().ToUpper())
                            return System.Environment.MachineName;
                    }
                    return SdeServiceNameOrIP;
                }

                return SdeServiceNameOrIP;

            }
            catch (Exception)
            {
                return SdeServiceNameOrIP;
            }
        }

        //得到一个默认的SDE工作空间(主要分部署使用,打开SDE的DEFAULT版本)
        private IWorkspace GetDefaultWorkspace()
        {
            // Connects to the configured database at the owner.DEFAULT version, passing the server
            // name through GetSdeServerName so that a local address becomes the machine name. PORT
            // is passed here as the raw config value, whereas GetSDEWorkspace passes it as a
            // string.
            try
            {
                SDEServiceInfo CurSdeServiceInfo = MSRPBaseConfig.Instance.SdeServiceInfo;
                string SdeServiceServer = GetSdeServerName(CurSdeServiceInfo.SdeServiceServer);
                //短版本名称
                string ShortVersionName = CurSdeServiceInfo.SdeLayerOwner + "." + CSDEDefaultVersionShortName;


                IPropertySet pAOPropSet = new PropertySetClass();
                pAOPropSet.SetProperty("SERVER", SdeServiceServer);
                pAOPropSet.SetProperty("INSTANCE", CurSdeServiceInfo.SdeInstance);
                pAOPropSet.SetProperty("DATABASE", CurSdeServiceInfo.SdeDBConnInfo.InitialCatalog);
                pAOPropSet.SetProperty("PORT", CurSdeServiceInfo.SdePort);
                pAOPropSet.SetProperty("USER", CurSdeServiceInfo.SdeUserID);
                pAOPropSet.SetProperty("PASSWORD", CurSdeServiceInfo.SdePassword);
                pAOPropSet.SetProperty("VERSION", ShortVersionName);

                IWorkspaceFactory pSdeWorkspaceFactory = new SdeWorkspaceFactoryClass();
                // If Open throws, null is returned after logging; GetVersionedWorkspace then fails
                // on the null and also returns null, and LoadMemoryMap reports the workspace
                // error.
                IWorkspace pSDEWorkspace = pSdeWorkspaceFactory.Open(pAOPropSet, 0);

                return pSDEWorkspace;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        //根据一个SDE默认工作空间指定名称等方式得到工作空间
        private IWorkspace GetVersionedWorkspace(IWorkspace pDefaultWorkspace, string VersionShortName, string VersionOwner, bool DeleteOld)
        {
            // Looks for the version OWNER.SHORTNAME in the given versioned workspace. It either
            // returns that version (DeleteOld false) or removes it and creates a fresh public
            // child of the default version with the same short name. Example with owner sde and
            // short name MSRPServer: VersionFullName is SDE.MSRPSERVER, and the new version is
            // created as MSRPSERVER with the description MSRPServer.
            try
            {
                //得到版本全称
                string VersionFullName = VersionOwner.ToUpper() + "." + VersionShortName.ToUpper();

                IVersionedWorkspace pVersionedWS = (IVersionedWorkspace)pDefaultWorkspace;
                m_pDefaultWorkspace = pDefaultWorkspace;
                // The default version is read before any deletion because it is the parent that
                // the new version is created from.
                IVersion pVer = pVersionedWS.DefaultVersion;

                IVersion pVersion = null;
                IEnumVersionInfo pEnumVersionInfo = pVersionedWS.Versions;
                IVersionInfo pVersionInfo = pEnumVersionInfo.Next();

                //循环得到版本
                while (pVersionInfo != null)
                {
                    // Names are compared upper-cased, so a stored name in any case matches, and
                    // the scan stops at the first hit.
                    if (pVersionInfo.VersionName.ToUpper() == VersionFullName)
                    {
                        pVersion = pVersionedWS.FindVersion(VersionFullName.ToUpper());
                        break;
                    }
                    pVersionInfo = pEnumVersionInfo.Next();
                }

                //是否存在过这个版本
                if (pVersion != null)
                {
                    //是否删除指定的已存在版本
                    if (DeleteOld)
                    {
                        {
                            //判断此版本是否可以被删除？
                            IVersionEdit pVersionEdit = (IVersionEdit)pVersion;
                            // If at least one lock entry exists, deletion goes straight to the
                            // stored procedure. Without locks, Delete is tried first and the
                            // procedure is the fallback when it throws.
                            IEnumLockInfo pEnumLock = pVersion.VersionLocks;
                            ILockInfo pLockInfo = pEnumLock.Next();
                            if (pLockInfo != null)
                            {
                                // Creation below goes ahead whatever DeleteSdeVersionBySQL
                                // returns.
                                DeleteSdeVersionBySQL(VersionOwner, VersionShortName);
                                pVersion = null;
                            }
                            else
                            {
                                //删除已存在版本(早前易发生删除失败，多次删除失败才会出现)
                                try
                                {
                                    pVersion.Delete();
                                }
                                catch (Exception)
                                {
                                    DeleteSdeVersionBySQL(VersionOwner, VersionShortName);
                                    pVersion = null;
                                }
                            }
                        }

                    }
                    else
                    {
                        //返回已存在版本
                        return (IWorkspace)pVersion;
                    }
                }

                //根据一个版本创建一个名称为VersionName的新的版本
                pVersion = pVer.CreateVersion(VersionShortName.ToUpper());
                // The version is created from the default version, so each new edit version
                // branches from DEFAULT. Its name is upper-cased while the description keeps the
                // case it was given.
                pVersion.Description = VersionShortName;
                // Public access lets other connections read and edit the version.
                pVersion.Access = esriVersionAccess.esriVersionAccessPublic;
                return (IWorkspace)pVersion;
            }
            catch (Exception ex)
            {
                // The wrapped exception adds the short name to the message and keeps the original
                // exception as InnerException.
                Exception myex = new Exception("根据一个版本名称取得名为\"" + VersionShortName + "\"的SDE工作空间发生错误:" + ex.Message, ex);
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(myex);
                return null;
            }
        }

        //检查和删除没有使用被锁定的SDE版本
        private bool DeleteSdeVersionBySQL(string VersionOwner, string VersionShortName)
        {
            // Runs a stored procedure in the database named by the SDE connection's initial
            // catalog, qualified by the layer owner, and passes owner and short name as
            // parameters, sending null as DBNull. Example: catalog gisdb and owner sde give
            // EXECUTE gisdb.sde.SDE_versions_def_delete @VersionOwner,@VersionShortName.
            try
            {
                // The using block disposes the connection even when the command throws.
                using (SqlConnection pSqlConnection = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    //SDE的存储过程名称
                    string strProcedureName = MSRPBaseConfig.Instance.SdeDBConnInfo.InitialCatalog + "." + MSRPBaseConfig.Instance.SdeServiceInfo.SdeLayerOwner + ".SDE_versions_def_delete @VersionOwner,@VersionShortName";
                    string strSQLString = "EXECUTE " + strProcedureName;
                    SqlCommand pSqlCommand = new SqlCommand(strSQLString, pSqlConnection);
                    pSqlCommand.Parameters.AddWithValue("@VersionOwner", (object)VersionOwner ?? DBNull.Value);
                    pSqlCommand.Parameters.AddWithValue("@VersionShortName", (object)VersionShortName ?? DBNull.Value);
                    pSqlConnection.Open();

                    //存储过程返回删除的记录(0为没有删除记录)
                    int recordsAffected = pSqlCommand.ExecuteNonQuery();
                    pSqlConnection.Close();

                    // True only when ExecuteNonQuery reports zero affected rows; any exception,
                    // including a failed connection, gives false without logging.
                    return recordsAffected == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        //逐一加载SDE中的数据到内存地图
        private bool LoadFeatureLayerToMap(IMap pMap, NameValueCollection CollLayerName)
        {
            // Walks every feature dataset in the edit workspace. For each entry whose value equals
            // the dataset's BrowseName, ignoring case, it opens the class named by the entry's key
            // inside that dataset and adds a layer named after the class alias. Layers therefore
            // follow dataset enumeration order, one dataset can yield several layers, and feature
            // classes outside feature datasets are never reached.
            string strClassName;
            try
            {
                IEnumDataset pEnuDataset = m_pEditWorkSpace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                IFeatureClassContainer pFeaClassCon = null;
                IFeatureClass pFeaClass = null;
                IFeatureLayer pFeaLayer = null;

                IDataset pDataset = pEnuDataset.Next();
                while (pDataset != null)
                {
                    pFeaClassCon = (IFeatureClassContainer)pDataset;
                    //处理每个要导入的图层,我将要就图层名和图层别名显示在图层控制中，但是要保存图层名，以便打开时用
                    string pPubLayerName = pDataset.BrowseName;
                    for (int i = 0; i < CollLayerName.Count; i++)
                    {
                        string pCurLayerName = CollLayerName.Get(i);
                        // NameValueCollection.Get joins all values of a key with commas, so a key
                        // added twice with the same dataset name returns "DS,DS" and matches no
                        // dataset.
                        if (pCurLayerName.ToUpper() == pPubLayerName.ToUpper())
                        {
                            strClassName = CollLayerName.GetKey(i);
                            pFeaLayer = new FeatureLayerClass();
                            // If the dataset has no class with that name, the null result makes
                            // the AliasName read throw. The catch logs it and the whole load
                            // returns false, leaving the layers added so far in the map.
                            pFeaClass = pFeaClassCon.get_ClassByName(strClassName);
                            pFeaLayer.FeatureClass = pFeaClass;
                            pFeaLayer.Name = pFeaClass.AliasName;
                            pMap.AddLayer(pFeaLayer);
                        }
                    }
                    pDataset = pEnuDataset.Next();
                }

                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        //逐一加载SDE中的影像数据到地图
        private bool LoadRasterLayerToMap(IMap pMap, NameValueCollection CollLayerName)
        {
            // Checks every dataset of any type in the edit workspace and keeps the raster
            // datasets. For each one it adds a layer for the first key equal to the dataset name,
            // ignoring case; the collection's values are never read. The layer takes the dataset
            // name, which is what GetLayerByName compares for raster layers.
            try
            {

                IRaster pRaster;        // 申明Raster对象
                IRasterDataset pRasterDataset;  // 定义RasterDataset对象
                IEnumDataset pEnumDataset;  // 申明EnumDataset对象

                // 获取EnumDataset
                pEnumDataset = m_pEditWorkSpace.get_Datasets(esriDatasetType.esriDTAny);  // 获取EnumDataset对象

                IDataset pDataset;      // 申明Dataset对象
                pDataset = pEnumDataset.Next();
                while (pDataset != null)		// 循环枚举EnumDataset对象
                {
                    if (pDataset is IRasterDataset)
                    {
                        pRasterDataset = (IRasterDataset)pDataset;  // 获取RasterDataset对象
                        for (int i = 0; i < CollLayerName.Count; i++)
                        {
                            string strRasterName = CollLayerName.GetKey(i);
                            if (pDataset.Name.ToUpper() == strRasterName.ToUpper())
                            {
                                IRasterLayer pRasterlyr;

                                pRasterlyr = new RasterLayerClass();
                                pRasterlyr.CreateFromDataset(pRasterDataset);
                                pRasterlyr.Name = pDataset.Name;
                                pMap.AddLayer(pRasterlyr);
                                // The break stops after one match, so a dataset is added only once
                                // even when two keys match it.
                                break;
                            }
                        }
                    }

                    pDataset = pEnumDataset.Next();
                }
                pEnumDataset = null;		// 释放EumDataset对象

                return true;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return false;
            }
        }

        //由数据字典得到需要发布的矢量图层数组(LayerCustomName与分公司层名称值一致才有效)
        private NameValueCollection GetNeedFeatureLayerNameArray()
        {
            // Builds the vector list from fixed rules: three mine-wide layers, then six per coal
            // seam from ZipClassName.CurMineCoalSeamInfo. Each key is a layer full name, and its
            // value is the name GetFullFeatDatasetName returns for it. Example: two seams give 3 +
            // 2 × 6 = 15 Add calls.
            try
            {
                NameValueCollection CollNeedFeatureLayerName = new NameValueCollection();

                //公共

                #region 综合面
                string pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.综合面, EnumGeometryType.线);
                string pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                #endregion

                #region 钻孔面
                pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.钻孔面, EnumGeometryType.线);
                pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                #endregion

                #region 井筒面
                pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.井筒面, EnumGeometryType.点);
                pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                #endregion

                //针对性

                #region 各个有效煤层

                CoalSeamInfo[] pAllCoalSeamInfo = ZipClassName.CurMineCoalSeamInfo;  //取出全部煤层名称

                // An empty seam array leaves only the three common entries, while a null array
                // throws in foreach and the method returns null after logging.
                foreach (CoalSeamInfo pItemInfo in pAllCoalSeamInfo)
                {
                    string pCoalSeamCode = pItemInfo.CoalSeamCode;

                    #region 煤层分布面
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.煤层分布面, pCoalSeamCode, EnumGeometryType.面);
                    pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                    CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                    #endregion

                    #region 煤层开采实际面
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.煤层开采实际面, pCoalSeamCode, EnumGeometryType.面);
                    pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                    CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                    #endregion

                    #region 岩层面
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.煤层岩层面, pCoalSeamCode, EnumGeometryType.点);
                    pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                    CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                    #endregion

                    #region 煤柱面
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.煤柱面, pCoalSeamCode, EnumGeometryType.线);
                    pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                    CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                    #endregion

                    #region 断层面
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.断层面, pCoalSeamCode, EnumGeometryType.面);
                    pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                    CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                    #endregion

                    #region 火烧区
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.火烧区, pCoalSeamCode, EnumGeometryType.面);
                    pDSName = ZipClassName.GetFullFeatDatasetName(pPubLayerName);
                    CollNeedFeatureLayerName.Add(pPubLayerName, pDSName);
                    #endregion
                }
                #endregion

                return CollNeedFeatureLayerName;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        //由数据字典得到需要发布的矢量图层数组(从数据字典中读取所有需要发布图层-智能化)
        private NameValueCollection GetNeedFeatureLayerNameArrayByDB()
        {
            // Reads the dictionary table named by GetLayerFullName(服务器发布矿井有效图层) for rows with
            // IsServerLoad = 1. A row with IsPublic 1 gives one mine-wide entry, a row with
            // IsPublic 0 gives one entry per coal seam, and any other value gives none. The layer
            // name comes from parsing LayerCustomName into EnumLayerName, ignoring case.
            try
            {
                NameValueCollection CollNeedFeatureLayerName = new NameValueCollection();
                string strPubLayerName = string.Empty;
                string strDSName = string.Empty;
                string strLayerCustomName = string.Empty;
                EnumGeometryType enuLayerType = EnumGeometryType.无;
                Type typeLayerName = typeof(EnumLayerName);

                EnumLayerName enuLayerName = EnumLayerName.开采区域面;

                //各个分公司都有的默认值
                strPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.服务器发布矿井有效图层);

                //连接数据源
                using (SqlConnection pSqlConnection = new SqlConnection(MSRPBaseConfig.Instance.MSRPSdeDBConnString))
                {
                    //在这里查询矿级图层图层字典是否发布、是否可见
                    string strSQLString = "SELECT LayerCustomName,IsPublic,LayerType FROM " + strPubLayerName + " WHERE IsServerLoad=1";

                    // The query runs over MSRPSdeDBConnString, the same connection
                    // DeleteSdeVersionBySQL opens.
                    SqlCommand pSqlCommand = new SqlCommand(strSQLString, pSqlConnection);
                    pSqlConnection.Open();
                    // The reader moves forward once, and both IsPublic branches read only columns
                    // of the current row.
                    SqlDataReader pReader = pSqlCommand.ExecuteReader();
                    while (pReader.Read())
                    {
                        object objIsPublic = pReader["IsPublic"];
                        // A NULL IsPublic makes Convert.ToInt16 throw, which sends the whole
                        // method to the catch and discards every row read so far.
                        if (System.Convert.ToInt16(objIsPublic) == 1)
                        {
                            object objName = pReader["LayerCustomName"];
                            if (!Convert.IsDBNull(objName))
                            {
                                strLayerCustomName = Convert.ToString(objName);
                                // Enum.Parse throws for a name that is not an EnumLayerName
                                // member, which likewise ends the method with null.
                                enuLayerName = (EnumLayerName)Enum.Parse(typeLayerName, strLayerCustomName, true);
                                object objLayerType = pReader["LayerType"];
                                // Codes 1, 3 and 4 select 点, 线 and 面. Any other code leaves
                                // enuLayerType as an earlier row set it, or 无 if no row has set it
                                // yet.
                                if (System.Convert.ToInt32(objLayerType) == 1)
                                    enuLayerType = EnumGeometryType.点;
                                if (System.Convert.ToInt32(objLayerType) == 3)
                                    enuLayerType = EnumGeometryType.线;
                                if (System.Convert.ToInt32(objLayerType) == 4)
                                    enuLayerType = EnumGeometryType.面;

                                strPubLayerName = ZipClassName.GetLayerFullName(enuLayerName, enuLayerType);
                                strDSName = ZipClassName.GetFullFeatDatasetName(strPubLayerName);
                                CollNeedFeatureLayerName.Add(strPubLayerName, strDSName);
                            }
                        }
                        //作用于各煤层的图层
                        if (System.Convert.ToInt16(objIsPublic) == 0)
                        {
                            //针对性
                            CoalSeamInfo[] pAllCoalSeamInfo = ZipClassName.CurMineCoalSeamInfo;  //取出全部煤层名称

                            // For a seam-specific row, the same LayerCustomName and LayerType are
                            // read again for each seam, and only the seam code changes between
                            // names. Example: two seams yield two entries from one row.
                            foreach (CoalSeamInfo pItemInfo in pAllCoalSeamInfo)
                            {
                                string strCoalSeamCode = pItemInfo.CoalSeamCode;
                                object objName = pReader["LayerCustomName"];
                                if (!Convert.IsDBNull(objName))
                                {
                                    strLayerCustomName = Convert.ToString(objName);
                                    enuLayerName = (EnumLayerName)Enum.Parse(typeLayerName, strLayerCustomName, true);
                                    object objLayerType = pReader["LayerType"];
                                    if (System.Convert.ToInt32(objLayerType) == 1)
                                        enuLayerType = EnumGeometryType.点;
                                    if (System.Convert.ToInt32(objLayerType) == 3)
                                        enuLayerType = EnumGeometryType.线;
                                    if (System.Convert.ToInt32(objLayerType) == 4)
                                        enuLayerType = EnumGeometryType.面;

                                    strPubLayerName = ZipClassName.GetLayerFullName(enuLayerName, strCoalSeamCode, enuLayerType);
                                    strDSName = ZipClassName.GetFullFeatDatasetName(strPubLayerName);
                                    // If two rows resolve to the same full name, Add appends to
                                    // the existing key rather than creating a new entry.
                                    CollNeedFeatureLayerName.Add(strPubLayerName, strDSName);
                                }
                            }
                        }
                    }
                }
                return CollNeedFeatureLayerName;
            }
            catch (Exception ex)
            {
                // Any failure here is logged and returns null. The constructor stores the null,
                // and LoadMemoryMap then loads no vector layers.
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        //由数据字典得到需要发布的影像图层数组
        private NameValueCollection GetNeedRasterLayerNameArray()
        {
            // Keys are raster dataset names and values are empty. The 遥感影像数据 name is added before
            // the loop and again for each seam, but Add with an existing key appends a value
            // instead of inserting, so it remains one key. Example: with two seams the collection
            // holds that key once, plus three names per seam where those names differ.
            try
            {
                NameValueCollection CollNeedRasterLayerName = new NameValueCollection();

                string pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.遥感影像数据, EnumGeometryType.无);
                CollNeedRasterLayerName.Add(pPubLayerName, "");

                //针对性
                CoalSeamInfo[] pAllCoalSeamInfo = ZipClassName.CurMineCoalSeamInfo;  //取出全部煤层名称
                foreach (CoalSeamInfo pItemInfo in pAllCoalSeamInfo)
                {
                    string pCoalSeamCode = pItemInfo.CoalSeamCode;
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.矿井量测数据, pCoalSeamCode, EnumGeometryType.无);
                    CollNeedRasterLayerName.Add(pPubLayerName, "");

                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.瓦斯量测数据, pCoalSeamCode, EnumGeometryType.无);
                    CollNeedRasterLayerName.Add(pPubLayerName, "");
                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.时间量测数据, pCoalSeamCode, EnumGeometryType.无);
                    CollNeedRasterLayerName.Add(pPubLayerName, "");

                    pPubLayerName = ZipClassName.GetLayerFullName(EnumLayerName.遥感影像数据, EnumGeometryType.无);
                    CollNeedRasterLayerName.Add(pPubLayerName, "");
                }

                return CollNeedRasterLayerName;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        //根据名称得到实际图层
        public static ILayer GetLayerByName(IMap pMap, string strLayerName, bool bByAlias)
        {
            // Scans the map's layers by index and returns the first match, ignoring case. With
            // bByAlias true, a feature layer matches on its feature class alias; with false, any
            // layer that is also an IDataset matches on BrowseName. TIN and raster layers also
            // match on the layer name in either mode. A null map or name, no match, or an
            // exception gives null.
            try
            {
                ILayer pOutputLayer = null;
                if (pMap == null || strLayerName == null) return null;

                for (int i = 0; i < pMap.LayerCount; i++)
                {
                    pOutputLayer = pMap.get_Layer(i);
                    if (bByAlias)
                    {
                        if (pOutputLayer is IFeatureLayer)
                        {
                            //要素图层
                            IFeatureLayer pFL = (IFeatureLayer)pOutputLayer;
                            IFeatureClass pFC = pFL.FeatureClass;

                            // A feature layer without a feature class leaves pFC null and makes
                            // this read throw; the catch logs it and returns null without checking
                            // later layers.
                            if (pFC.AliasName.ToUpper() == strLayerName.ToUpper())
                                return pOutputLayer;
                        }
                    }
                    else
                    {
                        if (pOutputLayer is IDataset)
                        {
                            IDataset pDS = (IDataset)pOutputLayer;
                            if (pDS.BrowseName.ToUpper() == strLayerName.ToUpper())
                                return pOutputLayer;
                        }
                    }
                    // These checks run after the mode-specific one, so a raster layer added by
                    // LoadRasterLayerToMap, named after its dataset, is found by that name even in
                    // alias mode.
                    if (pOutputLayer is ITinLayer)                     //判断当前图层是否是不规则三角图层
                    {
                        if (pOutputLayer.Name.ToUpper() == strLayerName.ToUpper())
                            return pOutputLayer;
                    }
                    if (pOutputLayer is IRasterLayer)                  //判断当前图层是否是影像图层
                    {
                        if (pOutputLayer.Name.ToUpper() == strLayerName.ToUpper())
                            return pOutputLayer;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(ex);
                return null;
            }
        }

        #endregion

    }
}
