// Stand-in for ArcObjects' ESRI.ArcGIS.DataSourcesGDB: the SDE workspace factory opens the in-memory
// geodatabase that the host created under the DATABASE property, at the version named by VERSION.
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class SdeWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd)
        {
            InMemoryGeodatabase database = InMemoryGeodatabase.Find(Convert.ToString(ConnectionProperties.GetProperty("DATABASE")));
            database.User = Convert.ToString(ConnectionProperties.GetProperty("USER"));
            return (IWorkspace)database.DefaultVersion.FindVersion(Convert.ToString(ConnectionProperties.GetProperty("VERSION")));
        }
    }
}
