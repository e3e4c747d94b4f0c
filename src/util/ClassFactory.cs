/*
 * Compiles C# source in memory with CodeDOM and returns the named type. A running count of
 * compilations and failures, and the last error text, are kept for Print.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.CSharp;
using SelveZa.db;

namespace SelveZa.util
{
    /// <summary>
    /// 运行时编译C#类（如自定义表的ORM类）
    /// </summary>
    public static class ClassFactory
    {
        /// <summary>
        /// The counters are shared by every caller and updated with Interlocked, so concurrent
        /// compilations do not lose counts.
        /// </summary>
        private static int compileCount, errorCount;
        private static string lastError;

        /// <summary>
        /// 在内存中编译源码并返回其中的类 className。源码可直接使用 System 与 SelveZa.db（OTable/OField/ValidType）。
        /// </summary>
        public static Type Compile(string className, string code)
        {
            CompilerParameters cp = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            cp.ReferencedAssemblies.Add("System.dll");
            // The assembly that contains OTable is referenced by file path, so the compiled code
            // can use the SelveZa.db types.
            cp.ReferencedAssemblies.Add(typeof(OTable).Assembly.Location);
            CompilerResults cr;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                // Two using lines are placed before the source, which moves every line of the
                // user's code down by two.
                cr = provider.CompileAssemblyFromSource(cp, "using System;\r\nusing SelveZa.db;\r\n" + code);
            }
            Interlocked.Increment(ref compileCount);
            if (cr.Errors.HasErrors)
            {
                Interlocked.Increment(ref errorCount);
                lastError = className + ":" + string.Join(";", cr.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => "(" + (e.Line - 2) + ")" + e.ErrorText));
                throw new Exception("编译失败 " + lastError);
            }
            // throwOnError is true, so a missing type throws; if the code declares a namespace,
            // className must include it.
            return cr.CompiledAssembly.GetType(className, true);
        }

        public static void Print(StringBuilder st)
        {
            st.AppendLine("ClassFactory");
            st.AppendLine("CompileCount:" + compileCount);
            st.AppendLine("ErrorCount:" + errorCount);
            if (lastError != null) st.AppendLine("LastError:" + lastError);
        }
    }
}
