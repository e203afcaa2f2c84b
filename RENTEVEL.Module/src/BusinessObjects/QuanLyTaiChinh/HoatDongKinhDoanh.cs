/*
 * Persisted category tree in which each node points to its parent through CapCha and lists its
 * children in CapCon. The TreeListCategory base reads the hierarchy through the Parent and
 * Children overrides. NhatKyThuChi entries attach to nodes through a separate association.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp;

namespace RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh
{
    /// <summary>
    /// The list view has no detail pane, no inline editing and no new-item row.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, false, NewItemRowPosition.None)]
    [XafDisplayName("Hoạt động kinh doanh")]
    [DefaultProperty("TenHoatDong")]
    public class HoatDongKinhDoanh : TreeListCategory
    {
        /// <summary>
        /// Mapping the tree members onto CapCha and CapCon lets tree editors walk the same data
        /// that XPO persists.
        /// </summary>
        protected override ITreeNode Parent { get { return CapCha; } }
        protected override IBindingList Children { get { return CapCon; } }
        // Fields...
        HoatDongKinhDoanh capCha;
        bool thu;

        public HoatDongKinhDoanh(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }

        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Cấp cha")]
        [Association("HoatDongKinhDoanh-HoatDongKinhDoanh")]
        public HoatDongKinhDoanh CapCha
        {
            get { return capCha; }
            set { SetPropertyValue("CapCha", ref capCha, value); }
        }
        [XafDisplayName("Thu")]
        public bool Thu
        {
            get { return thu; }
            set { SetPropertyValue("Thu", ref thu, value); }
        }

        [XafDisplayName("Cấp con")]
        [Association("HoatDongKinhDoanh-HoatDongKinhDoanh")]
        [DetailViewLayout(LayoutGroupType.SimpleEditorsGroup)]
        public XPCollection<HoatDongKinhDoanh> CapCon
        {
            get { return GetCollection<HoatDongKinhDoanh>("CapCon"); }
        }

        /// <summary>
        /// Entries can pick only leaf nodes, because their lookup filters on an empty CapCon.
        /// </summary>
        [XafDisplayName("Số quỹ")]
        [Association("HoatDongKinhDoanh-NhatKyThuChi")]
        public XPCollection<NhatKyThuChi> NhatKyThuChi
        {
            get { return GetCollection<NhatKyThuChi>("NhatKyThuChi"); }
        }
    }

}
