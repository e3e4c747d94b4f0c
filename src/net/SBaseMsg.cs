/*
 * Standalone reply envelope like BaseMsg, plus a data field typed as a string.
 */
using System;

namespace SelveZa.net
{
  public class SBaseMsg
    {
        /**
		 * 处理提示代码， 0成功处理 -1异常错误，1001以上是一般的业务返回码
		 */
        public String code{get;set;}

        /**
		 * 提示信息
		 */
        public String msg{get;set;}

        /**
		 * 记录数
		 */
        public int count{get;set;}

        /**
		 * 返回数据
		 */
        public String data{get;set;}

     }


}
