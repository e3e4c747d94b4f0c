/*
 * An XmlDocument that loads its file in the constructor, with XPath shortcuts for one node, its
 * children or its text.
 */
using System.Xml;

namespace SelveZa.util
{
    /// <summary>
    /// 加载自文件的XML文档
    /// </summary>
    public class XmlFiles : XmlDocument
    {
        public XmlFiles(string path)
        {
            // Load throws on a missing file or malformed XML, so construction fails rather than
            // leaving an empty document.
            Load(path);
        }

        /// <summary>
        /// 按XPath查找节点
        /// </summary>
        public XmlNode FindNode(string xpath)
        {
            return SelectSingleNode(xpath);
        }

        /// <summary>
        /// XPath所指节点的子节点
        /// </summary>
        public XmlNodeList GetNodeList(string xpath)
        {
            // Unlike FindNode, this method and GetNodeValue need the XPath to match: a null node
            // leads to a NullReferenceException.
            return SelectSingleNode(xpath).ChildNodes;
        }

        /// <summary>
        /// XPath所指节点的文本
        /// </summary>
        public string GetNodeValue(string xpath)
        {
            return SelectSingleNode(xpath).InnerText;
        }
    }
}
