// Stand-in for Microsoft.JScript.JScriptCodeProvider (the .NET Framework's JScript .NET compiler),
// not the vendor's code: Mono ships no Microsoft.JScript and no registry serves it. It compiles the
// JScript class that SelveZa.valdevel.Eval builds by rewriting the few JScript forms that template
// and its expressions use into C# and handing the result to Mono's C# compiler.
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CSharp;

namespace Microsoft.JScript
{
    /// <summary>
    /// Compiles JScript source through Microsoft.CSharp.CSharpCodeProvider after a JScript-to-C# rewrite.
    /// </summary>
    public class JScriptCodeProvider : CodeDomProvider
    {
        /// <summary>
        /// Rewrites each source to C# and compiles it; untyped JScript values become C# dynamic,
        /// which needs System.Core and Microsoft.CSharp.
        /// </summary>
        public override CompilerResults CompileAssemblyFromSource(CompilerParameters options, params string[] sources)
        {
            foreach (string r in new[] { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll" })
            {
                if (!options.ReferencedAssemblies.Contains(r))
                    options.ReferencedAssemblies.Add(r);
            }
            using (var cs = new CSharpCodeProvider())
            {
                return cs.CompileAssemblyFromSource(options, sources.Select(ToCSharp).ToArray());
            }
        }

        /// <summary>
        /// The JScript forms of Eval's template and expressions, in C#.
        /// </summary>
        private static string ToCSharp(string js)
        {
            // 'text' -> "text"; double-quoted strings are matched first and left as they are.
            js = Regex.Replace(js, @"""(?:[^""\\\r\n]|\\.)*""|'((?:[^'\\\r\n]|\\.)*)'", m => !m.Groups[1].Success ? m.Value
                : "\"" + Regex.Replace(m.Groups[1].Value, @"\\.|""", e => e.Value == "\"" ? "\\\"" : e.Value == "\\'" ? "'" : e.Value) + "\"");
            // import X;  ->  using X;
            js = Regex.Replace(js, @"^(\s*)import\s+([\w.]+)\s*;", "$1using $2;", RegexOptions.Multiline);
            // function f(a,b)  ->  dynamic f(dynamic a, dynamic b)
            js = Regex.Replace(js, @"\bfunction\s+(\w+)\s*\(([^)]*)\)", m => "dynamic " + m.Groups[1].Value + "(" + string.Join(", ",
                m.Groups[2].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => "dynamic " + p.Trim())) + ")");
            // new Error(msg)  ->  new Exception(msg)
            js = Regex.Replace(js, @"\bnew\s+Error\s*\(", "new Exception(");
            // JScript ends a statement at a line break before '}' (an expression may leave its ';' off).
            js = Regex.Replace(js, @"([^\s;{}])([^\S\r\n]*\r?\n\s*\})", "$1;$2");
            return js;
        }

        /// <summary>
        /// Only CompileAssemblyFromSource is provided; the obsolete compiler interface has no JScript behind it here.
        /// </summary>
        [Obsolete]
        public override ICodeCompiler CreateCompiler()
        {
            throw new NotSupportedException("Microsoft.JScript stand-in: only CompileAssemblyFromSource is provided");
        }

        /// <summary>
        /// No JScript code generator exists in this stand-in.
        /// </summary>
        [Obsolete]
        public override ICodeGenerator CreateGenerator()
        {
            throw new NotSupportedException("Microsoft.JScript stand-in: no JScript code generator");
        }
    }
}
