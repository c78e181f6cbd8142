// Stands in for the Windows Runtime XML DOM (Windows.Data.Xml.Dom) that toast content is built
// with, which is not served for net48 on these machines. The document is a System.Xml document
// underneath, so the toast XML is really built.
namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// A node of the document.
    /// </summary>
    public interface IXmlNode
    {
        /// <summary>
        /// Adds newChild as the last child of this node and returns it.
        /// </summary>
        IXmlNode AppendChild(IXmlNode newChild);
    }

    /// <summary>
    /// Node kinds share this wrapper of the System.Xml node they stand for.
    /// </summary>
    public abstract class XmlDomNode : IXmlNode
    {
        internal readonly System.Xml.XmlNode m_Node;

        internal XmlDomNode(System.Xml.XmlNode node)
        {
            m_Node = node;
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            m_Node.AppendChild(((XmlDomNode)newChild).m_Node);
            return newChild;
        }
    }

    public class XmlElement : XmlDomNode
    {
        internal XmlElement(System.Xml.XmlElement element) : base(element)
        {
        }

        public void SetAttribute(string attributeName, string attributeValue)
        {
            ((System.Xml.XmlElement)m_Node).SetAttribute(attributeName, attributeValue);
        }
    }

    public class XmlText : XmlDomNode
    {
        internal XmlText(System.Xml.XmlText text) : base(text)
        {
        }
    }

    /// <summary>
    /// Elements found by tag name, in document order.
    /// </summary>
    public class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList m_Nodes;

        internal XmlNodeList(System.Xml.XmlNodeList nodes)
        {
            m_Nodes = nodes;
        }

        public uint Length
        {
            get { return (uint)m_Nodes.Count; }
        }

        public IXmlNode this[int index]
        {
            get { return new XmlElement((System.Xml.XmlElement)m_Nodes[index]); }
        }
    }

    public class XmlDocument
    {
        private readonly System.Xml.XmlDocument m_Document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            m_Document.LoadXml(xml);
        }

        /// <summary>
        /// Returns the document as XML text.
        /// </summary>
        public string GetXml()
        {
            return m_Document.OuterXml;
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(m_Document.GetElementsByTagName(tagName));
        }

        public XmlElement CreateElement(string tagName)
        {
            return new XmlElement(m_Document.CreateElement(tagName));
        }

        public XmlText CreateTextNode(string data)
        {
            return new XmlText(m_Document.CreateTextNode(data));
        }
    }
}
