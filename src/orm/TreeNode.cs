/*
 * Plain tree node with id and parent id pid, a label, an icon, a tag that picks the toggle
 * behaviour noted below, an open flag and five spare strings f0 to f4.
 */
namespace SelveZa.orm
{
    public class TreeNode
    {
        public string id { get; set; }
        public string pid { get; set; }
        public string name { get; set; }
        public string ico { get; set; }
        /// <summary>
        /// dropdown-toggle 显示设置下拉排序全部
        /// tree-toggle显示子节点
        /// catgory 显示分类的功能
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// 是否展开
        /// </summary>
        public bool open { get; set; }
        public string f0 { get; set; }
        public string f1 { get; set; }
        public string f2 { get; set; }
        public string f3 { get; set; }
        public string f4 { get; set; }

    }
}
