/*
 * Adapts rows to ITreeNode: each explicit interface member forwards to a protected or stored
 * member of the row, so the tree reads parent, children and name while subclasses keep Parent and
 * Children off their public surface.
 */
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.Persistent.Base.General;
using DevExpress.ExpressApp.DC;

namespace RENTEVEL.Module.BusinessObjects
{
    /// <summary>
    /// Base for tree-list rows. Subclasses supply Parent and Children, and TenHoatDong serves as
    /// the node name shown in the tree.
    /// </summary>
    [NonPersistent]
    public abstract class TreeListCategory : MasterBaseObject, ITreeNode
    {
        protected abstract ITreeNode Parent
        {
            get;
        }

        protected abstract IBindingList Children
        {
            get;
        }

        public TreeListCategory(Session session)
            : base(session)
        {
        }

        string tenHoatDong;
        [XafDisplayName("Hoạt động")]
        public string TenHoatDong
        {
            get { return tenHoatDong; }
            // SetPropertyValue raises change notification, so a renamed row reports the change to
            // bound views.
            set { SetPropertyValue("TenHoatDong", ref tenHoatDong, value); }
        }

        IBindingList ITreeNode.Children
        {
            get
            {
                return Children;
            }
        }

        string ITreeNode.Name
        {
            get
            {
                // A row with a null TenHoatDong yields a null node name.
                return TenHoatDong;
            }
        }

        ITreeNode ITreeNode.Parent
        {
            get
            {
                return Parent;
            }
        }
    }
}
