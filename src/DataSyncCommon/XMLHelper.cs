/*
 * Wraps one XmlDocument tied to a file path. Setting XmlPath loads the file, the node methods edit
 * the document in memory, and nothing reaches disk until Save. Most methods act on the first
 * element with a given tag name, searched over the whole document. A path must be assigned,
 * through the two-argument constructor or XmlPath, before any other call, and Doc must be checked
 * for null after loading, since every method uses it directly.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace DataSyncCommon
{
    /// <summary>
    /// 对程序目录下一个xml文件的读写
    /// </summary>
    public class XMLHelper
    {
        /// <summary>
        /// xml文件的完整路径，赋值时加载文件：文件不存在得到空文档，文件不是xml时Doc为null
        /// </summary>
        private string _XmlPath;
        public string XmlPath
        {
            get { return _XmlPath; }
            // Each assignment drops the old document and starts a fresh one, so unsaved edits are
            // lost.
            set
            {
                _XmlPath = value;
                _Doc = new XmlDocument();
                // A missing file leaves an empty document, so a new file can be built with
                // AddRootNode and then Save.
                if (File.Exists(_XmlPath))
                {
                    try
                    {
                        _Doc.Load(_XmlPath);
                    }
                    catch (XmlException)
                    {
                        // Only XmlException is caught. After it Doc is null and any later method
                        // throws NullReferenceException, while IO errors such as a locked file
                        // still propagate.
                        _Doc = null;
                    }
                }
            }
        }

        /// <summary>
        /// 加载的xml文档
        /// </summary>
        private XmlDocument _Doc;
        public XmlDocument Doc
        {
            get { return _Doc; }
            set { _Doc = value; }
        }

        /// <summary>
        /// 未指定文件，之后给XmlPath赋值
        /// </summary>
        public XMLHelper()
        {
        }

        /// <summary>
        /// 程序目录下foldName文件夹中的xmlName文件
        /// </summary>
        /// <param name="xmlName">文件名</param>
        /// <param name="foldName">文件夹名</param>
        public XMLHelper(string xmlName, string foldName)
        {
            XmlPath = GetPath(foldName, xmlName);
        }

        /// <summary>
        /// 程序目录下foldName文件夹中xmlName文件的完整路径
        /// </summary>
        /// <param name="foldName">文件夹名</param>
        /// <param name="xmlName">文件名</param>
        /// <returns></returns>
        public static string GetPath(string foldName, string xmlName)
        {
            // BasePath already ends in a separator, so GetPath("DataXml", "a.xml") gives the
            // program folder followed by DataXml\a.xml.
            return BaseInfo.BasePath + foldName + "\\" + xmlName;
        }

        /// <summary>
        /// 保存到XmlPath
        /// </summary>
        public void Save()
        {
            _Doc.Save(_XmlPath);
        }

        /// <summary>
        /// 添加带属性的根节点
        /// </summary>
        /// <param name="rootName">根节点名</param>
        /// <param name="attrs">属性</param>
        public void AddRootNode(string rootName, Dictionary<string, string> attrs)
        {
            // XmlDocument allows one document element, so this throws if the document already has
            // a root.
            _Doc.AppendChild(CreateElement(rootName, attrs));
        }

        /// <summary>
        /// 在第一个parentName节点下添加带属性的节点
        /// </summary>
        /// <param name="parentName">父节点名</param>
        /// <param name="nodeName">节点名</param>
        /// <param name="attrs">属性</param>
        public void AddNode(string parentName, string nodeName, Dictionary<string, string> attrs)
        {
            // The indexer gives null when no element has that name, so AppendChild then throws
            // NullReferenceException.
            XmlNode parent = _Doc.GetElementsByTagName(parentName)[0];
            parent.AppendChild(CreateElement(nodeName, attrs));
        }

        /// <summary>
        /// 设置第一个nodeName节点的属性
        /// </summary>
        /// <param name="nodeName">节点名</param>
        /// <param name="attrs">属性</param>
        public void UpdateNode(string nodeName, Dictionary<string, string> attrs)
        {
            // As in AddNode, no matching element leads to NullReferenceException. Existing
            // attributes are overwritten and new ones are added.
            XmlElement node = (XmlElement)_Doc.GetElementsByTagName(nodeName)[0];
            foreach (KeyValuePair<string, string> attr in attrs)
            {
                node.SetAttribute(attr.Key, attr.Value);
            }
        }

        /// <summary>
        /// 删除属性attrName等于attrValue的所有nodeName节点
        /// </summary>
        /// <param name="nodeName">节点名</param>
        /// <param name="attrName">属性名</param>
        /// <param name="attrValue">属性值</param>
        public void DeleteNode(string nodeName, string attrName, string attrValue)
        {
            // GetElementsByTagName returns a live list, so removing nodes while iterating it would
            // shift the entries and skip some. Matches are collected first and removed afterwards.
            List<XmlElement> matches = new List<XmlElement>();
            foreach (XmlElement node in _Doc.GetElementsByTagName(nodeName))
            {
                // GetAttribute reads a missing attribute as an empty string, and the comparison is
                // an exact, case-sensitive match.
                if (node.GetAttribute(attrName) == attrValue)
                {
                    matches.Add(node);
                }
            }
            foreach (XmlElement node in matches)
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        /// <summary>
        /// 属性attrName等于attrValue的第一个nodeName节点，没有时为null
        /// </summary>
        /// <param name="nodeName">节点名</param>
        /// <param name="attrName">属性名</param>
        /// <param name="attrValue">属性值</param>
        /// <returns></returns>
        public XmlNode GetXmlNode(string nodeName, string attrName, string attrValue)
        {
            foreach (XmlElement node in _Doc.GetElementsByTagName(nodeName))
            {
                if (node.GetAttribute(attrName) == attrValue)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 按xpath（如"Datas/Data"）取第一个节点，没有时为null
        /// </summary>
        /// <param name="xpath">xpath</param>
        /// <returns></returns>
        public XmlNode GetXmlNode(string xpath)
        {
            // The xpath is evaluated from the document node, so "Datas/Data" finds a Data child of
            // the root Datas.
            return _Doc.SelectSingleNode(xpath);
        }

        /// <summary>
        /// 所有nodeName节点
        /// </summary>
        /// <param name="nodeName">节点名</param>
        /// <returns></returns>
        public XmlNodeList GetXmlNodes(string nodeName)
        {
            return _Doc.GetElementsByTagName(nodeName);
        }

        /// <summary>
        /// 第一个nodeName节点的属性，按属性名取值，没有的属性为null
        /// </summary>
        /// <param name="nodeName">节点名</param>
        /// <returns></returns>
        public NameValueCollection GetFirstXmlNodeAttrList(string nodeName)
        {
            NameValueCollection result = new NameValueCollection();
            // XmlNodeList's indexer gives null past the end, so a missing node yields an empty
            // collection instead of an exception.
            XmlNode node = _Doc.GetElementsByTagName(nodeName)[0];
            if (node != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    result.Add(attr.Name, attr.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// 创建带属性的元素
        /// </summary>
        private XmlElement CreateElement(string name, Dictionary<string, string> attrs)
        {
            XmlElement element = _Doc.CreateElement(name);
            foreach (KeyValuePair<string, string> attr in attrs)
            {
                element.SetAttribute(attr.Key, attr.Value);
            }
            return element;
        }
    }
}
