/*
 * Persisted catalogue record holding MaHangHoa, TenHangHoa, DonViTinh, a PhanLoaiHangHoa reference
 * and a note. Each property is stored through SetPropertyValue, so XPO tracks its changes and
 * raises change notifications. The class has no behaviour of its own beyond construction.
 */
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap
{
    /// <summary>
    /// DefaultClassOptions and NavigationItem give this class a list view under the navigation
    /// group named in the attribute.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Công nợ")]
    [ImageName("BO_Report")]
    [XafDisplayName("Danh sách Hàng hóa")]
    public class DanhSachHangHoa : BaseObject
    {
        int maHangHoa;
        string tenHangHoa;
        string donViTinh;
        /// <summary>
        /// Reference to another persisted object, which XPO stores as a key; null means no category
        /// has been chosen.
        /// </summary>
        PhanLoaiHangHoa phanLoaiHangHoa;
        string ghiChu;

        public DanhSachHangHoa(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }


        /// <summary>
        /// The same pattern serves as both edit mask and display format, so the integer code is
        /// typed and shown in one layout: two digits in brackets, a dash, then four digits.
        /// </summary>
        [ModelDefault("EditMask", "(00)-0000"), ModelDefault("DisplayFormat", "(00)-0000")]
        [XafDisplayName("Mã hàng hóa")]
        public int MaHangHoa
        {
            get { return maHangHoa; }
            set { SetPropertyValue("MaHangHoa", ref maHangHoa, value); }
        }
        [XafDisplayName("Tên hàng hóa")]
        public string TenHangHoa
        {
            get { return tenHangHoa; }
            set { SetPropertyValue("TenHangHoa", ref tenHangHoa, value); }
        }
        [XafDisplayName("Đơn vị tính")]
        public string DonViTinh
        {
            get { return donViTinh; }
            set { SetPropertyValue("DonViTinh", ref donViTinh, value); }
        }
        [XafDisplayName("Loại hàng hóa")]
        public PhanLoaiHangHoa PhanLoaiHangHoa
        {
            get { return phanLoaiHangHoa; }
            set { SetPropertyValue("PhanLoaiHangHoa", ref phanLoaiHangHoa, value); }
        }
        [XafDisplayName("Ghi chú")]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
    }
}
