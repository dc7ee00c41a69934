/*
 * Sets up host data, starts a server and then calls that server as a client from the same process.
 * It registers an in-memory geodatabase that holds a 井筒面 point class, one 断层面 polygon class per
 * configured coal seam and a raster dataset. It also stores a layer table under the owner.L15
 * name. A ServerMapEntity then loads its map and prints each layer. Next it registers channels
 * from the ServerChannels section and publishes MapService. Last, it gets a client channel and
 * calls LayerCount through a TCP proxy built from the section's TCP port and the object ID in
 * appSettings.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Runtime.Remoting;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.MSRP.ServerCommon;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;
using Stubs;

namespace IXVOTEC.MSRP.Example
{
    // A remote object that tells a client how many layers the server's map holds.
    public class MapService : MarshalByRefObject
    {
        /// <summary>
        /// Reads the static ServerMapEntity.Instance, not the local entity that Main builds, so the
        /// count it reports depends on what that instance holds.
        /// </summary>
        public int LayerCount()
        {
            return ServerMapEntity.Instance.MemoryMap.LayerCount;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // The host's part: the stand-in geodatabase with its layers, and the layer dictionary in the
            // SQL Server stand-in.
            SDEServiceInfo sde = MSRPBaseConfig.Instance.SdeServiceInfo;
            // The database is filed under the connection string's InitialCatalog, and its default
            // version is named <SdeLayerOwner>.DEFAULT. Every layer name built below also starts
            // with that owner.
            InMemoryGeodatabase database = InMemoryGeodatabase.Create(sde.SdeDBConnInfo.InitialCatalog, sde.SdeLayerOwner);
            // With owner SDE, 井筒面 has the value 3 and 点 adds "_P", which gives the class SDE.L03_P
            // inside the dataset SDE.L03.
            AddFeatureClass(database, ZipClassName.GetLayerFullName(EnumLayerName.井筒面, EnumGeometryType.点), "井筒");
            // One class is added per code in CoalSeamCodes. With owner SDE and seam code 2, 断层面
            // (9) gives SDE.L09_2_A, the name looked up further down.
            foreach (CoalSeamInfo seam in ZipClassName.CurMineCoalSeamInfo)
                AddFeatureClass(database, ZipClassName.GetLayerFullName(EnumLayerName.断层面, seam.CoalSeamCode, EnumGeometryType.面), "断层" + seam.CoalSeamCode);
            // The raster dataset (L11) goes straight into the default version rather than into a
            // feature dataset.
            database.DefaultVersion.Datasets.Add(new MemRasterDataset(ZipClassName.GetLayerFullName(EnumLayerName.遥感影像数据)));

            SqlServerStandIn sql = new SqlServerStandIn(MSRPBaseConfig.Instance.MSRPSdeDBConnString);
            DataTable dictionary = new DataTable();
            dictionary.Columns.Add("LayerCustomName", typeof(string));
            foreach (string column in new[] { "IsPublic", "LayerType", "IsServerLoad" }) dictionary.Columns.Add(column, typeof(int));
            dictionary.Rows.Add("井筒面", 1, 1, 1);
            dictionary.Rows.Add("断层面", 0, 4, 1);
            // The table is stored under the 服务器发布矿井有效图层 full name (owner.L15). Each
            // LayerCustomName is an EnumLayerName member name, and only the two kinds added above
            // as feature classes appear.
            sql.Tables[ZipClassName.GetLayerFullName(EnumLayerName.服务器发布矿井有效图层)] = dictionary;

            // The server: its map from the dictionary, its channels, and one published object.
            ServerMapEntity entity = new ServerMapEntity("G01", "M01");
            Console.WriteLine("LoadMemoryMap: " + entity.LoadMemoryMap() + ", IsFinished: " + entity.IsFinished);
            for (int i = 0; i < entity.MemoryMap.LayerCount; i++)
                Console.WriteLine("  layer: " + entity.MemoryMap.get_Layer(i).Name);
            // The lookup prints "null" when no layer of that name was loaded.
            ILayer layer = entity.GetLayerByName("SDE.L09_2_A", false);
            Console.WriteLine("GetLayerByName(SDE.L09_2_A): " + (layer == null ? "null" : layer.Name));

            // The section's "TCP" entry is used again below as the server's port in the proxy URI.
            NameValueCollection channels = (NameValueCollection)ConfigurationManager.GetSection("ServerChannels");
            Console.WriteLine("RegisterServerChannel: " + ServerCommonUtil.RegisterServerChannel("MSRPExample", channels));
            // Singleton mode means one MapService object answers every remote call.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(MapService), "MapService", WellKnownObjectMode.Singleton);

            // A client: its channel, the remote object, and what it knows of itself and the server.
            int clientPort;
            string clientChannel;
            // Asks for a TCP client channel starting from port 21000; the port and channel name
            // actually used come back through the out parameters.
            Console.WriteLine("RegisterClientChannel: " + ServerCommonUtil.RegisterClientChannel("Example", 1, "TCP", 21000, out clientPort, out clientChannel) + ", port " + clientPort);
            // The ID is read from appSettings key "G01.M01.MapService". If that key is absent the
            // ID is "", and the URI below ends at the slash.
            ServerObjectInfo server = ClientSupport.GetRemotingServerInfo("G01", "M01", "MapService");
            // Activator.GetObject only builds a proxy; the first network round trip happens at the
            // LayerCount call.
            MapService remote = (MapService)Activator.GetObject(typeof(MapService), "tcp://127.0.0.1:" + channels["TCP"] + "/" + server.ServerObjectID);
            Console.WriteLine("Remote LayerCount over TCP: " + remote.LayerCount());

            string machineName, machineIP;
            ClientSupport.GetClientMachineInfo(out machineName, out machineIP);
            Console.WriteLine("Client machine: " + machineName + " " + machineIP);
            Console.WriteLine("Server object G01.M01.MapService: " + server.ServerObjectID);
        }

        // A feature dataset named as the layer without its geometry suffix, holding that layer's class.
        private static void AddFeatureClass(InMemoryGeodatabase Database, string ClassName, string AliasName)
        {
            // The dataset name drops the geometry suffix, so SDE.L03_P is placed in SDE.L03.
            MemFeatureDataset dataset = new MemFeatureDataset(ZipClassName.GetFullFeatDatasetName(ClassName));
            // The class gets the fields OBJECTID, SHAPE and NAME and no features.
            dataset.Classes.Add(new MemFeatureClass(ClassName, AliasName, "OBJECTID", "SHAPE", "NAME"));
            Database.DefaultVersion.Datasets.Add(dataset);
        }
    }
}
