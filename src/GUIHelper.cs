/*
 * Turns an XML document of nested Row elements into TreeView nodes, and later shows a chosen
 * node's fields in a ListView. RenderTree walks the Row elements recursively, and each new tree
 * node stores its Field children in its Tag as a list of ListRowData. RenderList reads that Tag
 * back, so it only shows rows for nodes built by RenderTree. Colours for nodes and rows come from
 * the IBehaviour supplied at construction. FindTreeNode looks up a node by its text in one
 * collection.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Evnovio.DealAxis.Client
{
    public class GUIHelper
    {
        // find a tree node with the given name
        public static TreeNode FindTreeNode(string p_nodeName, TreeNodeCollection p_nodes)
        {
            // Checks only this collection, not child nodes, and compares text exactly and
            // case-sensitively; the first match wins and null means no match.
            foreach (TreeNode node in p_nodes)
            {
                if (node.Text == p_nodeName)
                {
                    return node;
                }
            }
            return null;
        }
    }

    public class XmlRenderer
    {
        /// <summary>
        /// Maps tag strings to colours for every tree node and list row. It is called for each one,
        /// and an absent tag arrives here as an empty string.
        /// </summary>
        IBehaviour m_behaviour;
        public XmlRenderer(IBehaviour p_behaviour)
        {
            m_behaviour = p_behaviour;
        }

        public void RenderTree(XmlDocument p_doc, TreeView p_treeView)
        {
            // Starts below the document element, so its Row children become top-level nodes. Nodes
            // are appended and the view is not cleared first.
            this.FillTree(p_doc.DocumentElement, p_treeView.Nodes);
        }
        public void RenderList(TreeNode p_treeNode, ListView p_listView)
        {
            // Clearing first means selecting another node replaces the rows, and a node without a
            // list in its Tag leaves the view empty.
            p_listView.Items.Clear();
            if (p_treeNode.Tag != null)
            {
                // this is expected to be populated already
                List<ListRowData> list = p_treeNode.Tag as List<ListRowData>;
                if (list != null)
                {
                    foreach (ListRowData listRow in list)
                    {
                        Color listColour = m_behaviour.GetListColour(listRow.Tag);
                        ListViewItem item = this.CreateListViewRow(listRow.Name, listRow.Value, listColour);
                        p_listView.Items.Add(item);
                    }
                }
            }
        }

        private void FillTree(XmlNode p_xmlNode, TreeNodeCollection p_treeNodes)
        {
            // The relative XPath "Row" matches only direct Row children, so the tree's depth
            // follows the XML nesting and Field elements are skipped here.
            foreach (XmlNode xmlNode in p_xmlNode.SelectNodes("Row"))
            {
                TreeNodeCollection newParentNodes = AddTreeNode(xmlNode, p_treeNodes);
                // Recursing into the new node's child collection puts nested Rows under that node.
                this.FillTree(xmlNode, newParentNodes);
            }
        }

        private TreeNodeCollection AddTreeNode(XmlNode p_xmlNode, TreeNodeCollection p_treeNodes)
        {
            TreeNode node = this.CreateTreeNodeFromXml(p_xmlNode);
            p_treeNodes.Add(node);
            return node.Nodes;
        }

        private TreeNode CreateTreeNodeFromXml(XmlNode p_xmlNode)
        {
            TreeNode treeNode = new TreeNode();
            // Name is required and a missing one throws; Tag is optional and becomes an empty
            // string.
            treeNode.Text = this.GetXmlAttribute(p_xmlNode, "Name");
            string nodeTag = this.GetXmlAttributeSafe(p_xmlNode, "Tag");
            treeNode.ForeColor = m_behaviour.GetTreeColour(nodeTag);

            // keep a list of the node rows
            List<ListRowData> rows = new List<ListRowData>();
            // Fields keep their XML order, and that order is the order of rows in the list view.
            foreach (XmlNode fieldNode in p_xmlNode.SelectNodes("Field"))
            {
                string name = this.GetXmlAttribute(fieldNode, "Name");
                string value = this.GetXmlAttribute(fieldNode, "Value");
                string tag = this.GetXmlAttributeSafe(fieldNode, "Tag");
                rows.Add(new ListRowData(name, value, tag));
            }
            // Set on every node, even one with no fields, so RenderList then finds an empty list
            // and shows nothing.
            treeNode.Tag = rows;

            return treeNode;
        }

        // helper method to create a list view row from the supplied values
        private ListViewItem CreateListViewRow(string p_item, string p_value, Color p_colour)
        {
            ListViewItem item = new ListViewItem(p_item);
            item.ForeColor = p_colour;

            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
            subItem.Text = p_value;

            item.SubItems.Add(subItem);
            return item;
        }

        private string GetXmlAttribute(XmlNode p_xmlNode, string p_attribute)
        {
            XmlAttribute xmlAttribute = p_xmlNode.Attributes[p_attribute];
            if (xmlAttribute == null)
            {
                // The exception aborts the whole render partway, and nodes already added stay in
                // the tree.
                throw new Exception(string.Format("A field node was encountered without a '{0}' attribute", p_attribute));
            }
            return xmlAttribute.Value;
        }
        private string GetXmlAttributeSafe(XmlNode p_xmlNode, string p_attribute)
        {
            // Returning an empty string for a missing attribute means callers never get null.
            if (p_xmlNode.Attributes[p_attribute] == null)
            {
                return string.Empty;
            }
            return this.GetXmlAttribute(p_xmlNode, p_attribute);
        }
    }
}
