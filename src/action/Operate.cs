/*
 * Creates an action object for a URL through OpterateFactory, wraps that action's own Url in an
 * OpUrl, and keeps a string dictionary for passing parameters, along with two untyped output slots
 * and a type string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using SelveZa;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Windows.Forms.VisualStyles;

namespace SelveZa.action
{
    public class Operate
    {

        private string type;
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Untyped results, so callers must cast them to whatever the action stored.
        /// </summary>
        private object outObj;

        public object OutObj
        {
            get { return outObj; }
            set { outObj = value; }
        }

        private object outObjTwo;

        public object OutObjTwo
        {
            get { return outObjTwo; }
            set { outObjTwo = value; }
        }

        public YtSysOperate opterate;

        private OpUrl url;

        public OpUrl Url
        {
            get { return url; }
            set { url = value; }
        }

        /**动作驱动 参数交换 参数中转站*/
        public Dictionary<string, string> param;


        #region=========================================构造函数

        public Operate(string url)
        {
            //初始化动作
            this.opterate = OpterateFactory.getYtOperate(url);
            // Uses the Url of the action the factory returned, not the constructor argument.
            this.url = new OpUrl(this.opterate.Url);
            this.param = new Dictionary<string, string>();
        }
        /**添加一个动态的属性*/
        public void addParam(string key, string value)
        {
            // The first value for a key is kept, and later adds with the same key are silently
            // ignored. A null key throws from ContainsKey.
            if (!param.ContainsKey(key))
                param.Add(key, value);
        }
        #endregion
    }
}
