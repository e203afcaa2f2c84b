/*
 * Adds a sign-up action to the logon window. The controller and its action target
 * AuthenticationStandardLogonParameters, so they appear only where that logon object is shown, in
 * the PopupActions category.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;

namespace RENTEVEL.Module.Controllers
{
    public class LogonWindowViewController : ViewController
    {
        private System.ComponentModel.IContainer components;
        private SimpleAction signUpAction;

        public LogonWindowViewController()
        {
            InitializeComponent();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        /// <summary>
        /// Hands the sign-up address to Process.Start, so the page opens outside the application
        /// and nothing comes back to the logon window.
        /// </summary>
        private void signUpAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            System.Diagnostics.Process.Start("https://signup.example/signup?client_id=YOUR_CLIENT_ID&response_type=code&scope=phone+email+openid+aws.cognito.signin.user.admin+profile&redirect_uri=https://shop.example/");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            signUpAction = new SimpleAction();
            signUpAction.Caption = "Đăng ký";
            signUpAction.Category = "PopupActions";
            signUpAction.ConfirmationMessage = null;
            signUpAction.Id = "fce35ced-c94d-4d98-9051-7d864576062e";
            signUpAction.TargetObjectType = typeof(AuthenticationStandardLogonParameters);
            signUpAction.ToolTip = null;
            signUpAction.Execute += new SimpleActionExecuteEventHandler(signUpAction_Execute);
            Actions.Add(signUpAction);
            TargetObjectType = typeof(AuthenticationStandardLogonParameters);
        }
    }
}
