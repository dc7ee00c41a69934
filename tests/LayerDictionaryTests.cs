using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Xunit;
using static IXVOTEC.MSRP.ServerCommon.Tests.TestSupport;

namespace IXVOTEC.MSRP.ServerCommon.Tests
{
    public class LayerDictionaryTests
    {
        // The mine's layer dictionary, SDE.L15 (服务器发布矿井有效图层), in the SQL Server stand-in.
        private static void SetDictionary(params object[][] Rows)
        {
            DataTable table = new DataTable();
            table.Columns.Add("LayerCustomName", typeof(string));
            table.Columns.Add("IsPublic", typeof(int));
            table.Columns.Add("LayerType", typeof(int));
            table.Columns.Add("IsServerLoad", typeof(int));
            foreach (object[] row in Rows) table.Rows.Add(row);
            lock (Sql.Tables) Sql.Tables["SDE.L15"] = table;
        }

        [Fact]
        public void DictionaryGivesPublicAndPerSeamLayersThatLoad()
        {
            CreateGeodatabase();
            // Columns are LayerCustomName, IsPublic, LayerType, IsServerLoad: 煤柱面 has IsServerLoad
            // 0 and the last row has no name, and neither is expected to leave an entry.
            SetDictionary(new object[] { "井筒面", 1, 1, 1 }, new object[] { "断层面", 0, 4, 1 }, new object[] { "煤柱面", 1, 3, 0 }, new object[] { null, 1, 3, 1 });

            ServerMapEntity entity = new ServerMapEntity("G01", "M01");

            // The public 井筒面 gives one class, SDE.L03_P, while the non-public 断层面 gives one class
            // per seam, _2 and _3; each class maps to its dataset name without the _P or _A
            // suffix.
            Assert.Equal(new[] { "SDE.L03_P", "SDE.L09_2_A", "SDE.L09_3_A" }, entity.NeedFeatureLayerName.AllKeys);
            Assert.Equal(new[] { "SDE.L03", "SDE.L09_2", "SDE.L09_3" }, entity.NeedFeatureLayerName.AllKeys.Select(k => entity.NeedFeatureLayerName[k]));
            Assert.Equal(new[] { "SDE.L11", "SDE.L12_2", "SDE.L13_2", "SDE.L14_2", "SDE.L12_3", "SDE.L13_3", "SDE.L14_3" }, entity.NeedRasterLayerName.AllKeys);
            Assert.True(entity.LoadMemoryMap());
            Assert.Equal(4, entity.MemoryMap.LayerCount);
        }

        [Fact]
        public void AnUnknownLayerNameLeavesNoFeatureLayersAndLoadingGoesOn()
        {
            CreateGeodatabase();
            SetDictionary(new object[] { "井筒面", 1, 1, 1 }, new object[] { "没有的图层", 1, 1, 1 });

            ServerMapEntity entity = null;
            var entries = NewEventLogEntries(() => entity = new ServerMapEntity("G01", "M01"));

            // One unknown name discards the whole feature list, which is null rather than shorter;
            // an error naming the layer is logged, and the map still loads one layer.
            Assert.Null(entity.NeedFeatureLayerName);
            Assert.Contains(entries, e => e.EntryType == EventLogEntryType.Error && e.Message.Contains("没有的图层"));
            Assert.True(entity.LoadMemoryMap());
            Assert.Equal(1, entity.MemoryMap.LayerCount);
        }

        [Fact]
        public void ALockedOldVersionIsDeletedThroughTheProcedure()
        {
            InMemoryGeodatabase database = CreateGeodatabase();
            // An empty dictionary keeps the test to the version handling.
            SetDictionary();
            MemVersion old = (MemVersion)database.DefaultVersion.CreateVersion("MSRPSERVER");
            old.Locks.Add(new MemLockInfo());

            Assert.True(new ServerMapEntity("G01", "M01").LoadMemoryMap());

            MemVersion current = database.Versions.Single(v => v.Name == "SDE.MSRPSERVER");
            Assert.NotSame(old, current);
            // A different object with no locks shows that the old version was removed and a fresh
            // one created under the same name.
            Assert.Empty(current.Locks);
        }
    }
}
