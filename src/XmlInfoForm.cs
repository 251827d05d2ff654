using System;
using System.Windows.Forms;
using System.Xml;

namespace Evnovio.DealAxis.Client
{
    /// <summary>
    /// Shows a report written by XmlInfoWriter: its rows as a tree, and the fields of the selected
    /// row as a list, titled and coloured by the behaviour of the report's Type.
    /// </summary>
    public partial class XmlInfoForm : Form
    {
        private XmlDocument m_document;
        private IBehaviour m_behaviour;
        private XmlRenderer m_renderer;

        /// <summary>
        /// When p_standalone is false the form is kept out of the taskbar; when true it is centred
        /// and gets its own taskbar button.
        /// </summary>
        public XmlInfoForm(XmlDocument p_document, bool p_standalone, bool p_imported)
        {
            this.InitializeComponent();

            if (p_standalone == true)
            {
                this.StartPosition = FormStartPosition.CenterScreen;
                this.ShowInTaskbar = true;
            }
            else
            {
                this.ShowInTaskbar = false;
            }

            m_document = p_document;
            m_behaviour = XmlInfoForm.CreateBehaviour(p_document.DocumentElement.GetAttribute("Type"));
            m_renderer = new XmlRenderer(m_behaviour);
            this.Text = m_behaviour.GetTitle(p_imported);
        }

        /// <summary>
        /// Picks the behaviour for the Type that XmlInfoWriter wrote into the root element.
        /// </summary>
        private static IBehaviour CreateBehaviour(string p_type)
        {
            switch (p_type)
            {
                case "CODEACCESS":
                    return new CodeAccessBehaviour();
                case "SYSTEMINFO":
                    return new SystemInfoBehaviour();
                case "ERROR":
                    return new ErrorBehaviour();
                default:
                    throw new Exception(string.Format("Unknown report type '{0}'", p_type));
            }
        }

        private void XmlInfoForm_OnLoad(object sender, EventArgs e)
        {
            m_renderer.RenderTree(m_document, this.treeView);
            m_behaviour.InitialiseTreeView(this.treeView);
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            m_renderer.RenderList(e.Node, this.listView);
        }
    }
}
