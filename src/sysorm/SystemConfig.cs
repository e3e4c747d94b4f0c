/*
 * Writes a dictionary of settings to a file as key=value lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelveZa.sysorm
{
    /// <summary>
    /// 系统配置文件（system.ini）
    /// </summary>
    public static class SystemConfig
    {
        /// <summary>
        /// 把配置写成 key=value 行，覆盖原文件
        /// </summary>
        public static void Save(Dictionary<string, string> pa, string path)
        {
            // Lines follow the dictionary's enumeration order, and keys and values are written
            // exactly as given.
            File.WriteAllLines(path, pa.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}
