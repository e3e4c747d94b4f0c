/*
 * Abstract WebForms page whose OnLoad runs the base handling and then Load_Page. Helpers read
 * request values, write JSON and log under the "page" tag.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SelveZa.net.YtHttp
{
    /// <summary>
    /// 页面基类：加载时调用 Load_Page，提供请求参数、输出与日志
    /// </summary>
    public abstract class YPage : System.Web.UI.Page
    {
        /// <summary>
        /// 页面处理
        /// </summary>
        public abstract void Load_Page();

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event, so handlers attached to Load run before
            // Load_Page.
            base.OnLoad(e);
            Load_Page();
        }

        /// <summary>
        /// 请求参数：先表单，后查询串
        /// </summary>
        public string Get(string name)
        {
            // Returns null when the name is in neither collection.
            return Request.Form[name] ?? Request.QueryString[name];
        }

        /// <summary>
        /// 全部查询串与表单参数（同名时表单优先）
        /// </summary>
        public Dictionary<string, object> GetAllParam()
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            foreach (string k in Request.QueryString.AllKeys)
                if (k != null) ps[k] = Request.QueryString[k];
            // Form values are added after query values, so a form value overwrites a query value
            // of the same name.
            foreach (string k in Request.Form.AllKeys)
                if (k != null) ps[k] = Request.Form[k];
            return ps;
        }

        /// <summary>
        /// 输出 JSON 文本（UTF-8）
        /// </summary>
        public void Write(string s)
        {
            Response.ContentType = "application/json";
            Response.ContentEncoding = Encoding.UTF8;
            Response.Write(s);
        }

        public void Log(string msg)
        {
            // Written at Debug level through Log.write.
            SelveZa.log.Log.write("page", msg);
        }
    }
}
