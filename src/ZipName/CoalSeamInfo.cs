/*
 * An immutable holder for one coal seam code. ZipClassName creates these from the trimmed entries
 * of the configured list.
 */
namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// 煤层信息
    /// </summary>
    public class CoalSeamInfo
    {
        private string m_CoalSeamCode;

        public CoalSeamInfo(string CoalSeamCode)
        {
            m_CoalSeamCode = CoalSeamCode;
        }

        //煤层代码
        public string CoalSeamCode
        {
            get { return m_CoalSeamCode; }
        }
    }
}
