using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;


// For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/clsDevExpressExpressAppViewControllertopic

namespace RENTEVEL.Module.Controllers
{
    /// <summary>
    /// Subscribes to Reloaded on activation and unsubscribes in OnDeactivated.
    /// </summary>
    public class QuanLyRuouGuiViewController : ViewController
    {
        private System.ComponentModel.IContainer components;

        public QuanLyRuouGuiViewController()
        {
            InitializeComponent();
            // Target required Views (via the TargetXXX properties) and create their Actions.
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // Perform various tasks depending on the target View.
            ObjectSpace.Reloaded += ObjectSpace_Reloaded;
        }

        /// <summary>
        /// The handler is empty. It only reacts when the object space reloads.
        /// </summary>
        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
        }

        protected override void OnViewControlsCreated()
        {
            // Access and customize the target View control.
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            // Unsubscribe from previously subscribed events and release other references and resources.
            ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
            base.OnDeactivated();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nothing is created here, so components stays null and Dispose skips it.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
