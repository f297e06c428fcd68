using System;
using System.Windows;
using Tormeto.SP.UI.Analys.Data;

namespace Tormeto.SP.UI.Analys
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;

            InitializeComponent();
        }

        /// <summary>
        /// The hosting SharePoint page passes two InitParams: ServiceUrl, the analysis service's
        /// address, and IsAdmin, "true" for a user who may save and overwrite shared queries.
        /// Without ServiceUrl no service call is made; without IsAdmin the admin paths stay closed.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string serviceUrl;
            if (e.InitParams.TryGetValue("ServiceUrl", out serviceUrl))
                AnalyseServiceWrapper.Instance.ServiceUrl = serviceUrl;

            string isAdmin;
            bool hasAdminPrivileges;
            UserInfo.Instance.HasAdminPriveleges = e.InitParams.TryGetValue("IsAdmin", out isAdmin)
                && bool.TryParse(isAdmin, out hasAdminPrivileges) && hasAdminPrivileges;

            this.RootVisual = new MainPage();
        }
    }
}
