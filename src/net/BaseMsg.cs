/*
 * Reply envelope holding a status code, a message text and a record count.
 */
using System;

namespace SelveZa.net
{
  public class BaseMsg
    {
        /**
        * 处理提示代码， 0成功处理 -1异常错误，1001以上是一般的业务返回码
        */
        public String code { get; set; }

        /**
		 * 提示信息
		 */
        public String msg {get;set;}

        /**
		 * 记录数
		 */
        public int count {get;set;}

    }


}
