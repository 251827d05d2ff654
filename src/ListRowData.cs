/*
 * Holds one Field's name, value and tag, where the tag is an empty string when absent. A list of
 * these is stored in a tree node's Tag and shown as list rows.
 */
namespace Evnovio.DealAxis.Client
{
    public class ListRowData
    {
        private string m_name;
        private string m_value;
        private string m_tag;

        public ListRowData(string p_name, string p_value, string p_tag)
        {
            m_name = p_name;
            m_value = p_value;
            m_tag = p_tag;
        }

        public string Name
        {
            get { return m_name; }
        }
        public string Value
        {
            get { return m_value; }
        }
        public string Tag
        {
            get { return m_tag; }
        }
    }
}
