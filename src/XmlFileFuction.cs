/*
 * Subclasses XmlDocument to load XML from a stream or a path and read nodes by XPath. XmlResolver
 * is cleared before each Load so no external resources are resolved.
 */
using System.IO;
using System.Xml;

public class XmlFileFuction : XmlDocument
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public XmlFileFuction(Stream param)
    {
        this.XmlResolver = null;
        this.Load(param);
    }
    public XmlFileFuction(string param)
    {
        this.XmlResolver = null;
        this.Load(param);
    }

    /// <summary>
    /// 根据路径找节点
    /// </summary>
    public XmlNode FindXMLNode(string param)
    {
        XmlNode node = this.SelectSingleNode(param);
        return node;
    }

    /// <summary>
    /// 找指定节点
    /// </summary>
    public string GetXMLNodeValue(string param)
    {
        XmlNode node = this.SelectSingleNode(param);
        // Throws NullReferenceException when nothing matches, unlike FindXMLNode, which returns
        // null.
        return node.InnerText;
    }

    public XmlNodeList GetXmlNodeList(string param)
    {
        // Returns the child nodes of the first match and throws when nothing matches.
        XmlNodeList xnl = this.SelectSingleNode(param).ChildNodes;
        return xnl;
    }
}
