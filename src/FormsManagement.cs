using System;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace Belnelia.BPC.Windows.Forms
{

    public static class FormsManagement
    {
        ///<Summary>
        ///Creates the form class named formName in this namespace with the workspace url and
        ///the parameters, or returns null when there is no such form.
        ///</Summary>
        public static Form OpenForm(string formName, string workspaceUrl, NameValueCollection parameters)
        {
            Type formType = typeof(FormsManagement).Assembly.GetType(typeof(FormsManagement).Namespace + "." + formName);
            if (formType == null)
                return null;
            return (Form)Activator.CreateInstance(formType, workspaceUrl, parameters);
        }
    }
}
