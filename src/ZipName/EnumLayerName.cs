/*
 * Layer kinds numbered from 1, whose values become the two-digit L code in layer names, and
 * geometry types whose order indexes ZipClassName's suffix table.
 */
namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// 图层种类(简码为"L"加两位序号)
    /// </summary>
    public enum EnumLayerName
    {
        综合面 = 1,
        钻孔面,
        井筒面,
        开采区域面,
        煤层分布面,
        煤层开采实际面,
        煤层岩层面,
        煤柱面,
        断层面,
        火烧区,
        遥感影像数据,
        矿井量测数据,
        瓦斯量测数据,
        时间量测数据,
        服务器发布矿井有效图层
    }

    /// <summary>
    /// 图层几何类型
    /// </summary>
    public enum EnumGeometryType
    {
        /// <summary>
        /// The order must match GeometrySuffix: 无 (0) has no suffix, then 点 gives "_P", 线 gives
        /// "_L" and 面 gives "_A".
        /// </summary>
        无,
        点,
        线,
        面
    }
}
