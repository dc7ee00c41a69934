// Stand-in for ArcObjects' ESRI.ArcGIS.esriSystem (licensing, UID, property sets, cloning); the GIS
// engine can't be had here. No licence can be had: every product and extension is unavailable and
// every request is refused.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriLicenseStatus { esriLicenseAvailable, esriLicenseUnavailable, esriLicenseFailure, esriLicenseCheckedOut }
    public enum esriLicenseProductCode { esriLicenseProductCodeEngine, esriLicenseProductCodeEngineGeoDB, esriLicenseProductCodeBasic, esriLicenseProductCodeStandard, esriLicenseProductCodeAdvanced }
    public enum esriLicenseExtensionCode { esriLicenseExtensionCodeSpatialAnalyst, esriLicenseExtensionCode3DAnalyst }
    public enum esriExtensionState { esriESEnabled, esriESDisabled, esriESUnavailable }

    public interface IAoInitialize
    {
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode ProductCode);
        esriLicenseStatus Initialize(esriLicenseProductCode ProductCode);
        esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode ProductCode, esriLicenseExtensionCode ExtensionCode);
        esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode ExtensionCode);
    }

    public class AoInitializeClass : IAoInitialize
    {
        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode ProductCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }
        public esriLicenseStatus Initialize(esriLicenseProductCode ProductCode)
        {
            return esriLicenseStatus.esriLicenseFailure;
        }
        public esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode ProductCode, esriLicenseExtensionCode ExtensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }
        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode ExtensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }
    }

    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface IExtensionManagerAdmin
    {
        void AddExtension(UID ExtensionCLSID, ref object initializationData);
    }

    public interface IExtensionManager
    {
        object FindExtension(object NameOrID);
    }

    public interface IExtensionConfig
    {
        esriExtensionState State { get; set; }
    }

    public class ExtensionManagerClass : IExtensionManagerAdmin, IExtensionManager
    {
        private readonly Dictionary<string, IExtensionConfig> m_Extensions = new Dictionary<string, IExtensionConfig>();

        public void AddExtension(UID ExtensionCLSID, ref object initializationData)
        {
            // The CLSID serves only as a dictionary key: no extension object of that class is
            // created and initializationData is ignored, whereas ArcObjects loads and starts the
            // extension; adding the same CLSID again just replaces the entry.
            m_Extensions[Convert.ToString(ExtensionCLSID.Value)] = new UnlicensedExtension();
        }

        public object FindExtension(object NameOrID)
        {
            UID id = NameOrID as UID;
            IExtensionConfig extension;
            m_Extensions.TryGetValue(Convert.ToString(id != null ? id.Value : NameOrID), out extension);
            return extension;
        }

        // An extension with no licence behind it: enabling it leaves it unavailable.
        private class UnlicensedExtension : IExtensionConfig
        {
            public esriExtensionState State
            {
                get { return esriExtensionState.esriESUnavailable; }
                set { }
            }
        }
    }

    public interface IPropertySet
    {
        void SetProperty(string Name, object Value);
        object GetProperty(string Name);
    }

    public class PropertySetClass : IPropertySet
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void SetProperty(string Name, object Value)
        {
            m_Properties[Name] = Value;
        }

        public object GetProperty(string Name)
        {
            object value;
            m_Properties.TryGetValue(Name, out value);
            return value;
        }
    }

    public interface IClone
    {
        IClone Clone();
    }
}
