/*
 * Persisted account record that keeps an opening balance, two stored totals derived from linked
 * NhatKyThuChi entries, and a computed remaining balance. Entries link to it through two separate
 * associations, one feeding TongThu and one feeding TongChi, so a single entry class supplies both
 * totals. TongThu and TongChi are read-only in views and are set here by ActionCapNhatSoTonMethod.
 * Ton is recalculated from the three amounts on every read and is not stored.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using System.Linq;

namespace RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh
{
    /// <summary>
    /// Bank account whose balance is the opening amount plus summed income entries minus summed
    /// expense entries; the two totals are stored and refreshed by the update action, which saving
    /// a journal entry also runs.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem(true, GroupName = "Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [XafDisplayName("Danh sách tài khoản")]
    [DefaultProperty("SoTaiKhoan")]
    public class DanhSachTaiKhoan : MasterBaseObject
    {
        // Fields...
        string soTaiKhoan;
        string chuTaiKhoan;
        string tenNganHang;
        string chiNhanh;
        decimal soDuDau;
        decimal tongThu;
        decimal tongChi;
        decimal ton;
        string ghiChu;

        /// <summary>
        /// AutoCommit makes XAF commit the object space after the action runs, so the refreshed
        /// totals are saved without a separate Save.
        /// </summary>
        [Action(Caption = "Cập nhật số tồn", ConfirmationMessage = "Are you sure?", ImageName = "Attention", AutoCommit = true)]
        public void ActionCapNhatSoTonMethod()
        {

            // Sums SoTien over every linked income entry whether or not HoanThanh is set; an
            // account with no such entries gets 0.
            var newTongThu = this.NhatKyThu.Sum(b => b.SoTien);
            // Assigns only when the recomputed total differs from the stored one and otherwise
            // leaves the property untouched.
            if (this.TongThu != newTongThu)
            {
                this.TongThu = newTongThu;
            }
            // Worked example: an opening balance of 1,000, income entries of 300 and 200, and an
            // expense entry of 150 give TongThu 500, TongChi 150 and Ton 1,350.
            var newTongChi = this.NhatKyChi.Sum(b => b.SoTien);
            if (this.TongChi != newTongChi)
            {
                this.TongChi = newTongChi;
            }
        }

        public DanhSachTaiKhoan(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }


        /// <summary>
        /// Validation rejects saving an account whose number matches the SoTaiKhoan of another
        /// account.
        /// </summary>
        [RuleUniqueValue]
        [XafDisplayName("Số tài khoản")]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public string SoTaiKhoan
        {
            get { return soTaiKhoan; }
            set { SetPropertyValue("SoTaiKhoan", ref soTaiKhoan, value); }
        }
        [XafDisplayName("Chủ tài khoản")]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public string ChuTaiKhoan
        {
            get { return chuTaiKhoan; }
            set { SetPropertyValue("ChuTaiKhoan", ref chuTaiKhoan, value); }
        }
        [XafDisplayName("Tên ngân hàng")]
        [VisibleInListView(true)]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public string TenNganHang
        {
            get { return tenNganHang; }
            set { SetPropertyValue("TenNganHang", ref tenNganHang, value); }
        }
        [XafDisplayName("Chi nhánh")]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public string ChiNhanh
        {
            get { return chiNhanh; }
            set { SetPropertyValue("ChiNhanh", ref chiNhanh, value); }
        }
        [XafDisplayName("Số dư đầu")]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public decimal SoDuDau
        {
            get { return soDuDau; }
            set { SetPropertyValue("SoDuDau", ref soDuDau, value); }
        }
        [XafDisplayName("Tổng thu")]
        [ModelDefault("AllowEdit", "False")] 
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public decimal TongThu
        {
            get { return tongThu; }
            set { SetPropertyValue("TongThu", ref tongThu, value); }
        }
        [XafDisplayName("Tổng chi")]
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public decimal TongChi
        {
            get { return tongChi; }
            set { SetPropertyValue("TongChi", ref tongChi, value); }
        }
        /// <summary>
        /// NonPersistent means there is no column for this value; it exists only while the object
        /// is loaded.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Tồn")]
        [NonPersistent]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public decimal Ton
        {
            // The getter overwrites the backing field on each read, so a value assigned through
            // the setter is replaced by the formula the next time Ton is read.
            get { ton = SoDuDau + TongThu - TongChi; return ton; }
            set { SetPropertyValue("Ton", ref ton, value); }
        }
        [XafDisplayName("Ghi chú")]
        [DetailViewLayout("Thông tin tài khoản", 0)]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
        /// <summary>
        /// Paired with NhatKyThuChi.SoTaiKhoan through the shared association name; setting that
        /// reference on an entry adds the entry here.
        /// </summary>
        [XafDisplayName("Nhật ký thu")]
        [Association("DanhSachTaiKhoan-NhatKyThuChi-Thu")]
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout(LayoutGroupType.SimpleEditorsGroup)]
        public XPCollection<NhatKyThuChi> NhatKyThu
        {
            get { return GetCollection<NhatKyThuChi>("NhatKyThu"); }
        }
        /// <summary>
        /// Paired with NhatKyThuChi.SoTaiKhoanChi; entries whose expense link points at this
        /// account appear here and feed TongChi.
        /// </summary>
        [XafDisplayName("Nhật ký chi")]
        [Association("DanhSachTaiKhoan-NhatKyThuChi-Chi")]
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout(LayoutGroupType.SimpleEditorsGroup)]
        public XPCollection<NhatKyThuChi> NhatKyChi
        {
            get { return GetCollection<NhatKyThuChi>("NhatKyChi"); }
        }
    }
}
