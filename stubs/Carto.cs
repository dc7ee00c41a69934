// Stand-in for ArcObjects' ESRI.ArcGIS.Carto: a map holding layers, its active view, and feature and
// raster layers; the GIS engine and its renderer can't be had here, so a refresh draws nothing and is
// only counted.
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer { string Name { get; set; } }
    public interface IFeatureLayer : ILayer { IFeatureClass FeatureClass { get; set; } }
    public interface IRasterLayer : ILayer { void CreateFromDataset(IRasterDataset RasterDataset); }
    public interface ITinLayer : ILayer { }
    public interface IMap
    {
        void AddLayer(ILayer Layer);
        int LayerCount { get; }
        ILayer get_Layer(int Index);
    }
    public interface IActiveView { void Refresh(); }

    public class MapClass : IMap, IActiveView
    {
        private readonly List<ILayer> m_Layers = new List<ILayer>();

        public int RefreshCount { get; private set; }
        public int LayerCount { get { return m_Layers.Count; } }

        public void AddLayer(ILayer Layer)
        {
            m_Layers.Add(Layer);
        }

        public ILayer get_Layer(int Index)
        {
            return m_Layers[Index];
        }

        public void Refresh()
        {
            RefreshCount++;
        }
    }

    /// <summary>A feature layer, also the dataset of its feature class.</summary>
    public class FeatureLayerClass : IFeatureLayer, IDataset
    {
        public string Name { get; set; }
        public IFeatureClass FeatureClass { get; set; }
        string IDataset.Name { get { return ((IDataset)FeatureClass).Name; } }
        public string BrowseName { get { return ((IDataset)FeatureClass).BrowseName; } }
    }

    public class RasterLayerClass : IRasterLayer
    {
        private IRasterDataset m_Dataset;

        public string Name { get; set; }

        public void CreateFromDataset(IRasterDataset RasterDataset)
        {
            m_Dataset = RasterDataset;
            Name = ((IDataset)RasterDataset).Name;
        }
    }
}
