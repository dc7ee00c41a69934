// Stand-in for ArcObjects' ESRI.ArcGIS.SystemUI: the data object helper the map loader creates; the
// GIS engine can't be had here.
namespace ESRI.ArcGIS.SystemUI
{
    public interface IDataObjectHelper
    {
    }

    public class DataObjectHelperClass : IDataObjectHelper
    {
    }
}
