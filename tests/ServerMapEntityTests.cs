using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.MSRP.SystemConfig;
using Xunit;
using static IXVOTEC.MSRP.ServerCommon.Tests.TestSupport;

namespace IXVOTEC.MSRP.ServerCommon.Tests
{
    public class ServerMapEntityTests
    {
        private static ServerMapEntity NewEntity(params string[] ClassAndDatasetNames)
        {
            NameValueCollection features = new NameValueCollection();
            // Arguments alternate class name, then dataset name; ("SDE.L03_P", "SDE.L03") adds one
            // pair, and an odd count throws at i + 1.
            for (int i = 0; i < ClassAndDatasetNames.Length; i += 2) features.Add(ClassAndDatasetNames[i], ClassAndDatasetNames[i + 1]);
            return new ServerMapEntity("G01", "M01", features, new NameValueCollection { { "SDE.L11", "" } });
        }

        [Fact]
        public void LoadMemoryMapReplacesTheOldVersionAndLoadsTheListedLayers()
        {
            InMemoryGeodatabase database = CreateGeodatabase();
            // An MSRPSERVER version already present is expected to be deleted and recreated as a
            // public child of the default version, which then becomes CurWorkSpace.
            MemVersion old = (MemVersion)database.DefaultVersion.CreateVersion("MSRPSERVER");
            ServerMapEntity entity = NewEntity("SDE.L03_P", "SDE.L03", "SDE.L09_2_A", "SDE.L09_2", "SDE.L09_3_A", "SDE.L09_3");
            // Before the map is loaded, a lookup gives null rather than throwing.
            Assert.Null(entity.GetLayerByName("井筒", true));

            Assert.True(entity.LoadMemoryMap());
            Assert.True(entity.IsFinished);
            Assert.Same(entity, ServerMapEntity.Instance);
            // The version is created as MSRPSERVER but listed with its owner, as SDE.MSRPSERVER.
            MemVersion current = database.Versions.Single(v => v.Name == "SDE.MSRPSERVER");
            Assert.NotSame(old, current);
            Assert.Same(database.DefaultVersion, current.Parent);
            Assert.Same(current, entity.CurWorkSpace);
            Assert.Equal(esriVersionAccess.esriVersionAccessPublic, current.Access);

            // Three feature layers plus the raster SDE.L11 make four.
            Assert.Equal(4, entity.MemoryMap.LayerCount);
            // With true, the lookup matches the layer's display name: an alias such as 断层3 for a
            // feature layer, or SDE.L11 for the raster. With false, as the next asserts show, 井筒
            // is found by its class name SDE.L03_P.
            IFeatureLayer byAlias = (IFeatureLayer)entity.GetLayerByName("断层3", true);
            Assert.Equal("断层3", byAlias.Name);
            // The layer's class is the one opened from the new version, not from the default
            // version.
            Assert.Same(current.OpenFeatureClass("SDE.L09_3_A"), byAlias.FeatureClass);
            Assert.Same(entity.GetLayerByName("SDE.L03_P", false), entity.GetLayerByName("井筒", true));
            Assert.IsAssignableFrom<IRasterLayer>(entity.GetLayerByName("SDE.L11", true));
            Assert.Null(entity.GetLayerByName("没有的图层", true));
        }

        [Fact]
        public void LoadMemoryMapFailsOnABadConnectionOrAMissingClass()
        {
            CreateGeodatabase();
            ServerMapEntity entity = NewEntity("SDE.L03_P", "SDE.L03");
            // The config is a shared singleton, so the catalog is restored in finally even if an
            // assert fails; otherwise every later test would open NOSUCHDB.
            MSRPBaseConfig.Instance.SdeDBConnInfo.InitialCatalog = "NOSUCHDB";
            try
            {
                var entries = NewEventLogEntries(() => Assert.False(entity.LoadMemoryMap()));
                Assert.Contains(entries, e => e.EntryType == EventLogEntryType.Error && e.Message.Contains("打开SDE工作空间错误"));
            }
            finally
            {
                MSRPBaseConfig.Instance.SdeDBConnInfo.InitialCatalog = Database;
            }
            Assert.False(entity.IsFinished);

            // A class name that is missing from the geodatabase fails the whole load, whereas an
            // unknown dictionary name only drops the feature list.
            Assert.False(NewEntity("SDE.L03_X", "SDE.L03").LoadMemoryMap());
        }

        [Fact]
        public void ReloadAndUpDateSdeMapLeaveTheWorkspaceSavedAndNotEditing()
        {
            CreateGeodatabase();
            ServerMapEntity entity = NewEntity("SDE.L03_P", "SDE.L03");
            // Reloading before any load gives false.
            Assert.False(entity.ReloadSdeMapLayer());
            Assert.True(entity.LoadMemoryMap());
            IWorkspaceEdit edit = (IWorkspaceEdit)entity.CurWorkSpace;

            // Each helper is called once with an edit session open and once without; both calls
            // must leave the workspace not editing, and reload must return true.
            edit.StartEditing(false);
            Assert.True(entity.ReloadSdeMapLayer());
            Assert.False(edit.IsBeingEdited());
            Assert.True(entity.ReloadSdeMapLayer());
            Assert.False(edit.IsBeingEdited());

            edit.StartEditing(false);
            ClientSupport.UpDateSdeMap(entity.CurWorkSpace);
            Assert.False(edit.IsBeingEdited());
            ClientSupport.UpDateSdeMap(entity.CurWorkSpace);
            Assert.False(edit.IsBeingEdited());
        }

        [Fact]
        public void ProcessConflictResolvesEachKindOfConflict()
        {
            InMemoryGeodatabase database = CreateGeodatabase();
            MemFeatureClass defaults = (MemFeatureClass)database.DefaultVersion.OpenFeatureClass("SDE.L03_P");
            // Features 1 to 3 get a point at (oid, oid) and the values oid, null, 井oid, 备注, 1.0.
            for (int oid = 1; oid <= 3; oid++) defaults.AddFeature(oid, Point(oid, oid), oid, null, "井" + oid, "备注", 1.0);
            MemVersion pre = (MemVersion)database.DefaultVersion.CreateVersion("PRE");
            MemVersion reconcile = (MemVersion)database.DefaultVersion.CreateVersion("REC");
            MemVersion edit = (MemVersion)database.DefaultVersion.CreateVersion("EDIT");
            // In the pre-reconcile version, feature 3 has the shape (10, 20) and the values 99,
            // 新井, "", 5.0.
            MemFeature edited = ((MemFeatureClass)pre.OpenFeatureClass("SDE.L03_P")).AddFeature(3, Point(10, 20), 99, null, "新井", "", 5.0);
            MemFeatureClass target = (MemFeatureClass)reconcile.OpenFeatureClass("SDE.L03_P");
            target.Features.Remove(2);
            MemFeatureClass current = (MemFeatureClass)edit.OpenFeatureClass("SDE.L03_P");
            // Feature 2 is deleted in both the reconcile version and the edit version.
            current.Features.Remove(2);
            edit.PreReconcileVersion = pre;
            edit.ReconcileVersion = reconcile;
            edit.StartEditingVersion = edit;
            // Object IDs 1, 2 and 3 each go in their own list, and the asserts below expect a
            // different outcome for each.
            edit.Conflicts.Add(new MemConflictClass("SDE.L03_P", pre, edit, new[] { 1 }, new[] { 2 }, new[] { 3 }));

            Assert.True(new ServerMapEntity("G01", "M01", null, null).ProcessConflict(edit));

            // Feature 1 is removed, and feature 2 is back with its default values.
            Assert.False(current.Features.ContainsKey(1));
            Assert.Equal("井2", current.Features[2].Values[2]);
            MemFeature merged = current.Features[3];
            Assert.NotSame(edited.Shape, merged.Shape);
            Assert.Equal(10, ((PointClass)merged.Shape).X);
            // Feature 3 gets a copy of pre's shape and pre's name, but keeps object ID 3 instead
            // of 99, and keeps 备注 and 1.0 instead of "" and 5.0.
            Assert.Equal(new object[] { 3, null, "新井", "备注", 1.0 }, merged.Values);
            // The reconcile version is left as it was.
            Assert.Equal(new[] { 1, 3 }, target.Features.Keys);
            Assert.Equal("井3", target.Features[3].Values[2]);
        }

        [Fact]
        public void LicenceCheckoutIsRefused()
        {
            Assert.Null(ServerMapEntity.GetAOInitializeObject());
            Assert.False(ServerMapEntity.CheckOutSpatialAnalystLicense());
        }

        [Fact]
        public void GetSdeServerNameGivesTheMachineNameForAnAddressOfThisMachine()
        {
            string address = Dns.GetHostAddresses(Environment.MachineName)[0].ToString();
            // An address of this machine maps to its machine name, while any other string, such as
            // sde-server, is returned unchanged.
            Assert.Equal(Environment.MachineName, ServerMapEntity.GetSdeServerName(address));
            Assert.Equal("sde-server", ServerMapEntity.GetSdeServerName("sde-server"));
        }
    }
}
