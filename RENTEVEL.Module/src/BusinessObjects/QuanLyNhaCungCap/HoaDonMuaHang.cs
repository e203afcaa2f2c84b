/*
 * Persisted invoice with a NhaCungCap reference, a DanhSachQuan reference, an amount and a
 * collection of line items. When the invoice is saved and has at least one line, OnSaving replaces
 * SoTien with the sum of the lines' ThanhTien. With no lines, the entered amount is kept. The line
 * collection is one end of an XPO association whose other end is the property on
 * HoaDonMuaHangItems that carries the same association name.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using System.Linq;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using RENTEVEL.Module.BusinessObjects.Items;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap
{
    [DefaultClassOptions]
    [ImageName("BO_Report"), DefaultProperty("MaHoaDon")]
    [NavigationItem("Quản lý Công nợ")]
    [XafDisplayName("Hóa đơn Mua hàng")]
    public class HoaDonMuaHang : MasterBaseObject
    {
        string maHoaDon;
        NhaCungCap nhaCungCap;
        DanhSachQuan tenQuan;
        decimal soTien;
        string ghiChu;


        public HoaDonMuaHang(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        protected override void OnSaving()
        {
            // This guard keeps a manually typed amount on invoices without lines; Sum over an
            // empty collection would otherwise reset SoTien to 0.
            if (this.HoaDonMuaHangItems.Count > 0)
            {
                // Example: two lines with ThanhTien 100 and 250 give 350, which overwrites
                // whatever SoTien held before.
                var newSoTien = this.HoaDonMuaHangItems.Sum(a => a.ThanhTien);
                if (this.SoTien != newSoTien)
                {
                    this.SoTien = newSoTien;
                }
            }
            // The total is set before base.OnSaving runs, so the saved row carries the recomputed
            // amount.
            base.OnSaving();
        }

        [XafDisplayName("Mã hóa đơn")]
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        public string MaHoaDon
        {
            get { return maHoaDon; }
            set { SetPropertyValue("MaHoaDon", ref maHoaDon, value); }
        }
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        [XafDisplayName("Mã nhà cung cấp")]
        public NhaCungCap NhaCungCap
        {
            get { return nhaCungCap; }
            set { SetPropertyValue("NhaCungCap", ref nhaCungCap, value); }
        }
        [DetailViewLayout("Thông tin hóa đơn", 0)]
        [XafDisplayName("Tên quán")]
        public DanhSachQuan TenQuan
        {
            get { return tenQuan; }
            set { SetPropertyValue("TenQuan", ref tenQuan, value); }
        }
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
        /// <summary>
        /// Items join this collection when their side of the named association points at this
        /// invoice; GetCollection loads them from the session on first access.
        /// </summary>
        [XafDisplayName("Chi tiết hàng hóa")]
        [Association("HoaDonMuaHang-HoaDonMuaHangItems")]
        public XPCollection<HoaDonMuaHangItems> HoaDonMuaHangItems
        {
            get
            {
               return GetCollection<HoaDonMuaHangItems>("HoaDonMuaHangItems");
            }
        }
    }
}
