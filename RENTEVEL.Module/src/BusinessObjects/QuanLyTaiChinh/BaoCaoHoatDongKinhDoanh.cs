/*
 * Defines a stored business-activity report that copies the HoatDongKinhDoanh hierarchy into tree
 * nodes owned by the report and totals them. The sync action copies each top-level
 * HoatDongKinhDoanh and its direct children into HoatDongKinhDoanhTreeList nodes linked to this
 * report. It then sums the root nodes' SoTien into TongThuNhap or TongChiPhi according to the
 * activity's Thu flag. ConLai is derived from those totals and GiamTruDoanhThu on every read, and
 * NhatKyThuChi is a fresh query over the TuNgay–DenNgay range rather than a stored link. HoanThanh
 * stops the tree from being synced but not the totals from being recomputed.
 */
using System;
using System.Linq;
using System.Data;

using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using RENTEVEL.Module.BusinessObjects.Items;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [XafDisplayName("Báo cáo HĐKD")]
    [XafDefaultProperty("TenBaoCao")]
    [NavigationItem("Quản lý Tài chính")]
    public class BaoCaoHoatDongKinhDoanh : MasterBaseObject
    {
        public BaoCaoHoatDongKinhDoanh(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Runs as an XAF action on the current report, and AutoCommit makes the framework commit
        /// the session after it returns, so the new nodes and totals are saved together. The sync
        /// is skipped when HoanThanh is set, but the totals are still recomputed from whatever
        /// nodes already exist.
        /// </summary>
        [Action(Caption = "Đồng bộ dữ liệu", ConfirmationMessage = "Are you sure?", ImageName = "Action_Grant", AutoCommit = true)]
        public void ActionDongBoDuLieuMethod()
        {
            if (!HoanThanh)
            {
                // Loads every HoatDongKinhDoanh in the session, whatever TuNgay and DenNgay are
                // set to, and only the roots (CapCha null) are copied below.
                XPCollection<HoatDongKinhDoanh> items = new XPCollection<HoatDongKinhDoanh>(Session);
                if (items.Count > 0)
                {
                    foreach (var itemHDKD in items)
                    {
                        if (itemHDKD.CapCha == null)
                        {
                            // Both branches build the same node; the empty-collection branch only
                            // skips the duplicate lookup, which could not match anything yet.
                            if (HoatDongKinhDoanhTreeList.Count == 0)
                            {
                                HoatDongKinhDoanhTreeList itemNew = new HoatDongKinhDoanhTreeList(Session);
                                itemNew.HoatDongKinhDoanh = itemHDKD;
                                HoatDongKinhDoanhTreeList.Add(itemNew);

                                // Only one level of children is copied, so the grandchildren of a
                                // root get no node here.
                                if (itemHDKD.CapCon.Count > 0)
                                {
                                    foreach (var itemCon in itemHDKD.CapCon)
                                    {
                                        HoatDongKinhDoanhTreeList itemNewCon = new HoatDongKinhDoanhTreeList(Session);
                                        itemNewCon.HoatDongKinhDoanh = itemCon;
                                        itemNew.CapCon.Add(itemNewCon);
                                    }
                                }
                            }
                            else
                            {
                                // A root that already has a node is skipped entirely, children
                                // included, so children added to that activity after the first
                                // sync are not picked up by later runs. The lookup compares object
                                // references in memory.
                                if (HoatDongKinhDoanhTreeList.Where(a => a.HoatDongKinhDoanh == itemHDKD).FirstOrDefault() == null)
                                {
                                    HoatDongKinhDoanhTreeList itemNew = new HoatDongKinhDoanhTreeList(Session);
                                    itemNew.HoatDongKinhDoanh = itemHDKD;
                                    HoatDongKinhDoanhTreeList.Add(itemNew);

                                    if (itemHDKD.CapCon.Count > 0)
                                    {
                                        foreach (var itemCon in itemHDKD.CapCon)
                                        {
                                            HoatDongKinhDoanhTreeList itemNewCon = new HoatDongKinhDoanhTreeList(Session);
                                            itemNewCon.HoatDongKinhDoanh = itemCon;
                                            itemNew.CapCon.Add(itemNewCon);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only root nodes are summed, so child amounts count only through whatever the root
            // node's SoTien holds. Example: roots with Thu true and SoTien 100 and 50, plus one
            // with Thu false and SoTien 30, give TongThuNhap 150 and TongChiPhi 30. Any activity
            // whose Thu is not true, including one left unset, counts as cost.
            if (HoatDongKinhDoanhTreeList.Count > 0)
            {
                TongThuNhap = HoatDongKinhDoanhTreeList.Where(a => a.HoatDongKinhDoanh.Thu == true).Where(c => c.CapCha == null).Sum(b => b.SoTien);
                TongChiPhi = HoatDongKinhDoanhTreeList.Where(a => a.HoatDongKinhDoanh.Thu != true).Where(c => c.CapCha == null).Sum(b => b.SoTien);
            }
        }

        // Fields...
        private string maBaoCao;
        private string tenBaoCao;
        private DateTime tuNgay;
        private DateTime denNgay;
        private decimal tongThuNhap;
        private decimal tongChiPhi;
        private decimal giamTruDoanhThu;
        private decimal conLai;
        private string ghiChu;
        private bool hoanThanh;

        [XafDisplayName("Mã báo cáo")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public string MaBaoCao
        {
            get
            {
                return maBaoCao;
            }
            set
            {
                SetPropertyValue("MaBaoCao", ref maBaoCao, value);
            }
        }

        [XafDisplayName("Tên báo cáo")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public string TenBaoCao
        {
            get
            {
                return tenBaoCao;
            }
            set
            {
                SetPropertyValue("TenBaoCao", ref tenBaoCao, value);
            }
        }

        [XafDisplayName("Từ ngày")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        [RuleRequiredField]
        public DateTime TuNgay
        {
            get
            {
                return tuNgay;
            }
            set
            {
                SetPropertyValue("TuNgay", ref tuNgay, value);
            }
        }

        [XafDisplayName("Đến ngày")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        [RuleRequiredField]
        public DateTime DenNgay
        {
            get
            {
                return denNgay;
            }
            set
            {
                SetPropertyValue("DenNgay", ref denNgay, value);
            }
        }

        /// <summary>
        /// Read-only in the UI and set only by the sync action, so this value stays stale until the
        /// action runs again.
        /// </summary>
        [XafDisplayName("Tổng thu nhập")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        [ModelDefault("AllowEdit", "False")]
        public decimal TongThuNhap
        {
            get
            {
                return tongThuNhap;
            }
            set
            {
                SetPropertyValue("TongThuNhap", ref tongThuNhap, value);
            }
        }

        [XafDisplayName("Tổng chi phí")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        [ModelDefault("AllowEdit", "False")]
        public decimal TongChiPhi
        {
            get
            {
                return tongChiPhi;
            }
            set
            {
                SetPropertyValue("TongChiPhi", ref tongChiPhi, value);
            }
        }

        [XafDisplayName("Giảm trừ doanh thu")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public decimal GiamTruDoanhThu
        {
            get
            {
                return giamTruDoanhThu;
            }
            set
            {
                SetPropertyValue("GiamTruDoanhThu", ref giamTruDoanhThu, value);
            }
        }

        /// <summary>
        /// Recomputed and written into the field on every read, so any value passed to the setter
        /// is replaced at the next get; with TongThuNhap 150, TongChiPhi 30 and GiamTruDoanhThu 20,
        /// it reads 100.
        /// </summary>
        [XafDisplayName("Còn lại")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public decimal ConLai
        {
            get
            {
                conLai = TongThuNhap - TongChiPhi - GiamTruDoanhThu;
                return conLai;
            }
            set
            {
                SetPropertyValue("ConLai", ref conLai, value);
            }
        }

        [DetailViewLayout("Thông tin khách hàng", 0)]
        [XafDisplayName("Ghi chú")]
        public string GhiChu
        {
            get
            {
                return ghiChu;
            }
            set
            {
                SetPropertyValue("GhiChu", ref ghiChu, value);
            }
        }

        /// <summary>
        /// When set, the sync action stops adding nodes; it does not lock the other fields against
        /// editing.
        /// </summary>
        [XafDisplayName("Hoàn thành")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public bool HoanThanh
        {
            get { return hoanThanh; }
            set { SetPropertyValue(nameof(HoanThanh), ref hoanThanh, value); }
        }

        /// <summary>
        /// Nodes owned by this report through the named association; the sync action adds to this
        /// collection, and the totals read only the nodes whose CapCha is null.
        /// </summary>
        [XafDisplayName("Chi tiết hoạt động")]
        [DetailViewLayout(DevExpress.ExpressApp.Model.LayoutGroupType.Vertical)]
        [Association("BaoCaoHoatDongKinhDoanh-HoatDongKinhDoanhTreeList")]
        public XPCollection<HoatDongKinhDoanhTreeList> HoatDongKinhDoanhTreeList
        {
            get
            {
                return GetCollection<HoatDongKinhDoanhTreeList>("HoatDongKinhDoanhTreeList");
            }
        }

        /// <summary>
        /// Not an association: every read builds a new collection from the current TuNgay and
        /// DenNgay. It keeps only entries that have a HoatDongKinhDoanh and sorts them by
        /// ThoiGianThucHien in ascending order.
        /// </summary>
        [XafDisplayName("Sổ quỹ chung")]
        [ModelDefault("AllowEdit", "False")]
        public XPCollection<NhatKyThuChi> NhatKyThuChi
        {
            get
            {
                // Both days are included: entries at any time of DenNgay's day are kept.
                CriteriaOperator criteria = CriteriaOperator.Parse("[HoatDongKinhDoanh] is not null AND [ThoiGianThucHien] >= ? AND [ThoiGianThucHien] < ?",
            new OperandValue(TuNgay), new OperandValue(DenNgay.Date.AddDays(1)));
                // The lower bound uses TuNgay with its time part, so if TuNgay carries a time,
                // earlier entries on that same day are left out.
                XPCollection<NhatKyThuChi> items = new XPCollection<NhatKyThuChi>(Session, criteria);

                items.Sorting.Add(new SortProperty("ThoiGianThucHien", SortingDirection.Ascending));
                return items;
            }
        }

    }
}
