/*
 * Persisted invoice holding a code, a KhachHang reference, a DanhSachQuan reference, an amount and
 * a note. It has no line-item collection, so SoTien is exactly what the user enters and nothing
 * recomputes it on save.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap
{
    /// <summary>
    /// DefaultProperty makes MaHoaDon the text shown when this invoice appears in lookups and
    /// captions.
    /// </summary>
    [DefaultClassOptions]
    [ImageName("BO_Report"), DefaultProperty("MaHoaDon")]
    [NavigationItem("Quản lý Công nợ")]
    [XafDisplayName("Hóa đơn Bán hàng")]
    public class HoaDonBanHang : BaseObject
    {
        string maHoaDon;
        KhachHang khachHang;
        DanhSachQuan tenQuan;
        decimal soTien;
        string ghiChu;

        public HoaDonBanHang(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }

        /// <summary>
        /// Every property passes the same group name and index 0 to DetailViewLayout, so the detail
        /// view shows all of them together in one group.
        /// </summary>
        [XafDisplayName("Mã hóa đơn")]
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        public string MaHoaDon
        {
            get { return maHoaDon; }
            set { SetPropertyValue("MaHoaDon", ref maHoaDon, value); }
        }
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        [XafDisplayName("Khách hàng")]
        public KhachHang KhachHang
        {
            get { return khachHang; }
            set { SetPropertyValue("KhachHang", ref khachHang, value); }
        }
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        [XafDisplayName("Tên quán")]
        public DanhSachQuan TenQuan
        {
            get { return tenQuan; }
            set { SetPropertyValue("TenQuan", ref tenQuan, value); }
        }
        /// <summary>
        /// Kept as decimal so currency amounts stay exact; a new invoice starts at zero.
        /// </summary>
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        [XafDisplayName("Số tiền")]
        public decimal SoTien
        {
            get { return soTien; }
            set { SetPropertyValue("SoTien", ref soTien, value); }
        }
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        [XafDisplayName("Ghi chú")]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
    }
}
