/*
 * Builds and runs the desktop application. The module and the security strategy have to be in
 * place before Setup, which reads both. The strategy uses PermissionPolicyUser and
 * PermissionPolicyRole with standard user-name-and-password logon. Start follows Setup.
 */
using System;

using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Win;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using RENTEVEL.Module;

namespace HAN.Win
{
    static class Program
    {
        /// <summary>
        /// The application's start: the RENTEVEL module with standard authentication.
        /// </summary>
        [STAThread]
        static void Main()
        {
            WinApplication winApplication = new WinApplication();
            winApplication.Modules.Add(new RENTEVELModule());
            winApplication.Security = new SecurityStrategyComplex(typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), new AuthenticationStandard());
            winApplication.Setup();
            winApplication.Start();
        }
    }
}
