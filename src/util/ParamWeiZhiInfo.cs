/*
 * Pairs a parameter data index with its ParamWeiZhi position value, as two plain settable
 * properties.
 */
namespace SelveZa.util
{
    public class ParamWeiZhiInfo
    {
        /// <summary>
        /// 参数数据下标索引
        /// </summary>
        public int ParmIndex
        {
            get;
            set;
        }
        /// <summary>
        /// 相应的位置参数
        /// </summary>
        public ParamWeiZhi WeiZhi
        {
            get;
            set;
        }
    }
}
