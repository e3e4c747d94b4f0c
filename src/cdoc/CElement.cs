/*
 * Parses lines pulled from a CDoc into a keyed element. A line split on commas into segments such
 * as "名称是确定" becomes entries through clPro. A leading "类型是…" or "创建…" sets the "类型" entry and
 * starts a new element, and lone "【" and "】" lines open and close lists of child elements. format
 * drives the loop, getPro walks a queue of segments kept per element, and getList builds sibling
 * elements from the same CDoc until one ends the list. Every element shares the document's line
 * cursor, so construction order decides which lines each element receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelveZa.cdoc
{
    public class CElement:db.YDict
    {
        /// <summary>
        /// Shared line source; elements read lines from it and hand lines back to it.
        /// </summary>
        CDoc doc;

        /// <summary>
        /// Builds an empty element with no document; format does not run.
        /// </summary>
        public CElement()
        {
        }

        public CElement(CDoc doc)
        {
            this.doc = doc;
            // Parsing happens in the constructor, so the element is complete once built and the
            // shared cursor has moved past its lines.
            format();
        }
        /// <summary>
        /// Set when this element's lines ended on a lone "】", which tells getList that this is the
        /// last element of its list.
        /// </summary>
        private bool isEnd = false;
        /// <summary>
        /// 子集
        /// </summary>
        public List<CElement> Children { get; set; }
        /// <summary>
        /// Holds the list key, without 组, after clPro reads a child group.
        /// </summary>
        public string CurrKey;
        /// <summary>
        /// Pending property segments. ProIndex is the read position and is never reset, so later
        /// AddRange calls extend only the unread tail.
        /// </summary>
        List<string> lis;
        int ProIndex = 0;

        private bool getIsEnd() {
            return isEnd;
        }
        
        /// <summary>
        /// 获取属性
        /// </summary>
        private void format()
        {
            string doStr = doc.reload();
            // No line is left, so the element stays empty; getList treats an empty element as the
            // end of a list.
            if (string.IsNullOrEmpty(doStr))
                return;
            doStr = doStr.Trim();
            // A closing bracket as the first line ends an empty list, and the element stays empty.
            if (string.Equals("】", doStr))
                return;
            lis = new List<string>();
            string[] ss = doStr.Split(CDoc.FG);
            if (ss != null && ss.Length >0)
            {
              
                // Only the first segment can carry the type header; any other first segment and the
                // remaining segments become the pending property queue.
                if (ss[0].StartsWith("类型是") || ss[0].StartsWith("创建"))
                    this["类型"] = ss[0].Replace("类型是", "").Replace("创建是", "").Replace("创建", "");
                else
                    lis.Add(ss[0]);

                for (int i = 1; i < ss.Length; i++)
                {
                    lis.Add(ss[i]);
                }

            }
            // Each pass drains the queue, then reads one more line to decide whether this element
            // continues.
            while (true)
            {
                if (lis != null && lis.Count >0)
                {
                    string str = null;
                    while (true)
                    {
                        str = getPro();
                        if (str == null)
                        {
                            break;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(str))
                            {
                                if (clPro(str))
                                    break;


                            }
                        }
                    }
                }
               
                string doData = doc.reload();
                if (doData == null)
                        return;
                // A new type header belongs to the next sibling, so the line is pushed back for
                // that element to read.
                if (doData.StartsWith("类型是") || doData.StartsWith("创建"))
                {
                    doc.pro();
                    break;
                }
                else if (string.Equals("】", doData))
                {
                    isEnd = true;
                    break;
                }
                else if (string.Equals("【", doData))
                {
                    // A lone "【" starts child elements, which are read until their list ends;
                    // parsing of this element then resumes.
                    Children = getList();
                }
                else
                {
                    // Any other line adds more property segments to this element.
                    lis.AddRange(doData.Split(CDoc.FG));
                }
            }
        }
        /// <summary>
        /// 取一个属性
        /// </summary>
        private string getPro()
        {
            if (ProIndex < lis.Count)
            {
                ProIndex++;
                return lis[ProIndex - 1];
            }
            else
                return null;
        }
        /// <summary>
        /// 拆分列表
        /// </summary>
        private List<CElement> getList()
        {
            // Builds elements until one comes back with no keys, which is dropped, or one has
            // isEnd set. For the lines "类型是按钮，名称是确定", "类型是按钮", "】" the result is two children: the
            // first has 名称 set to 确定, and the second ends the list.
            List<CElement> res = new List<CElement>();
            while (true)
            {
                CElement el = new CElement(doc);
                if (el.Keys.Count == 0)
                {
                    
                    break;
                }
                res.Add(el);
                if (el.getIsEnd())
                    break;   
            }
            return res;
        }
        /// <summary>
        /// 处理属性
        /// </summary>
        private bool clPro(string cL)
        {
            // Looks for the first separator in this order: 是, =, 为, full-width colon, colon. A hit
            // at index 0 is passed over for the next one. For "宽为100" neither 是 nor = is found, so
            // the split happens at 为, giving 宽 and 100.
            int index = cL.IndexOf("是");
            if (index < 1)
            {
                index = cL.IndexOf("=");
                if (index < 1)
                {
                    index = cL.IndexOf("为");
                    if (index < 1)
                    {
                        index = cL.IndexOf("：");
                        if (index < 1)
                        {
                            index = cL.IndexOf(":");
                        }
                    }
                }
            }

            if (index > 0)
            {
                string key = cL.Substring(0, index);
                string val = cL.Substring(index + 1);
                if (val.StartsWith("【"))
                {
                    // A key such as "按钮组" stores, under "按钮", a list of child elements read from
                    // the following lines. Any text after 【 in this segment is not used.
                    if (key.EndsWith("组"))
                    {
                        key = key.Substring(0, key.Length - 1);
                        CurrKey = key;
                        this[key] = getList();
                    }
                    else {
                        StringBuilder vsb = new StringBuilder();
                        // The whole bracket sits in one segment, so "【甲】" gives 甲.
                        if (val.EndsWith("】"))
                        {
                            val = val.Substring(1, val.Length - 2);
                            vsb.Append(val);
                        }
                        else
                        {
                            vsb.Append(val.Substring(1));
                            // Splitting on FG removed the commas, so each further segment is
                            // joined back with FG until one holds 】.
                            while (true) {
                                string str = getPro();
                                if (str == null)
                                {
                                    // Once the queue is empty, the value continues over raw
                                    // document lines, appended with no separator, until a line
                                    // holds 】. Whatever follows that bracket is queued as more
                                    // segments.
                                    while (true) {
                                        string dat = doc.reload();
                                        if (dat != null)
                                        {
                                            if (dat.Contains("】"))
                                            {
                                                vsb.Append(dat.Substring(0, dat.IndexOf("】")));
                                                string syq = dat.Substring(dat.IndexOf("】") + 1);
                                                if (!string.IsNullOrEmpty(syq))
                                                {
                                                    lis.AddRange(syq.Split(CDoc.FG));
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                vsb.Append(dat);
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    break;
                                }
                                else
                                {

                                    vsb.Append(CDoc.FG);
                                    if (str.Contains("】"))
                                    {
                                        vsb.Append(str.Substring(0, str.IndexOf("】")));
                                        string syq = str.Substring(str.IndexOf("】") + 1);
                                        if (!string.IsNullOrEmpty(syq))
                                        {
                                            // Text after 】 in the same segment is read as another
                                            // property.
                                            clPro(syq);
                                            
                                        }
                                        break;
                                    }
                                    else
                                        vsb.Append(str);
                                }
                            }
                        }
                        val = vsb.ToString();
                        // Trace of "选项列是【甲，乙，丙】": the segments 选项列是【甲, 乙 and 丙】 rebuild "甲，乙，丙",
                        // which is stored under 选项列 as the list [甲, 乙, 丙].
                        if (key.EndsWith("列"))
                        {
                            List<string> li = new List<string>();
                            li.AddRange(val.Split(CDoc.FG));
                            this[key] = li;
                        }
                        else
                        {
                            this[key] = val;
                        }
                    }
                }
                else
                {
                    this[key] = val;
                }
            }
            else
            {
                // With no separator the segment is a flag. "开启边框" sets 边框 to true. A segment
                // containing 隐藏, 关闭, 关, 不是 or 否 becomes false with 隐藏, 关闭 and 关 stripped, so
                // "关闭边框" sets 边框 to false. Anything else becomes true with 显示, 打开 or 开启 removed.
                if (cL.StartsWith("开启"))
                {
                    this[cL.Replace("开启", "")] = true;
                }
                else if (cL.Contains("隐藏") || cL.Contains("关闭") || cL.Contains("关") || cL.Contains("不是") || cL.Contains("否"))
                {
                    this[cL.Replace("隐藏", "").Replace("关闭", "").Replace("关", "")] = false;
                }
                else
                {
                    this[cL.Replace("显示", "").Replace("打开", "").Replace("开启", "")] = true;
                }
            }
            // Always false, so the drain loop in format ends only when getPro returns null.
            return false;
        }
    }
}
