/*
 * A self-referencing tree of persisted nodes hangs under a BaoCaoHoatDongKinhDoanh, with CapCha as
 * the parent and CapCon as the children, and is exposed to the tree base class through Parent and
 * Children. On save, each node copies its TenHoatDong from the linked HoatDongKinhDoanh. A child
 * copies its report and date range from its parent, while a root copies its dates from its report.
 * SoTien rolls up on read: an inner node sums its children, and a leaf sums the report's
 * NhatKyThuChi entries that point at its HoatDongKinhDoanh.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;

namespace RENTEVEL.Module.BusinessObjects.Items {
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [XafDisplayName("Chi tiết BC HĐKD")]
    [XafDefaultProperty("TenHoatDong")]
    [NavigationItem("Items")]
    public class HoatDongKinhDoanhTreeList : TreeListCategory {
        public HoatDongKinhDoanhTreeList(Session session) : base(session) { }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        /// <summary>
        /// All syncing happens before base.OnSaving, so the values that get written are the copied
        /// ones. Each check compares before assigning so unchanged values raise no change
        /// notification.
        /// </summary>
        protected override void OnSaving() {
            if (HoatDongKinhDoanh != null && TenHoatDong != HoatDongKinhDoanh.TenHoatDong) {
                TenHoatDong = HoatDongKinhDoanh.TenHoatDong;
            }
            // Inheritance reads the parent's field directly, and only when the parent has a
            // report. A child of a report-less parent keeps its own BaoCaoHoatDongKinhDoanh.
            if (CapCha != null && CapCha.BaoCaoHoatDongKinhDoanh != null && BaoCaoHoatDongKinhDoanh != CapCha.baoCaoHoatDongKinhDoanh) {
                BaoCaoHoatDongKinhDoanh = CapCha.baoCaoHoatDongKinhDoanh;
            }
            // Root nodes take TuNgay and DenNgay from their report, and a root without a report
            // keeps its own dates. Children take the parent's current in-memory dates.
            if (CapCha == null) {
                if (BaoCaoHoatDongKinhDoanh != null) {
                    if (TuNgay != BaoCaoHoatDongKinhDoanh.TuNgay) {
                        TuNgay = BaoCaoHoatDongKinhDoanh.TuNgay;
                    }
                    if (DenNgay != BaoCaoHoatDongKinhDoanh.DenNgay) {
                        DenNgay = BaoCaoHoatDongKinhDoanh.DenNgay;
                    }
                }
            }
            else {
                if (TuNgay != CapCha.TuNgay) {
                    TuNgay = CapCha.TuNgay;
                }
                if (DenNgay != CapCha.DenNgay) {
                    DenNgay = CapCha.DenNgay;
                }
            }
            base.OnSaving();
        }

        /// <summary>
        /// Parent and Children adapt the CapCha and CapCon pair to the tree node contract the base
        /// class expects.
        /// </summary>
        protected override DevExpress.Persistent.Base.General.ITreeNode Parent {
            get { return CapCha; }
        }

        protected override System.ComponentModel.IBindingList Children {
            get { return CapCon; }
        }

        [XafDisplayName("Mã báo cáo")]
        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [Association("BaoCaoHoatDongKinhDoanh-HoatDongKinhDoanhTreeList")]
        public BaoCaoHoatDongKinhDoanh BaoCaoHoatDongKinhDoanh {
            get { return baoCaoHoatDongKinhDoanh; }
            set {
                SetPropertyValue<BaoCaoHoatDongKinhDoanh>("BaoCaoHoatDongKinhDoanh", ref baoCaoHoatDongKinhDoanh, value);
            }
        }

        /// <summary>
        /// CapCha and CapCon share one association name, which makes a one-to-many self relation:
        /// assigning CapCha places this node in that parent's CapCon.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInReports(true)]
        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Cấp cha")]
        [Association("HoatDongKinhDoanhTreeList-HoatDongKinhDoanhTreeList")]
        public HoatDongKinhDoanhTreeList CapCha {
            get { return capCha; }
            set {
                SetPropertyValue<HoatDongKinhDoanhTreeList>("CapCha", ref capCha, value);
            }
        }

        /// <summary>
        /// Hidden from the UI. On save, its TenHoatDong is mirrored into this node's TenHoatDong.
        /// </summary>
        [Browsable(false)]
        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Hoạt động")]
        public HoatDongKinhDoanh HoatDongKinhDoanh {
            get { return hoatDongKinhDoanh; }
            set {
                SetPropertyValue<HoatDongKinhDoanh>("HoatDongKinhDoanh", ref hoatDongKinhDoanh, value);
            }
        }

        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Từ ngày")]
        public DateTime TuNgay {
            get { return tuNgay; }
            set {
                SetPropertyValue<DateTime>("TuNgay", ref tuNgay, value);
            }
        }

        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Đến ngày")]
        public DateTime DenNgay {
            get { return denNgay; }
            set {
                SetPropertyValue<DateTime>("DenNgay", ref denNgay, value);
            }
        }

        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Số tiền")]
        public decimal SoTien
        {
            get
            {
                // While the object is saving, the stored field is returned unchanged, so the save
                // does not trigger a recursive recomputation.
                if (!IsSaving)
                {
                    // Each child's getter recurses down its own subtree. For example, children
                    // with 100 and 250 give 350.
                    if (CapCon.Count > 0)
                    {
                        soTien = CapCon.Sum(a => a.SoTien);
                    }
                    else if (BaoCaoHoatDongKinhDoanh != null && BaoCaoHoatDongKinhDoanh.NhatKyThuChi.Count > 0)
                    {
                        soTien = BaoCaoHoatDongKinhDoanh.NhatKyThuChi.Where(a => a.HoatDongKinhDoanh == HoatDongKinhDoanh).Sum(b => b.SoTien);
                    }
                }
                return soTien;
            }
            set
            {
                // An assigned value only sticks for leaves with no report entries. In every other
                // case the next read outside a save recomputes it.
                SetPropertyValue<decimal>("SoTien", ref soTien, value);
            }
        }

        [DetailViewLayout("Chi tiết hoạt động", 0)]
        [XafDisplayName("Ghi chú")]
        public string GhiChu {
            get { return ghiChu;}
            set {
                SetPropertyValue<string>("GhiChu", ref ghiChu, value);
            }
        }

        [VisibleInDetailView(false)]
        [DetailViewLayout(LayoutGroupType.SeparateTabbedGroup)]
        [XafDisplayName("Cấp con")]
        [Association("HoatDongKinhDoanhTreeList-HoatDongKinhDoanhTreeList")]
        public XPCollection<HoatDongKinhDoanhTreeList> CapCon
        {
            // GetCollection returns the XPO-managed child collection for the CapCon end of the
            // self association.
            get { return GetCollection<HoatDongKinhDoanhTreeList>("CapCon"); }
        }
        BaoCaoHoatDongKinhDoanh baoCaoHoatDongKinhDoanh;
        HoatDongKinhDoanhTreeList capCha;
        HoatDongKinhDoanh hoatDongKinhDoanh;
        DateTime tuNgay, denNgay;
        decimal soTien;
        string ghiChu;
    }
}
