/*
 * Holds general helpers: a loop that reruns a callback until it returns true, a tree builder over
 * a flat list, and a dense ranking of keyed values. The tree builder relies on two caller-supplied
 * delegates: have decides whether the second item is a child of the first, and setChild receives a
 * node's direct children. Recursion<T> returns the direct children of begin. For each child that
 * has children of its own, setChildern gathers that child's descendants depth-first and hands them
 * to setChild. Have is the scan that decides whether a node has any children.
 */
using System.Collections.Generic;
using System.Linq;
using SelveZa.valdevel.events;

namespace SelveZa.valdevel
{
    public class ValdevelFunction
    {
            /// <summary>
            /// 执行代码，如果返回true，结束循环
            /// </summary>
            /// <param name="runFunction"></param>
            public static void Recursion(RetureBoolHandler runFunction)
            {
                // Retries in a loop, so any number of them adds no stack frames.
                while (!runFunction())
                {
                }
            }
            /// <summary>
            /// 树型递归方法，
            /// list为数据源
            /// have 为判断是否有子节点
            /// setChild 为设置子节点
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="have"></param>
            /// <param name="begin"></param>
            public static List<T> Recursion<T>(List<T> list, HaveEquel<T> have, SetChildren<T> setChild, T begin)
            {
                // Holds the top-level nodes: every item for which have(begin, item) is true.
                List<T> nlist = new List<T>();
                //从第一个根节点下查找子节点
                foreach (var var in list)
                {
                    //判断下级节点使用begin的Id是否匹配，如果匹配则循环设置它的子节点
                    if (have(begin, var))
                    {
                        nlist.Add(var);
                        // Leaf nodes skip setChild entirely, so their children property is never
                        // touched.
                        if (Have<T>(list, var, have))
                        {
                            setChildern<T>(list, var, have, setChild);
                        }
                    }

                }
                return nlist;
            }
            private static void setChildern<T>(List<T> list, T v, HaveEquel<T> have, SetChildren<T> setChild)
            {
                List<T> nlist = new List<T>();
                //从第一个根节点下查找子节点
                foreach (var item in list)
                {
                    //判断下级节点使用begin的Id是否匹配，如果匹配则循环设置它的子节点
                    if (have(v, item))
                    {
                        nlist.Add(item);
                        if (Have<T>(list, item, have))
                        {
                            // have must describe an acyclic relation, because nothing tracks
                            // visited nodes. A cycle would recurse without end.
                            setChildern<T>(list, item, have, setChild);
                        }

                    }

                }
                // Each child's own subtree is already attached before the parent receives this
                // list.
                setChild(v, nlist);
            }
            /// <summary>
            /// Scans the whole list for each node, so building a tree costs several passes over the
            /// list per node.
            /// </summary>
            private static bool Have<T>(List<T> list, T v, HaveEquel<T> have)
            {
                foreach (var item in list)
                {
                    if (have(v, item)) return true;
                }
                return false;
            }
            /// <summary>
            /// 计算排名
            /// </summary>
            /// <param name="list"></param>
            /// <returns></returns>
            public static Dictionary<string, int> JsPm(List<PmjsObj> list)
            {
                Dictionary<string, int> dic = new Dictionary<string, int>();
                // Sorts a new list, so the caller's order is unchanged. The Pm property is still
                // set on the caller's objects.
                list = list.OrderByDescending(a => a.value).ToList();
                int pm = 0;
                double bvalue = 0;
                foreach (var ob in list)
                {
                    // The first item starts rank 1; equal values share a rank with no gaps.
                    // Example: 9, 9, 7 gives ranks 1, 1, 2.
                    if (pm == 0 || bvalue != ob.value)
                    {
                        pm++;
                    }
                    ob.Pm = pm;
                    bvalue = ob.value;
                    // A repeated key keeps the rank of its last, lowest-ranked occurrence.
                    dic[ob.key] = ob.Pm;
                }
                return dic;
            }
        
    }

    public class PmjsObj
    {
        public string key { get; set; }
        public double value { get; set; }
        public int Pm { get; set; }

    }
}
