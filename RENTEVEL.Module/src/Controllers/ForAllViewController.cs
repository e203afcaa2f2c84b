/*
 * A view controller active in every view that hides completed NhatKyThuChi entries from list views
 * for users in the "Kế toán nhập liệu" role. It does this by adding a criterion to the list's
 * collection source when the view is activated.
 */
using System;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Security;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;

// For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/clsDevExpressExpressAppViewControllertopic

namespace RENTEVEL.Module.Controllers
{
    public class ForAllViewController : ViewController
    {
        private System.ComponentModel.IContainer components;

        public ForAllViewController()
        {
            InitializeComponent();
        }

        protected override void OnActivated()
        {
            // The && chain short-circuits, so the role check, which casts the current user to
            // ISecurityUserWithRoles, runs only for NhatKyThuChi list views. Storing under the key
            // Filter1 replaces any earlier criterion with that key and combines with the source's
            // other criteria; the rows kept are those whose HoanThanh is null or false.
            if (View is ListView
                && View.ObjectTypeInfo.Type == typeof(NhatKyThuChi)
                && ((ISecurityUserWithRoles)SecuritySystem.CurrentUser).IsUserInRole("Kế toán nhập liệu"))
            {
                ((ListView)View).CollectionSource.Criteria["Filter1"] 
                        = CriteriaOperator.Parse("[HoanThanh] is null OR [HoanThanh] == false");
            }
            base.OnActivated();
        }
        protected override void OnViewControlsCreated()
        {
            // Access and customize the target View control.
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            // Unsubscribe from previously subscribed events and release other references and resources.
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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
