using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Reflection;
using System.Deployment.Application;
using System.Text.RegularExpressions;
using System.Text;
using log4net;
using log4net.Core;
using System.IO;
using log4net.Config;
using Belnelia.Enterprise;
using Belnelia.BPC.Windows.Forms;

namespace Belnelia.BPC.Windows.AdvancedEditor
{

    public class MainClass
    {
        static readonly ILog diagnosticLog = LogManager.GetLogger(typeof(MainClass));

        ///<Summary>
        ///
        ///This is an entry point for BPCWebAdmin Advanced Editor, we will parse parameters accordingly to the way how we call the Advanced
        ///with these rules. 
        /// 1. For ClickOnce deployment the parameters are passed through the querystring
        ///    (hostname, workspace(optional), form(optional) and further key=value pairs).
        ///    When called directly from command ( regular desktop application workflow) the order of args is
        ///    web services url, form name and an optional string of key=value pairs.
        /// 2. The first thing we will do here is build the Web Services Url for ClickOnce case, 
        ///    other wise we will keep the args[0] and args[1] as they have been built already.
        ///</Summary>
        [STAThread]
        static void Main(string[] args)
        {

            // AppName must be set before configuring log4net so that layouts or file names
            // referring to it pick up the value.
            GlobalContext.Properties["AppName"] = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            // The config file beside the executable is watched, so logging changes take effect
            // without a restart.
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Assembly.GetEntryAssembly().Location + ".config"));
            LogHelper.Entering(diagnosticLog, Level.Debug);
            //this is a default name of Advanced editor that will be loaded for ClickOnce deployment
            //just in case if the name of the form will be not passed as a parameter.
            String formName = "";
            String workspaceUrl = "";
            String defaultFormName = "AdvancedEditorForm";
            String hostName = "";
            String webServiceUrl = "";

            try
            {
                Application.EnableVisualStyles();
                NameValueCollection nvc = new NameValueCollection();
                if (ApplicationDeployment.IsNetworkDeployed)
                {

                    // Without an activation address the host falls back to the deployment's update
                    // location with the BPCWebAdmin workspace.
                    if (ApplicationDeployment.CurrentDeployment.ActivationUri != null)
                    {
                        string qs = ApplicationDeployment.CurrentDeployment.ActivationUri.ToString();
                        //Parse parameters that are passed in QueryString - this is true for ClickOnce from BPCWebAdmin  
                        if (qs.IndexOf("?") > 0)
                        {
                            //Reg Exp will populate hash table with keys=values
                            foreach (Match m in Regex.Matches(qs, @"(?<Key>[^=#&?]+)=(?<Value>[^=#&]*)"))
                                nvc.Add(m.Groups["Key"].ToString(), m.Groups["Value"].ToString());

                        }
                        else
                        {
                            // An address with no query string carries no parameters, so the same
                            // defaults as an absent activation address apply.
                            nvc.Add("hostname", ApplicationDeployment.CurrentDeployment.UpdateLocation.Host);
                            nvc.Add("workspace", "BPCWebAdmin");
                        }
                    }
                    else
                    {
                        nvc.Add("hostname", ApplicationDeployment.CurrentDeployment.UpdateLocation.Host);
                        nvc.Add("workspace", "BPCWebAdmin");
                    }
                    //validation
                    if ((nvc["hostname"] == null) || (nvc["hostname"] == string.Empty))
                    {
                        // Only the ClickOnce path checks the host; on the command-line path
                        // args[0] is used as given.
                        throw new ArgumentException("Excpecting parameter: Hostname.");
                    }

                    //get hostname/url of the bpc webservices from querystring for ClickOnce deployment
                    hostName = nvc["hostname"].Trim();
                    webServiceUrl = "http://" + hostName + "/" +
                        "BPCS95Webservices" +
                        "/" +
                        "BPCS95WebService.asmx";
                    // A blank or whitespace-only workspace falls back to the bare service address,
                    // with no workspaceAlias query.
                    if ((nvc["workspace"] != null) && (nvc["workspace"].Trim().Length > 0))
                        workspaceUrl = webServiceUrl + "?workspaceAlias=" + nvc["workspace"];
                    else
                        workspaceUrl = webServiceUrl;
                    // Workspace and form are taken out of the collection so that only the extra
                    // key=value pairs reach the opened form.
                    nvc.Remove("workspace");
                    //get form name, or if form name is not passed use default one.
                    if ((nvc["form"] == null) || (nvc["form"] == string.Empty))
                    {
                        formName = defaultFormName;
                    }
                    else
                    {
                        formName = nvc["form"];
                    }
                    nvc.Remove("form");

                }
                else if (args.Length > 1)
                {
                    //the first parameter is the web services url, the second one the form name
                    //and the optional third one the key=value pairs as in a querystring
                    workspaceUrl = args[0];

                    formName = args[1];
                    // A fourth or later argument is ignored.
                    if (args.Length > 2)
                    {
                        //Reg Exp will populate hash table with keys=values
                        foreach (Match m in Regex.Matches(args[2], @"(?<Key>[^=#&?]+)=(?<Value>[^=#&]*)"))
                            nvc.Add(m.Groups["Key"].ToString(), m.Groups["Value"].ToString());
                    }
                }
                else
                {
                    // With fewer than two arguments the workspace address stays empty and the
                    // default form opens with no parameters.
                    formName = defaultFormName;
                }
                //OpenForm
                Form frm = FormsManagement.OpenForm(formName, workspaceUrl, nvc);
                // A null form means the name was not resolved, which is reported through the same
                // error path as any other startup failure.
                if (frm != null)
                {
                    // Application.Run blocks until the form closes, so the exit log entry below is
                    // written only after the editor ends.
                    Application.Run(frm);
                }
                else
                    throw new Exception("The form name that was provided could not be found: " + formName);

            }

            catch (Exception ex)
            {
                //capture exptions and log them inot the log file.
                HandleException(ex);
            }
            LogHelper.Exiting(diagnosticLog, Level.Debug);
        }

        /// <summary>
        /// Handles exceptions like Workbook Exceptions that are thrown on the server
        /// and can be detected here on the client
        /// </summary>
        /// <param name="ex">Thrown exception</param>
        public static void HandleException(Exception ex)
        {
            StringBuilder s = new StringBuilder();

            // When an inner exception exists, only its details are shown to the user, while the
            // full outer exception is logged.
            if (ex.InnerException != null)
            {
                s.Append("Error Message: " + ex.InnerException.Message);
                s.Append("\nError Source:" + ex.InnerException.Source);
                s.Append("\nError Stack Trace:" + ex.InnerException.StackTrace);
            }
            else
            {
                s.Append("Error Message: " + ex.Message);
                s.Append("\nError Source:" + ex.Source);
                s.Append("\nError Stack Trace:" + ex.StackTrace);
            }
            // Logging precedes the modal message box so the error is recorded even if the user
            // never dismisses the dialog.
            diagnosticLog.Error("Unexpected exception", ex);

            MessageBox.Show(s.ToString(), "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }
    }
}
