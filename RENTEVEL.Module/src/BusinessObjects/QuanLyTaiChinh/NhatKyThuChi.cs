/*
 * Persisted income or expense entry that links a DanhSachQuan, an income account, an expense
 * account, a partner, a HoatDongKinhDoanh node and an amount. Saving an entry asks each linked
 * account to recompute its totals. ActionMethod detaches an expense entry from its income account
 * and then recomputes that account. MaDoiTuong is derived from ThoiGianThucHien on every read and
 * serves as the entry's display text. PhanLoai is hidden from views but decides what ActionMethod
 * does.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DNQUtilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security;
using RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;

namespace RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh
{
    /// <summary>
    /// DefaultProperty names MaDoiTuong, so lookups and captions show the timestamp-based code
    /// rather than a stored value.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, false, NewItemRowPosition.None)]
    [XafDisplayName("Nhật ký thu chi")]
    [DefaultProperty("MaDoiTuong")]
    public class NhatKyThuChi : MasterBaseObject
    {
        // Fields...
        string maDoiTuong;
        DanhSachQuan tenQuan;
        DanhSachTaiKhoan soTaiKhoan;
        DanhSachTaiKhoan soTaiKhoanChi;
        DateTime thoiGianThucHien;
        string noiDung;
        decimal soTien;
        PhanLoaiThuChi phanLoai;
        NhaCungCap nhaCungCap;
        KhachHang khachHang;
        HoatDongKinhDoanh hoatDongKinhDoanh;
        string ghiChu;
        bool hoanThanh;

        /// <summary>
        /// For an expense entry this removes the income account link and refreshes that account's
        /// totals; income entries are left as they are. AutoCommit saves the change.
        /// </summary>
        [Action(Caption = "Hoàn thành", ConfirmationMessage = "Are you sure?", ImageName = "Action_Grant", AutoCommit = true)]
        public void ActionMethod()
        {
            if (phanLoai == PhanLoaiThuChi.Chi)
            {
                // An entry with no income account has nothing to detach, so the refresh is skipped
                // as well.
                if (this.SoTaiKhoan != null)
                {
                    // The reference is kept in a local first, because once the next line runs the
                    // property no longer reaches the account that needs refreshing.
                    DanhSachTaiKhoan taiKhoanThu = this.SoTaiKhoan;
                    // Clearing the association reference also removes this entry from the
                    // account's NhatKyThu collection, so the refresh that follows no longer counts
                    // its amount. Example: if the income entries are 300 and 200 and the 200 is
                    // this entry, TongThu drops from 500 to 300.
                    this.SoTaiKhoan = null;
                    taiKhoanThu.ActionCapNhatSoTonMethod();
                }
            }
        }

        public NhatKyThuChi(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        /// <summary>
        /// Refreshes the income and expense accounts' totals before the entry is saved. It reads
        /// the accounts' collections, so it reflects associations loaded in the session, not
        /// necessarily this entry's new amount.
        /// </summary>
        protected override void OnSaving()
        {
            // Each account is refreshed separately: an entry with both links updates both
            // accounts, and one with neither goes straight to the base save.
            if (this.SoTaiKhoan != null)
            {
                this.SoTaiKhoan.ActionCapNhatSoTonMethod();
            }
            if (this.SoTaiKhoanChi != null)
            {
                this.SoTaiKhoanChi.ActionCapNhatSoTonMethod();
            }
            base.OnSaving();
        }

        [XafDisplayName("Mã đối tượng")]
        [DetailViewLayout("Thông tin thu chi")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string MaDoiTuong
        {
            get
            {
                // Any set timestamp gives a 14-digit code made of year, month, day, hour, minute
                // and second. The default DateTime.MinValue means no time was chosen, and a fixed
                // placeholder text is used instead.
                if (ThoiGianThucHien > DateTime.MinValue)
                {
                    // The getter rewrites the backing field on each read, so a value passed to the
                    // setter is replaced as soon as the property is read again.
                    maDoiTuong = ThoiGianThucHien.ToString("yyyyMMddHHmmss");
                }
                else
                {
                    maDoiTuong = "chưa xác định";
                }
                return maDoiTuong;
            }
            set { SetPropertyValue("MaDoiTuong", ref maDoiTuong, value); }
        }

        [Association("DanhSachQuan-NhatKyThuChi")]
        [XafDisplayName("Tên quán")]
        [DetailViewLayout("Thông tin thu chi")]
        public DanhSachQuan TenQuan
        {
            get { return tenQuan; }
            set { SetPropertyValue("TenQuan", ref tenQuan, value); }
        }
        [Association("DanhSachTaiKhoan-NhatKyThuChi-Thu")]
        [XafDisplayName("STK thu")]
        [DetailViewLayout("Thông tin thu chi")]
        public DanhSachTaiKhoan SoTaiKhoan
        {
            get { return soTaiKhoan; }
            set { SetPropertyValue("SoTaiKhoan", ref soTaiKhoan, value); }
        }

        [Association("DanhSachTaiKhoan-NhatKyThuChi-Chi")]
        [XafDisplayName("STK chi")]
        [DetailViewLayout("Thông tin thu chi")]
        public DanhSachTaiKhoan SoTaiKhoanChi
        {
            get { return soTaiKhoanChi; }
            set { SetPropertyValue("SoTaiKhoanChi", ref soTaiKhoanChi, value); }
        }

        /// <summary>
        /// Editing uses a date-only mask, but the time of day held in the stored value still
        /// reaches the code built by MaDoiTuong.
        /// </summary>
        [ModelDefault("EditMask", "dd/MM/yyyy")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [XafDisplayName("Thời gian thực hiện")]
        [DetailViewLayout("Thông tin thu chi")]
        public DateTime ThoiGianThucHien
        {
            get { return thoiGianThucHien; }
            set { SetPropertyValue("ThoiGianThucHien", ref thoiGianThucHien, value); }
        }
        [XafDisplayName("Nội dung")]
        [DetailViewLayout("Thông tin thu chi")]
        public string NoiDung
        {
            get { return noiDung; }
            set { SetPropertyValue("NoiDung", ref noiDung, value); }
        }
        /// <summary>
        /// DanhSachTaiKhoan sums this amount into TongThu or TongChi, depending on which account
        /// link the entry carries.
        /// </summary>
        [XafDisplayName("Số tiền")]
        [DetailViewLayout("Thông tin thu chi")]
        public decimal SoTien
        {
            get { return soTien; }
            set { SetPropertyValue("SoTien", ref soTien, value); }
        }
        /// <summary>
        /// Browsable(false) hides this field from generated views; ActionMethod still branches on
        /// its value.
        /// </summary>
        [XafDisplayName("Phân loại")]
        [DetailViewLayout("Thông tin thu chi")]
        [Browsable(false)]  
        public PhanLoaiThuChi PhanLoai
        {
            get { return phanLoai; }
            set { SetPropertyValue("PhanLoai", ref phanLoai, value); }
        }
        [XafDisplayName("Nhà cung cấp")]
        [DetailViewLayout("Thông tin thu chi")]
        [Association("NhaCungCap-NhatKyThuChi")]
        public NhaCungCap NhaCungCap
        {
            get { return nhaCungCap; }
            set { SetPropertyValue("NhaCungCap", ref nhaCungCap, value); }
        }
        [XafDisplayName("Khách hàng")]
        [DetailViewLayout("Thông tin thu chi")]
        [Association("KhachHang-NhatKyThuChi")]
        public KhachHang KhachHang
        {
            get { return khachHang; }
            set { SetPropertyValue("KhachHang", ref khachHang, value); }
        }
        /// <summary>
        /// The lookup offers only nodes with no children, so entries always attach to leaves of the
        /// tree.
        /// </summary>
        [DataSourceCriteria("[CapCon].Count() == 0")]
        [XafDisplayName("Hoạt động kinh doanh")]
        [DetailViewLayout("Thông tin thu chi")]
        [Association("HoatDongKinhDoanh-NhatKyThuChi")]
        public HoatDongKinhDoanh HoatDongKinhDoanh
        {
            get { return hoatDongKinhDoanh; }
            set { SetPropertyValue("HoatDongKinhDoanh", ref hoatDongKinhDoanh, value); }
        }
        [XafDisplayName("Ghi chú")]
        [DetailViewLayout("Thông tin thu chi")]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
        /// <summary>
        /// A stored flag edited directly. ActionMethod does not set it, and the account totals
        /// include the entry whether or not it is set.
        /// </summary>
        [XafDisplayName("Hoàn thành")]
        [DetailViewLayout("Thông tin thu chi")]
        public bool HoanThanh
        {
            get { return hoanThanh; }
            set { SetPropertyValue("HoanThanh", ref hoanThanh, value); }
        }

    }
}
