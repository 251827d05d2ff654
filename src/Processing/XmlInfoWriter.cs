using System;
using System.Xml;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// Writes data to an XML document.
	/// </summary>
	public class XmlInfoWriter
	{
		private XmlDocument m_doc = null;

		/// <summary>
		/// Initialises a new instance of the XmlInfoWriter.
		/// </summary>
		/// <param name="p_type">The type of report.</param>
		public XmlInfoWriter(string p_type)
		{
			this.m_doc = new XmlDocument();
			// The declaration is added before the root element; a document takes only one root,
			// and every node later goes under "Data".
			this.m_doc.AppendChild(this.m_doc.CreateXmlDeclaration("1.0", "UTF-8", null));

			XmlNode node = this.m_doc.AppendChild(this.m_doc.CreateElement("Data"));
			CreateAttribute(node, "Type").Value = p_type;
		}

		/// <summary>
		/// Gets the document containing the report.
		/// </summary>
		public XmlDocument ResultsDocument
		{
			get { return this.m_doc; }
		}

		/// <summary>
		/// Creates the row node with no tag.
		/// </summary>
		/// <param name="p_parentNode">Parent for the newly created node.</param>
		/// <param name="p_name">Name of the row.</param>
		/// <returns>The newly created node.</returns>
		public XmlNode CreateRowNode(XmlNode p_parentNode, string p_name)
		{
			return CreateRowNode(p_parentNode, p_name, null);
		}

		/// <summary>
		/// Creates a row node as the first child of the document element.
		/// </summary>
		/// <param name="p_name">Name of the row.</param>
		/// <returns>The newly created node.</returns>
		public XmlNode CreateFirstNode(string p_name)
		{
			// Inserting before FirstChild places this row ahead of all existing rows; on an empty
			// root FirstChild is null and the row is appended.
			XmlNode newNode = this.m_doc.DocumentElement.InsertBefore(this.m_doc.CreateElement("Row"), this.m_doc.DocumentElement.FirstChild);

			CreateAttribute(newNode, "Name").Value = p_name;

			return newNode;
		}

		/// <summary>
		/// Creates the row node with a tag.
		/// </summary>
		/// <param name="p_parentNode">Parent for the newly created node.</param>
		/// <param name="p_name">Name of the row.</param>
		/// <param name="p_tag">Row tag.</param>
		/// <returns>The newly created node.</returns>
		public XmlNode CreateRowNode(XmlNode p_parentNode, string p_name, string p_tag)
		{
			XmlNode newNode = CreateNode(p_parentNode, "Row");

			CreateAttribute(newNode, "Name").Value = p_name;

			if (p_tag != null)
			{
				CreateAttribute(newNode, "Tag").Value = p_tag;
			}

			return newNode;
		}

		/// <summary>
		/// Creates the field node with no tag.
		/// </summary>
		/// <param name="p_parentNode">Parent for the newly created node.</param>
		/// <param name="p_name">Name of the field.</param>
		/// <param name="p_value">Value of the field.</param>
		public void CreateFieldNode(XmlNode p_parentNode, string p_name, string p_value)
		{
			CreateFieldNode(p_parentNode, p_name, p_value, null);
		}

		/// <summary>
		/// Creates the field node with a tag.
		/// </summary>
		/// <param name="p_parentNode">Parent for the newly created node.</param>
		/// <param name="p_name">Name of the field.</param>
		/// <param name="p_value">Value of the field.</param>
		/// <param name="p_tag">Field tag.</param>
		public void CreateFieldNode(XmlNode p_parentNode, string p_name, string p_value, string p_tag)
		{
			XmlNode node = CreateNode(p_parentNode, "Field");

			CreateAttribute(node, "Name").Value = p_name;
			// A null value leaves the attribute empty instead of throwing.
			CreateAttribute(node, "Value").Value = p_value;

			if (p_tag != null)
			{
				CreateAttribute(node, "Tag").Value = p_tag;
			}
		}

		private XmlNode CreateNode(XmlNode p_parentNode, string p_name)
		{
			// A null parent means the node is added directly under the root "Data" element.
			if (p_parentNode == null)
			{
				return this.m_doc.DocumentElement.AppendChild(this.m_doc.CreateElement(p_name));
			}
			else
			{
				return p_parentNode.AppendChild(this.m_doc.CreateElement(p_name));
			}
		}

		private XmlAttribute CreateAttribute(XmlNode p_parentNode, string p_name)
		{
			if (p_parentNode == null)
			{
				return this.m_doc.DocumentElement.Attributes.Append(this.m_doc.CreateAttribute(p_name));
			}
			else
			{
				return p_parentNode.Attributes.Append(this.m_doc.CreateAttribute(p_name));
			}
		}
	}
}
