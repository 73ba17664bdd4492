/*
 * Tests run the program's non-public static Main through reflection on its own STA thread, read
 * each visible form when the application goes idle, and close it. ClickOnce runs are simulated by
 * setting the two environment variables that ApplicationDeployment reads, and clearing them
 * afterwards. Startup failures are checked through a log4net MemoryAppender that is set up once
 * and emptied before each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Belnelia.BPC.Windows.AdvancedEditor.Tests
{

    // One class, so that the open forms and the stand-in's variables are never shared by
    // tests running in parallel.
    public class MainClassTests
    {
        /// <summary>
        /// Receives every log event once BasicConfigurator runs; Start clears it, so LoggedError
        /// only sees events from the most recent run.
        /// </summary>
        static readonly MemoryAppender memory = new MemoryAppender();
        const String Url = "http://localhost/BPCS95Webservices/BPCS95WebService.asmx?workspaceAlias=Demo";
        const String Service = "http://{0}/BPCS95Webservices/BPCS95WebService.asmx";
        const String App = "http://dep/app/AdvancedEditor.application";

        static MainClassTests()
        {
            BasicConfigurator.Configure(memory);
        }

        ///<Summary>
        ///Starts Main with the arguments a user types; each form it opens is read when idle
        ///and closed. Returns the titles and the "key=value" rows seen.
        ///</Summary>
        static List<String> Start(params String[] args)
        {
            List<String> seen = new List<String>();
            memory.Clear();
            // Windows Forms needs an STA thread, set before Start; Join blocks until Main returns
            // and every form has been read.
            Thread thread = new Thread(() =>
            {
                EventHandler idle = (sender, e) =>
                {
                    // ToArray takes a copy because Close changes OpenForms while the loop runs;
                    // the Visible filter skips forms that have not been shown yet.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                    {
                        seen.Add(form.Text);
                        foreach (ListView list in form.Controls.OfType<ListView>())
                            foreach (ListViewItem item in list.Items)
                                seen.Add(item.Text + "=" + item.SubItems[1].Text);
                        form.Close();
                    }
                };
                Application.Idle += idle;
                // The string array is wrapped in an object array so Invoke passes it as Main's
                // single argument instead of spreading it.
                typeof(MainClass).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
                Application.Idle -= idle;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return seen;
        }

        ///<Summary>
        ///Starts Main as a ClickOnce deployment through the stand-in's variables.
        ///</Summary>
        static List<String> StartDeployed(String activationUri, String updateLocation = App)
        {
            // Setting the update location makes IsNetworkDeployed true; the finally block resets
            // both variables to null so later tests run undeployed.
            Environment.SetEnvironmentVariable("CLICKONCE_UPDATE_LOCATION", updateLocation);
            Environment.SetEnvironmentVariable("CLICKONCE_ACTIVATION_URI", activationUri);
            try
            {
                return Start();
            }
            finally
            {
                Environment.SetEnvironmentVariable("CLICKONCE_UPDATE_LOCATION", null);
                Environment.SetEnvironmentVariable("CLICKONCE_ACTIVATION_URI", null);
            }
        }

        static String LoggedError()
        {
            // Single fails unless exactly one logged event carries an exception.
            return memory.GetEvents().Single(e => e.ExceptionObject != null).ExceptionObject.Message;
        }

        [Fact]
        public void CommandLineOpensTheFormWithItsParameters()
        {
            String[] expected = { "Advanced Editor - " + Url, "a=1", "b=2" };
            Assert.Equal(expected, Start(Url, "AdvancedEditorForm", "a=1&b=2"));
            // A fourth argument after the parameters does not change the result.
            Assert.Equal(expected, Start(Url, "AdvancedEditorForm", "a=1&b=2", "ignored"));
        }

        [Fact]
        public void NoArgumentsOpenTheDefaultFormEmpty()
        {
            Assert.Equal(new[] { "Advanced Editor - " }, Start());
        }

        [Fact]
        public void ClickOnceTakesTheParametersFromTheActivationAddress()
        {
            Assert.Equal(new[] { "Advanced Editor - " + String.Format(Service, "srv") + "?workspaceAlias=Sales", "hostname=srv", "k=v" },
                StartDeployed(App + "?hostname=srv&workspace=Sales&form=AdvancedEditorForm&k=v"));
            Assert.Equal(new[] { "Advanced Editor - " + String.Format(Service, "srv2"), "hostname=srv2" },
                StartDeployed(App + "?hostname=srv2"));
            // With no activation address, ActivationUri is null, and the expected title uses the
            // update location's host "dep" and the alias BPCWebAdmin.
            Assert.Equal(new[] { "Advanced Editor - " + String.Format(Service, "dep") + "?workspaceAlias=BPCWebAdmin", "hostname=dep" },
                StartDeployed(null, "http://dep/app/"));
        }

        [Fact]
        public void StartupErrorsAreLoggedAndShown()
        {
            Assert.Equal(new[] { "Application Error" }, Start(Url, "NoSuchForm"));
            Assert.Equal("The form name that was provided could not be found: NoSuchForm", LoggedError());
            // The address has no hostname, so an error is expected.
            Assert.Equal(new[] { "Application Error" }, StartDeployed(App + "?workspace=Sales&k=v"));
            Assert.Equal("Excpecting parameter: Hostname.", LoggedError());
        }
    }
}
