using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.SystemConfig;
using Stubs;
using Xunit;

// Remoting channels, the event log and the map entity are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVOTEC.MSRP.ServerCommon.Tests
{
    internal static class TestSupport
    {
        public const string Database = "MSRPSDE";
        public static readonly string[] FieldNames = { "OBJECTID", "SHAPE", "NAME", "NOTE", "SHAPE.LEN" };

        private static SqlServerStandIn s_Sql;

        public static string Setting(string Key)
        {
            return ConfigurationManager.AppSettings[Key];
        }

        // The entries that Action writes to the service's event log.
        public static List<EventLogEntry> NewEventLogEntries(Action Action)
        {
            GC.KeepAlive(MSRPDiagnostics.Instance); // creates the log
            EventLog log = new EventLog("MSRP数据服务");
            int before = log.Entries.Count;
            Action();
            return new EventLog("MSRP数据服务").Entries.Cast<EventLogEntry>().Skip(before).ToList();
        }

        // A geodatabase with a mine-wide point layer, a polygon layer for each coal seam and a raster.
        public static InMemoryGeodatabase CreateGeodatabase()
        {
            InMemoryGeodatabase database = InMemoryGeodatabase.Create(Database, "SDE");
            AddFeatureClass(database.DefaultVersion, "SDE.L03", "SDE.L03_P", "井筒");
            AddFeatureClass(database.DefaultVersion, "SDE.L09_2", "SDE.L09_2_A", "断层2");
            AddFeatureClass(database.DefaultVersion, "SDE.L09_3", "SDE.L09_3_A", "断层3");
            database.DefaultVersion.Datasets.Add(new MemRasterDataset("SDE.L11"));
            return database;
        }

        public static MemFeatureClass AddFeatureClass(MemVersion Version, string DatasetName, string ClassName, string AliasName)
        {
            MemFeatureDataset dataset = new MemFeatureDataset(DatasetName);
            MemFeatureClass featureClass = new MemFeatureClass(ClassName, AliasName, FieldNames);
            dataset.Classes.Add(featureClass);
            Version.Datasets.Add(dataset);
            return featureClass;
        }

        public static PointClass Point(double X, double Y)
        {
            return new PointClass { X = X, Y = Y };
        }

        // The SQL Server stand-in at the port of the configured connection string, started once.
        public static SqlServerStandIn Sql
        {
            get { return s_Sql ?? (s_Sql = new SqlServerStandIn(MSRPBaseConfig.Instance.MSRPSdeDBConnString)); }
        }
    }
}
