/*
 * Times code with one shared stopwatch. Start resets and starts it, and StopAndPrint stops it and
 * returns the label followed by the elapsed milliseconds.
 */
using System.Diagnostics;

namespace SelveZa.util
{
    /// <summary>
    /// 运行时间测试
    /// </summary>
    public class Profiler
    {
        /// <summary>
        /// Static, so a later Start resets any timing still in progress.
        /// </summary>
        private static Stopwatch _watch = new Stopwatch();

        public static void Start()
        {
            _watch.Reset();
            _watch.Start();
        }

        public static string StopAndPrint(string prefixDescript)
        {
            _watch.Stop();
            return prefixDescript + _watch.ElapsedMilliseconds + "ms";
        }      
    }

}
