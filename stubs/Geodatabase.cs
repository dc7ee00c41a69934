// Stand-in for ArcObjects' ESRI.ArcGIS.Geodatabase over ArcSDE, which can't be had here: an in-memory
// geodatabase of versions, feature datasets holding feature classes, raster datasets, version locks,
// edit sessions and reconcile conflicts. The host (tests, example) creates the data and the reconcile
// state through the public members of the Mem* classes and InMemoryGeodatabase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriDatasetType { esriDTAny, esriDTFeatureDataset }
    public enum esriVersionAccess { esriVersionAccessPrivate, esriVersionAccessProtected, esriVersionAccessPublic }

    public interface IWorkspace { IEnumDataset get_Datasets(esriDatasetType DatasetType); }
    public interface IWorkspaceFactory { IWorkspace Open(IPropertySet ConnectionProperties, int hWnd); }
    public interface IFeatureWorkspace { IFeatureClass OpenFeatureClass(string Name); }
    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        bool IsBeingEdited();
    }
    public interface IVersionedWorkspace
    {
        IVersion DefaultVersion { get; }
        IEnumVersionInfo Versions { get; }
        IVersion FindVersion(string Name);
    }
    public interface IVersion
    {
        IVersion CreateVersion(string newName);
        string Description { get; set; }
        esriVersionAccess Access { get; set; }
        IEnumLockInfo VersionLocks { get; }
        void Delete();
    }
    public interface IVersionEdit
    {
        IVersion PreReconcileVersion { get; }
        IVersion ReconcileVersion { get; }
        IVersion StartEditingVersion { get; }
        IEnumConflictClass ConflictClasses { get; }
    }
    public interface IVersionInfo { string VersionName { get; } }
    public interface IEnumVersionInfo { IVersionInfo Next(); }
    public interface ILockInfo { }
    public interface IEnumLockInfo { ILockInfo Next(); }
    public interface IConflictClass
    {
        ISelectionSet DeleteUpdates { get; }
        ISelectionSet UpdateDeletes { get; }
        ISelectionSet UpdateUpdates { get; }
        void RestoreRow(int OID);
    }
    public interface IEnumConflictClass
    {
        void Reset();
        IConflictClass Next();
    }
    public interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
    }
    public interface IEnumIDs { int Next(); }
    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; }
    }
    public interface IEnumDataset { IDataset Next(); }
    public interface IFeatureClassContainer { IFeatureClass get_ClassByName(string Name); }
    public interface IFeatureClass
    {
        string AliasName { get; }
        IFeature GetFeature(int ID);
    }
    public interface IFeature
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IFields Fields { get; }
        object get_Value(int Index);
        void set_Value(int Index, object Value);
        void Store();
        void Delete();
    }
    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        int FindField(string Name);
    }
    public interface IField { string Name { get; } }
    public interface IRasterDataset { }
    public interface IRaster { }

    /// <summary>The geodatabases the host created, each under the DATABASE name a connection asks for.</summary>
    public class InMemoryGeodatabase
    {
        private static readonly Dictionary<string, InMemoryGeodatabase> s_Databases = new Dictionary<string, InMemoryGeodatabase>(StringComparer.OrdinalIgnoreCase);

        public readonly List<MemVersion> Versions = new List<MemVersion>();
        public readonly MemVersion DefaultVersion;
        // The user of the last connection: the owner of the versions it creates.
        public string User;

        private InMemoryGeodatabase(string Owner)
        {
            User = Owner;
            DefaultVersion = new MemVersion(this, Owner + ".DEFAULT");
            Versions.Add(DefaultVersion);
        }

        // Creates (or replaces) the geodatabase named Database, holding only the version <Owner>.DEFAULT.
        public static InMemoryGeodatabase Create(string Database, string Owner)
        {
            lock (s_Databases) return s_Databases[Database] = new InMemoryGeodatabase(Owner);
        }

        public static InMemoryGeodatabase Find(string Database)
        {
            lock (s_Databases)
            {
                if (!s_Databases.ContainsKey(Database)) throw new ArgumentException("No geodatabase named " + Database);
                return s_Databases[Database];
            }
        }

        public MemVersion GetVersion(string VersionName)
        {
            lock (Versions) return Versions.FirstOrDefault(v => string.Equals(v.Name, VersionName, StringComparison.OrdinalIgnoreCase));
        }

        // Deletes the named version whatever its locks and children; returns how many were deleted.
        public int DeleteVersion(string VersionName)
        {
            lock (Versions) return Versions.RemoveAll(v => string.Equals(v.Name, VersionName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A version, which is also the workspace opened on it. Edits apply at once.</summary>
    public class MemVersion : IVersion, IVersionInfo, IVersionEdit, IVersionedWorkspace, IWorkspace, IFeatureWorkspace, IWorkspaceEdit
    {
        private readonly InMemoryGeodatabase m_Database;
        private bool m_Editing;
        public readonly string Name;
        public MemVersion Parent;
        public readonly List<IDataset> Datasets = new List<IDataset>();
        public readonly List<ILockInfo> Locks = new List<ILockInfo>();
        public readonly List<IConflictClass> Conflicts = new List<IConflictClass>();

        public MemVersion(InMemoryGeodatabase Database, string Name)
        {
            m_Database = Database;
            this.Name = Name;
        }

        public string VersionName { get { return Name; } }
        public string Description { get; set; }
        public esriVersionAccess Access { get; set; }
        public IEnumLockInfo VersionLocks { get { return new MemEnum(Locks); } }
        public IVersion PreReconcileVersion { get; set; }
        public IVersion ReconcileVersion { get; set; }
        public IVersion StartEditingVersion { get; set; }
        public IEnumConflictClass ConflictClasses { get { return new MemEnum(Conflicts); } }
        public IVersion DefaultVersion { get { return m_Database.DefaultVersion; } }
        public IEnumVersionInfo Versions { get { lock (m_Database.Versions) return new MemEnum(m_Database.Versions); } }

        // Makes the child <USER>.<newName>, holding a copy of this version's data.
        public IVersion CreateVersion(string newName)
        {
            string fullName = m_Database.User + "." + newName;
            if (m_Database.GetVersion(fullName) != null) throw new InvalidOperationException("Version already exists: " + fullName);
            MemVersion child = new MemVersion(m_Database, fullName) { Parent = this };
            foreach (IDataset dataset in Datasets)
            {
                MemFeatureDataset features = dataset as MemFeatureDataset;
                child.Datasets.Add(features != null ? features.Copy() : dataset);
            }
            lock (m_Database.Versions) m_Database.Versions.Add(child);
            return child;
        }

        public void Delete()
        {
            lock (m_Database.Versions)
            {
                if (m_Database.Versions.Any(v => v.Parent == this)) throw new InvalidOperationException("Version has child versions: " + Name);
                m_Database.Versions.Remove(this);
            }
        }

        /// <summary>
        /// A missing version throws ArgumentException here; ArcObjects reports this failure as a
        /// COMException.
        /// </summary>
        public IVersion FindVersion(string Name)
        {
            MemVersion version = m_Database.GetVersion(Name);
            if (version == null) throw new ArgumentException("Version not found: " + Name);
            return version;
        }

        public IEnumDataset get_Datasets(esriDatasetType DatasetType)
        {
            return new MemEnum(DatasetType == esriDatasetType.esriDTAny ? Datasets : (IEnumerable)Datasets.OfType<MemFeatureDataset>());
        }

        public IFeatureClass OpenFeatureClass(string Name)
        {
            MemFeatureClass featureClass = Datasets.OfType<MemFeatureDataset>().SelectMany(d => d.Classes)
                .FirstOrDefault(c => string.Equals(c.Name, Name, StringComparison.OrdinalIgnoreCase));
            // Also ArgumentException here, where ArcObjects raises a COMException for a missing
            // class.
            if (featureClass == null) throw new ArgumentException("Feature class not found: " + Name);
            return featureClass;
        }

        public void StartEditing(bool withUndoRedo)
        {
            if (m_Editing) throw new InvalidOperationException("Already editing");
            m_Editing = true;
        }

        /// <summary>
        /// saveEdits is ignored and edits are never rolled back, whereas in ArcObjects
        /// StopEditing(false) discards the session's edits.
        /// </summary>
        public void StopEditing(bool saveEdits)
        {
            if (!m_Editing) throw new InvalidOperationException("Not editing");
            m_Editing = false;
        }

        public bool IsBeingEdited()
        {
            return m_Editing;
        }
    }

    public class MemLockInfo : ILockInfo
    {
    }

    public class MemFeatureDataset : IDataset, IFeatureClassContainer
    {
        public MemFeatureDataset(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; private set; }
        public string BrowseName { get { return Name; } }
        public readonly List<MemFeatureClass> Classes = new List<MemFeatureClass>();

        public IFeatureClass get_ClassByName(string Name)
        {
            MemFeatureClass featureClass = Classes.FirstOrDefault(c => string.Equals(c.Name, Name, StringComparison.OrdinalIgnoreCase));
            if (featureClass == null) throw new ArgumentException("No feature class " + Name + " in " + this.Name);
            return featureClass;
        }

        internal MemFeatureDataset Copy()
        {
            MemFeatureDataset copy = new MemFeatureDataset(Name);
            foreach (MemFeatureClass featureClass in Classes) copy.Classes.Add(featureClass.Copy());
            return copy;
        }
    }

    public class MemRasterDataset : IDataset, IRasterDataset
    {
        public MemRasterDataset(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; private set; }
        public string BrowseName { get { return Name; } }
    }

    public class MemFeatureClass : IFeatureClass, IDataset
    {
        public readonly SortedDictionary<int, MemFeature> Features = new SortedDictionary<int, MemFeature>();

        public MemFeatureClass(string Name, string AliasName, params string[] FieldNames)
        {
            this.Name = Name;
            this.AliasName = AliasName;
            Fields = new MemFields(FieldNames);
        }

        public string Name { get; private set; }
        public string BrowseName { get { return Name; } }
        public string AliasName { get; private set; }
        public MemFields Fields { get; private set; }

        public MemFeature AddFeature(int OID, IGeometry Shape, params object[] Values)
        {
            return Features[OID] = new MemFeature(this, OID, Shape, Values);
        }

        public IFeature GetFeature(int ID)
        {
            if (!Features.ContainsKey(ID)) throw new ArgumentException("No feature " + ID + " in " + Name);
            return new MemFeature(this, ID, Features[ID].Shape, Features[ID].Values);
        }

        internal MemFeatureClass Copy()
        {
            MemFeatureClass copy = new MemFeatureClass(Name, AliasName) { Fields = Fields };
            foreach (MemFeature feature in Features.Values) copy.AddFeature(feature.OID, feature.ShapeCopy, feature.Values);
            return copy;
        }
    }

    public class MemFields : IFields
    {
        private readonly string[] m_Names;

        public MemFields(string[] Names)
        {
            m_Names = Names;
        }

        public int FieldCount { get { return m_Names.Length; } }

        public IField get_Field(int Index)
        {
            return new MemField(m_Names[Index]);
        }

        public int FindField(string Name)
        {
            return Array.FindIndex(m_Names, n => string.Equals(n, Name, StringComparison.OrdinalIgnoreCase));
        }

        private class MemField : IField
        {
            public MemField(string Name)
            {
                this.Name = Name;
            }

            public string Name { get; private set; }
        }
    }

    public class MemFeature : IFeature
    {
        private readonly MemFeatureClass m_Class;
        public readonly int OID;
        public readonly object[] Values;

        public MemFeature(MemFeatureClass FeatureClass, int OID, IGeometry Shape, object[] Values)
        {
            m_Class = FeatureClass;
            this.OID = OID;
            this.Shape = Shape;
            this.Values = new object[FeatureClass.Fields.FieldCount];
            Values.CopyTo(this.Values, 0);
        }

        public IGeometry Shape { get; set; }
        public IGeometry ShapeCopy { get { return (IGeometry)((IClone)Shape).Clone(); } }
        public IFields Fields { get { return m_Class.Fields; } }

        public object get_Value(int Index)
        {
            return Values[Index];
        }

        public void set_Value(int Index, object Value)
        {
            Values[Index] = Value;
        }

        // A row read by GetFeature is a copy: its changes reach the class only when it is stored.
        public void Store()
        {
            m_Class.Features[OID] = this;
        }

        public void Delete()
        {
            m_Class.Features.Remove(OID);
        }
    }

    /// <summary>A reconcile conflict on one feature class, as the host sets it.</summary>
    public class MemConflictClass : IConflictClass, IDataset
    {
        private readonly MemVersion m_PreReconcile;
        private readonly MemVersion m_Edited;

        public MemConflictClass(string Name, MemVersion PreReconcile, MemVersion Edited, int[] DeleteUpdates, int[] UpdateDeletes, int[] UpdateUpdates)
        {
            this.Name = Name;
            m_PreReconcile = PreReconcile;
            m_Edited = Edited;
            this.DeleteUpdates = new MemSelectionSet(DeleteUpdates);
            this.UpdateDeletes = new MemSelectionSet(UpdateDeletes);
            this.UpdateUpdates = new MemSelectionSet(UpdateUpdates);
        }

        public string Name { get; private set; }
        public string BrowseName { get { return Name; } }
        public ISelectionSet DeleteUpdates { get; private set; }
        public ISelectionSet UpdateDeletes { get; private set; }
        public ISelectionSet UpdateUpdates { get; private set; }

        // Puts the pre-reconcile version's row back into the edited version.
        public void RestoreRow(int OID)
        {
            MemFeature source = (MemFeature)m_PreReconcile.OpenFeatureClass(Name).GetFeature(OID);
            ((MemFeatureClass)m_Edited.OpenFeatureClass(Name)).AddFeature(OID, source.ShapeCopy, source.Values);
        }

        private class MemSelectionSet : ISelectionSet
        {
            private readonly int[] m_IDs;

            public MemSelectionSet(int[] IDs)
            {
                m_IDs = IDs;
            }

            public int Count { get { return m_IDs.Length; } }
            public IEnumIDs IDs { get { return new MemEnum(m_IDs); } }
        }
    }

    /// <summary>An enumeration over a snapshot of items; Next gives null (or -1 for IDs) at the end.</summary>
    public class MemEnum : IEnumDataset, IEnumVersionInfo, IEnumLockInfo, IEnumConflictClass, IEnumIDs
    {
        private readonly object[] m_Items;
        private int m_Next;

        public MemEnum(IEnumerable Items)
        {
            m_Items = Items.Cast<object>().ToArray();
        }

        private object NextItem()
        {
            return m_Next < m_Items.Length ? m_Items[m_Next++] : null;
        }

        public void Reset()
        {
            m_Next = 0;
        }

        IDataset IEnumDataset.Next() { return (IDataset)NextItem(); }
        IVersionInfo IEnumVersionInfo.Next() { return (IVersionInfo)NextItem(); }
        ILockInfo IEnumLockInfo.Next() { return (ILockInfo)NextItem(); }
        IConflictClass IEnumConflictClass.Next() { return (IConflictClass)NextItem(); }
        int IEnumIDs.Next() { object id = NextItem(); return id == null ? -1 : (int)id; }
    }
}
