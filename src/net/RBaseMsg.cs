/*
 * Reply envelope that adds a returned payload object to the base fields.
 */
using System;

namespace SelveZa.net
{
  public class RBaseMsg :BaseMsg
    {
        /**
		 * 返回数据
		 */
        public Object data{get;set;}

    }
}
