/*
 * Keeps a catalogue of input controls, each with the C# type a field using it gets by default, and
 * turns a YValdevelField into C# source text. outFiled looks up the field's InType through
 * GetContrl and lets BaseType override the type. It then checks the raw identifiers with
 * CheckIdentifiers and appends an [OField(...)] attribute built from GetPro pieces, followed by a
 * public field declaration. The static constructor fills Contrls before any member is used, and
 * GetContrl depends on the TextBox entry being present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelveZa.db;
using SelveZa.cache;
using SelveZa.util;

namespace SelveZa.valdevel
{
    ///<summary>
    //编译管理
    public class ValdevelManager
    {
        /// <summary>
        /// GetContrl searches this in list order, so if a Code appeared twice only the first entry
        /// would ever be returned.
        /// </summary>
        public static List<ValdevelContrl> Contrls = new List<ValdevelContrl>();
        static ValdevelManager()
        {
            // OType is the field type outFiled writes when a field sets no BaseType.
            Contrls.Add(new ValdevelContrl() { Code = "No", Name = "无", OType = "int", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "ID",Name="主键类型", OType = "long", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Hidden", Name = "隐藏域", OType = "int", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "TextBox",Name="文本输入框", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "TextArea",Name="多行文本输入框", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "IntInput",Name="整数输入框", OType = "int", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "FloatInput",Name="小数输入框", OType = "decimal", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "SelectComBox",Name="下拉选择", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Open",Name="开关控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Radio",Name="单选控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Checkbox",Name="多选控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "NCheckbox",Name="美化多选控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "UpImage",Name="图片上传", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "ImageBox",Name="相册选择", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Date",Name="日期控件", OType = "DateTime", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "DateTime",Name="日期时间控件", OType = "DateTime", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "NDateTime",Name="新日期时间控件", OType = "DateTime", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Time",Name="时间控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "Year",Name="年选择控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "YearMonth",Name="年月选择控件", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "FTextBox",Name="图文编辑器", OType = "string", Temp = "default" });
            // ISNO defaults to int, so a field edited with it is written as int unless BaseType
            // says otherwise.
            Contrls.Add(new ValdevelContrl() { Code = "ISNO",Name="是否选择", OType = "int", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "GridSelect", Name = "选择列表", OType = "string", Temp = "default" });
            Contrls.Add(new ValdevelContrl() { Code = "TreeSelect", Name = "选择树", OType = "string", Temp = "default" });
            
        }

        /// <summary>
        /// Called by ObjectManager's static constructor. The first call to any member of this
        /// class runs the static constructor above, so the control catalogue is filled before
        /// the first mapping is built; later calls do nothing.
        /// </summary>
        public static void Init()
        {
        }


       
        /// <summary>
        /// Example: FCode "amount", InType "FloatInput", no BaseType, isNull true, IsKey and
        /// IsRepeat false, FLength 20 and other values empty. This appends [OField( IsNull=true,
        /// IsKey=false, IsRepeat=true, InputType="FloatInput", Length=20)] and then public decimal
        /// Amount;, and sets type to "decimal".
        /// </summary>
        public static void outFiled(StringBuilder ormStr, YValdevelField filed,out string type)
        {
            
            type = "";
            // An InType missing from Contrls, including null or empty, falls back to TextBox and
            // hence to string.
            ValdevelContrl c=GetContrl(filed.InType);
            string otype = c.OType;
            if (!string.IsNullOrEmpty(filed.BaseType))
               otype = filed.BaseType;
            type = otype;
            // Runs before anything is appended, so a rejected field leaves ormStr unchanged.
            CheckIdentifiers(filed.FCode, otype, filed.ValidType);
            ormStr.Append("[OField(");
            ormStr.Append(GetPro("IsNull", filed.isNull));
            ormStr.Append("," + GetPro("IsKey", filed.IsKey));
            // The stored flag is written negated: a field with IsRepeat true gets IsRepeat=false
            // in the attribute.
            ormStr.Append("," + GetPro("IsRepeat", !filed.IsRepeat));
            if (!string.IsNullOrEmpty(filed.DefValue))
                ormStr.Append("," + GetPro("DefValue", filed.DefValue));
            if (!string.IsNullOrEmpty(filed.InType))
                ormStr.Append("," + GetPro("InputType", filed.InType));
            if (!string.IsNullOrEmpty(filed.Name))
                ormStr.Append("," + GetPro("Name", filed.Name));
            if (!string.IsNullOrEmpty(filed.ItemStr))
                ormStr.Append("," + GetPro("ItemStr", filed.ItemStr));
            // These flags are written only when true, so false never appears for them.
            if (filed.IsLine)
                ormStr.Append("," + GetPro("IsLine", filed.IsLine));
            if (filed.IsEndLine)
                ormStr.Append("," + GetPro("IsEndLine", filed.IsEndLine));
            if (filed.IsLineEdit)
                ormStr.Append("," + GetPro("IsLineEdit", filed.IsLineEdit));
            if (filed.IsShow)
                ormStr.Append("," + GetPro("IsShow", filed.IsShow));
            if (filed.IsApply)
                ormStr.Append("," + GetPro("IsApply", filed.IsApply));
            if (filed.IsSearch)
            {
                ormStr.Append("," + GetPro("IsSearch", filed.IsSearch));
            }
            if (!string.IsNullOrEmpty(filed.ValidType))
            {
                // Written as an enum member rather than a quoted string, which is why
                // CheckIdentifiers checks ValidType.
                ormStr.Append(",ValidType=ValidType."+filed.ValidType);
            }
            if (!string.IsNullOrEmpty(filed.RegStr))
                ormStr.Append("," + GetPro("RegStr", filed.RegStr));
           
            // Zero, the constructor's value, leaves Length out, and Precision below works the same
            // way.
            if (filed.FLength > 0)
            {
                ormStr.Append("," + GetPro("Length", filed.FLength));
            }
            if (filed.FPrecision > 0)
            {
                ormStr.Append("," + GetPro("Precision", filed.FPrecision));
            }
            if (!string.IsNullOrEmpty(filed.ValueFw))
            {
                ormStr.Append("," + GetPro("ValueFw", filed.ValueFw));
            }
            if (!string.IsNullOrEmpty(filed.OutAlert))
            {
                ormStr.Append("," + GetPro("OutAlert", filed.OutAlert));
            }
            if (!string.IsNullOrEmpty(filed.InAlert))
            {
                ormStr.Append("," + GetPro("InAlert", filed.InAlert));
            }
            if (!string.IsNullOrEmpty(filed.JsBds))
            {
                ormStr.Append("," + GetPro("JsBds", filed.JsBds));
            }
            if (!string.IsNullOrEmpty(filed.FormatStr))
            {
                ormStr.Append("," + GetPro("FormatStr", filed.FormatStr));
            }
            ormStr.AppendLine(")]");

            // FToLower capitalizes the first letter, so code amount declares field Amount.
            ormStr.AppendLine("public " + type + " " + FToLower(filed.FCode) + ";");
        }

        /// <summary>
        /// Upper-cases only the first character, so "amount" gives "Amount". An empty string throws
        /// from Substring, and null throws on the call.
        /// </summary>
        public static string FToLower(string t)
        {
            return t.Substring(0, 1).ToUpper() + t.Substring(1);
        }

        /// <summary>
        /// A field's code, type and ValidType go into the generated source as they are, so each one
        /// that is given must be a plain identifier.
        /// </summary>
        public static void CheckIdentifiers(string code, string type, string validType)
        {
            // Null or empty entries are skipped. Anything else must pass the CodeDom identifier
            // check, so "decimal" passes while "List<int>" or "a b" throws.
            if (new[] { code, type, validType }.Any(n => !string.IsNullOrEmpty(n) && !System.CodeDom.Compiler.CodeGenerator.IsValidLanguageIndependentIdentifier(n)))
                throw new Exception("无效的字段配置：" + code);
        }

        /// <summary>
        /// Renders " name=value" for an attribute argument: strings are quoted with '\' and '"'
        /// escaped, bools become true/false, and other values use ToString().
        /// </summary>
        public static string GetPro(string name, object ob)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" " + name + "=");
            if (ob is string)
                return sb.ToString() + "\"" + ob.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            else if (ob is bool)
            {
                return sb.ToString() + ((bool)ob ? "true" : "false");
            }
            else if (ob is string[])
            {
                string[] o = ob as string[];
                if (o != null && o.Length != 0)
                {
                    sb.Append("new string[]{");
                    foreach (string p in o)
                    {
                        sb.Append("\"" + p.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",");
                    }
                    // Drops the last comma, so GetPro("Opts", new[]{"a","b"}) gives " Opts=new
                    // string[]{"a","b"}".
                    sb.Length = sb.Length - 1;
                    sb.Append("}");
                }
                // An empty array yields only " name=".
                return sb.ToString();
            }
            // Numbers land unquoted, e.g. " Length=20". outFiled passes only non-empty strings,
            // bools and ints, so ob is never null from there.
            return sb.ToString() + ob.ToString();
        }
        private static void Msg(string m)
        {
            SelveZa.log.Log.WriteLogs(m, "valdevel", log.MsgLevel.Error);
        }



        /// <summary>
        /// Compares codes case-sensitively. For an unknown code it calls itself with "TextBox",
        /// which ends only because that code is in Contrls.
        /// </summary>
        public static ValdevelContrl GetContrl(string code)
        {
            foreach (ValdevelContrl c in Contrls)
            {
                if (c.Code.Equals(code))
                    return c;
            }
            return GetContrl("TextBox"); ;
        }

    }
    /// <summary>
    /// 动态控件
    /// </summary>
    [OTable(TableName = "Ep_valdevel_contrl", AutoCreate = true)]    
    public class ValdevelContrl  
    {
        
        /// <summary>
        /// Code is the value GetContrl matches against a field's InType.
        /// </summary>
        [OField(IsKey = true)]
        public string Code { set; get; }
        public string Name { set; get; }
        public string OType { set; get; }
        public string Temp { set; get; }

        public override string ToString()
        {
            return string.Format("{0}-{1}", Code, Name);
        }
    }
}
