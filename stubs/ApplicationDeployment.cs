// Stand-in for ClickOnce, which Mono lacks: the deployment is read from the environment.
// CLICKONCE_UPDATE_LOCATION set means network deployed; CLICKONCE_ACTIVATION_URI is the
// activation address.
using System;

namespace System.Deployment.Application
{

    public class ApplicationDeployment
    {
        public static bool IsNetworkDeployed
        {
            get { return Environment.GetEnvironmentVariable("CLICKONCE_UPDATE_LOCATION") != null; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { return new ApplicationDeployment(); }
        }

        public Uri UpdateLocation
        {
            get { return new Uri(Environment.GetEnvironmentVariable("CLICKONCE_UPDATE_LOCATION")); }
        }

        public Uri ActivationUri
        {
            get
            {
                String uri = Environment.GetEnvironmentVariable("CLICKONCE_ACTIVATION_URI");
                return uri == null ? null : new Uri(uri);
            }
        }
    }
}
