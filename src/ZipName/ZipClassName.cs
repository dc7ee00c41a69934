/*
 * Builds layer names of the form owner.Lnn[_seam][suffix] and strips a suffix to get the feature
 * dataset name. The owner comes from MSRPBaseConfig. Seam codes are read from appSettings again on
 * every access.
 */
using System;
using System.Configuration;

using IXVOTEC.MSRP.SystemConfig;

namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// 图层命名规则:所有者.L序号[_煤层代码][_几何类型后缀]
    /// </summary>
    public static class ZipClassName
    {
        //几何类型后缀(无类型没有后缀)
        private static readonly string[] GeometrySuffix = { "", "_P", "_L", "_A" };

        //图层全称(所有者.简码)
        public static string GetLayerFullName(EnumLayerName LayerName)
        {
            // The "00" format pads to two digits, so 9 gives L09 and 15 gives L15. A value above
            // 99 would give three digits.
            return MSRPBaseConfig.Instance.SdeServiceInfo.SdeLayerOwner + ".L" + ((int)LayerName).ToString("00");
        }

        //图层全称(带几何类型后缀)
        public static string GetLayerFullName(EnumLayerName LayerName, EnumGeometryType GeometryType)
        {
            // The enum value indexes the suffix array, so a value outside 0 to 3 throws
            // IndexOutOfRangeException.
            return GetLayerFullName(LayerName) + GeometrySuffix[(int)GeometryType];
        }

        //煤层图层全称(带煤层代码和几何类型后缀)
        public static string GetLayerFullName(EnumLayerName LayerName, string CoalSeamCode, EnumGeometryType GeometryType)
        {
            return GetLayerFullName(LayerName) + "_" + CoalSeamCode + GeometrySuffix[(int)GeometryType];
        }

        //图层所在要素数据集全称(去掉几何类型后缀)
        public static string GetFullFeatDatasetName(string LayerFullName)
        {
            // Starts at 1 because every string ends with the empty suffix at index 0. Only one
            // trailing suffix is removed: SDE.L09_2_A gives SDE.L09_2, while SDE.L11 comes back
            // unchanged.
            for (int i = 1; i < GeometrySuffix.Length; i++)
            {
                if (LayerFullName.EndsWith(GeometrySuffix[i]))
                    return LayerFullName.Substring(0, LayerFullName.Length - GeometrySuffix[i].Length);
            }
            return LayerFullName;
        }

        //当前矿井的全部煤层(appSettings的CoalSeamCodes,逗号分隔)
        public static CoalSeamInfo[] CurMineCoalSeamInfo
        {
            get
            {
                // A missing key gives an empty array. "2, 3,,5" gives 2, 3 and 5 after trimming,
                // but a blank entry such as " " survives RemoveEmptyEntries and trims to "".
                string[] codes = (ConfigurationManager.AppSettings["CoalSeamCodes"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                CoalSeamInfo[] seams = new CoalSeamInfo[codes.Length];
                for (int i = 0; i < codes.Length; i++)
                    seams[i] = new CoalSeamInfo(codes[i].Trim());
                return seams;
            }
        }
    }
}
