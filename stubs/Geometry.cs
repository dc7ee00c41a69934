// Stand-in for ArcObjects' ESRI.ArcGIS.Geometry: a geometry interface and a point to give features
// a shape; the GIS engine can't be had here.
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public interface IGeometry
    {
    }

    public class PointClass : IGeometry, IClone
    {
        public double X { get; set; }
        public double Y { get; set; }

        public IClone Clone()
        {
            return new PointClass { X = X, Y = Y };
        }
    }
}
