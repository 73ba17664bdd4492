using System;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace Belnelia.BPC.Windows.Forms
{

    ///<Summary>
    ///The default form of the Advanced Editor: it lists the parameters it was opened with.
    ///</Summary>
    public class AdvancedEditorForm : Form
    {
        public AdvancedEditorForm(string workspaceUrl, NameValueCollection parameters)
        {
            Text = "Advanced Editor - " + workspaceUrl;
            ListView list = new ListView();
            list.View = View.Details;
            list.Dock = DockStyle.Fill;
            list.Columns.Add("Key", 150);
            list.Columns.Add("Value", 300);
            foreach (String key in parameters.AllKeys)
                list.Items.Add(new ListViewItem(new String[] { key, parameters[key] }));
            Controls.Add(list);
        }
    }
}
