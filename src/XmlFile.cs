/*
 * Loads an XML document from a stream or a string with external resources turned off, then offers
 * three XPath lookups: the first matching node, its inner text, or its child nodes.
 */
using UnityEngine;
using System.Xml;

public class XmlFile:XmlDocument
{
	public XmlFile(System.IO.Stream xmlFile)
	{
		// With XmlResolver set to null, Load does not fetch external resources such as DTDs the
		// document refers to.
		this.XmlResolver = null;
		this.Load(xmlFile);
	}
	
	public XmlFile(string xmlFile)
	{
		// The string goes to Load as a file path or URI, not as XML text.
		this.XmlResolver = null;
		this.Load(xmlFile);
	}
	
	public XmlNode FindNode(string xPath)
	{
		XmlNode node = SelectSingleNode(xPath);//选择单个节点
		// Null when nothing matches the XPath, so callers must check the result.
		return node;
	}
	
	public string GetNodeValue(string xPath)
	{
		// Unlike FindNode, a missing node makes the InnerText read throw NullReferenceException,
		// so the path must match.
		XmlNode xn = SelectSingleNode(xPath);
		return xn.InnerText;                   //选择单个节点的内部文本       
	}
	
	public XmlNodeList GetNodeList(string xPath)
	{
		// The node must exist. Only its direct children are returned, and text and comment nodes
		// count among them.
		XmlNodeList nodeList = SelectSingleNode(xPath).ChildNodes;              //选择该节点的所有子节点 返回一个集合
		return nodeList;
	}
}
