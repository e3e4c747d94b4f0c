/*
 * Compiles small JScript bodies at run time and runs them as conditions over a record. Both Run
 * overloads and EvalBool end in ComplierCode. It wraps the text in a numbered class with a static
 * Calculate(that, data), compiles it in memory once, and caches the method under the exact
 * expression text. EvalBool rewrites {name.param} placeholders into member access on that through
 * GetValue. The handler overload of Run replaces each placeholder with an index into an array of
 * values read up front. Both add a leading return unless the text already starts with one or
 * declares with var.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.JScript;
using System.Runtime.CompilerServices;
using SelveZa.log;
using SelveZa.db;
using SelveZa.cache;
using SelveZa.util;
namespace SelveZa.valdevel
{
    public class Eval
    {
       
        /// <summary>
        /// Maps each exact expression text to its compiled Calculate method, and this class only
        /// adds entries, so two texts that differ only by spaces are compiled and cached
        /// separately.
        /// </summary>
        private static SafeDictionary<string,MethodInfo> evalMs = new SafeDictionary<string, MethodInfo>();
        #region 运算
        //运算
        public static object Run(string code, object[] objs)
        {
                // objs[0] becomes that and objs[1] becomes data in the compiled Calculate.
                return ComplierCode(code, objs);
        }
        /// <summary>
        /// Runs a condition such as "{d.Amount}>1000": each {name.param} is read once through
        /// handler.Handler(name, param) and passed in as that[i], so the compiled method is
        /// reused for the same text; data is the record.
        /// </summary>
        public static object Run(string code, EvalHandler handler, object data)
        {
            // Holds values in the order their placeholders appear, so a placeholder written twice
            // is read twice and takes two slots.
            List<object> vs = new List<object>();
            code = Regex.Replace(code, @"\{(\w+)(?:\.(\w+))?\}", m =>
            {
                // Group 2 is absent for a bare {name}, so the handler then gets null as its second
                // argument.
                vs.Add(handler.Handler(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null));
                // Example: "{d.Amount}>1000" becomes "that[0]>1000" with the handler's result for
                // ("d","Amount") at index 0. The rewritten text holds no values, so one cached
                // method serves every record.
                return "that[" + (vs.Count - 1) + "]";
            }).Trim();
            // Text that declares with var is taken as a full body and must carry its own return.
            if (!code.StartsWith("return ") && !Regex.IsMatch(code, @"\bvar\s"))
                code = "return " + code;
            return ComplierCode(code, new object[] { vs.ToArray(), data });
        }
        #endregion
        /// <summary>
        /// 动态脚本
        /// </summary>
        /// <param name="expression">计算式子</param>
        /// <param name="objs">参数
        /// 0：ramp.action.ExecAction对象
        /// 1：data 表记录实体对象</param>
        /// <returns></returns>
        private static object ComplierCode(string expression, object[] objs)
        {
            // The cache key is the text after placeholder rewriting, not the generated class
            // source.
            if (evalMs.ContainsKey(expression))
            {
                return evalMs[expression].Invoke(null, objs);
            }
            else
            {
                int i = 0;
                // i receives the number baked into the class name, which is needed below to find
                // the type again.
                string code = WrapExpression(expression, out i);
                var provider = new JScriptCodeProvider();
                var options = new System.CodeDom.Compiler.CompilerParameters();
                options.CompilerOptions = "/t:library";
                options.GenerateInMemory = true;
                var cr = provider.CompileAssemblyFromSource(options, new[] { code });
                // On failure nothing is cached, so the same text is compiled again on the next
                // call. The generated source and the errors, each as [line,column]text, are logged
                // before the exception is thrown.
                if (cr.Errors.Count > 0)
                {
                    StringBuilder msg = new StringBuilder();
                    foreach (CompilerError err in cr.Errors)
                        msg.Append("[" + err.Line + "," + err.Column + @"]" + err.ErrorText);
                    Log.write("CEER", code);
                    Log.write("CERR",msg.ToString());
                    throw new Exception(@"编译出错！" + msg.ToString());
                }
                var ass = cr.CompiledAssembly;
                // Must match the class name WrapExpression produced, e.g. JScript3.
                var type = ass.GetType("JScript"+i+"");
                var method = type.GetMethod("Calculate");
                // Cached only after a successful compile, so the next call with the same text
                // takes the branch above.
                evalMs[expression] = method;
                return method.Invoke(null, objs);
            }
           
           
        }

        /// <summary>
        /// Fills the template with Replace rather than string.Format, because the template's own
        /// braces would break Format. Example: the first call yields class JScript0 with the
        /// expression as Calculate's body, and the next call yields JScript1.
        /// </summary>
        private static string WrapExpression(string expression,out int i)
        {
            i = I;
            string template = @"
                import System;
                import System.Text;
                import System.Collections.Generic;
                public class JScript{1}
                {     public static function Err(msg){
                                     throw new Error(msg);
                      }
　　                  public static function  Calculate(that,data)
　　                  { 
                        {0}
                    }
    　　                      
                }
            ";
            // Advanced after i is read, so each wrapped expression gets its own class name.
            I++;
            return template.Replace("{0}", expression).Replace("{1}", i+"");
        }

        private  static int I=0;
        /// <summary>
        /// 对一个表达式字符串计算
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="orm">当前数据表</param>
        /// <param name="data">数据</param>
        /// <returns></returns>
        public static bool EvalBool(string str, OrmDao orm, object data)
        {
            bool flag = false;
            // Each key k has every "{k}" replaced by the script text GetValue builds, e.g.
            // "{right.Edit}" becomes that.action.HaveRight("Edit"). A key GetValue doesn't know is
            // replaced by an empty string.
            string[] keys = StringUtil.getFormatParam(str);
            if (keys != null)
            {
                foreach (string k in keys)
                {
                    str = str.Replace("{" + k + "}", SelveZa.valdevel.Eval.GetValue(k, orm));
                }
            }
            str = str.Trim();
            // Adds "return " unless the text already starts with it or declares with the word "var".
            if (!str.StartsWith("return ")&&!Regex.IsMatch(str, @"\bvar\s"))
            {
                str = "return " + str;
            }
            // With the semicolon, "{right.Edit}" ends as return that.action.HaveRight("Edit");
            // before compiling.
            if (!str.EndsWith(";"))
                str += ";";
            // orm is passed as that, so the fragments from GetValue reach their members through
            // that.action.
            object obj = SelveZa.valdevel.Eval.Run(str, new object[] { orm, data });
            if (obj != null)
            {
                if (obj is bool)
                    flag = (bool)obj;
                // The result is decided from the text form. "1" or any casing of "true" gives
                // true, anything else gives false, and a null result stays false. A bool true
                // prints as "True" and so also gives true.
                if ("1".Equals(obj.ToString()) || "true".Equals(obj.ToString().ToLower()))
                    flag = true;
                else
                    flag = false;

            }
            Log.write("Eval", "R "+flag.ToString());
            return flag;
        }
        /// <summary>
        /// 获取当前数据表的信息
        /// </summary>
        /// <param name="name"></param>
        /// <param name="orm"></param>
        /// <returns></returns>
        public static string GetValue(string name, OrmDao orm)
        {
            // Only the first two dot-separated parts are used, so "param.a.b" reads parameter "a".
            string[] ns = name.Split('.');
            string n1 = ns[0];
            string n2 = null;
            if (ns.Length > 1)
                n2 = ns[1];
            if ("IsPt".Equals(n1))
            {
                // Returns a fixed comparison, since the format string has no placeholders for the
                // arguments.
                return string.Format(@"that.action.User.OrgCode == that.action.GetSOrgCode()", n1, n2);
            }
            else if ("param".Equals(n1))
            {
                // n2 goes inside double quotes as it stands, e.g. "param.Id" becomes
                // that.action.Param.Get("Id").
                return string.Format(@"that.action.Param.Get(""{0}"")", n2);
            }
            else if ("right".Equals(n1))
            {
                return string.Format(@"that.action.HaveRight(""{0}"")", n2);
            }
            else if ("sysparam".Equals(n1))
            {
                // The getter is chosen by letter, checked in the order I, T, D, else bool, and
                // Replace removes every copy of that letter. A leading S then chooses the GetSysS
                // variant. Example: "SI12" becomes "S12", then 12, giving
                // that.action.GetSysSParamInt(12), while "T5" gives GetSysParamStr(5).
                if (n2.Contains("I"))
                {
                    n2 = n2.Replace("I", "");
                    if (n2.StartsWith("S"))
                    {
                        n2 = n2.Substring(1);
                        return string.Format(@"that.action.GetSysSParamInt({0})", n2);
                    }
                    else
                    {
                        return string.Format(@"that.action.GetSysParamInt({0})", n2);
                    }
                }
                else if (n2.Contains("T"))
                {
                    n2 = n2.Replace("T", "");
                    if (n2.StartsWith("S"))
                    {
                        n2 = n2.Substring(1);
                        return string.Format(@"that.action.GetSysSParamStr({0})", n2);
                    }
                    else
                    {
                        return string.Format(@"that.action.GetSysParamStr({0})", n2);
                    }
                }
                else if (n2.Contains("D"))
                {
                    n2 = n2.Replace("D", "");
                    if (n2.StartsWith("S"))
                    {
                        n2 = n2.Substring(1);
                        return string.Format(@"that.action.GetSysSParamDecimal({0})", n2);
                    }
                    else
                    {
                        return string.Format(@"that.action.GetSysParamDecimal({0})", n2);
                    }
                }
                else
                {
                    if (n2.StartsWith("S"))
                    {

                        n2 = n2.Substring(1);
                        return string.Format(@"that.action.GetSysSParamBool({0})", n2);
                    }
                    else
                    {
                        return string.Format(@"that.action.GetSysParamBool({0})", n2);
                    }
                }
            }
            // Any other first part yields an empty string, which EvalBool splices in where the
            // placeholder was.
            return "";
        }


    }
}
