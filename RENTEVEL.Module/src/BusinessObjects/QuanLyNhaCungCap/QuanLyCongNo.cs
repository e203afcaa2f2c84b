/*
 * Defines three persistent XPO classes, all based on MasterBaseObject and listed under one XAF
 * navigation group. KhachHang and NhaCungCap keep the same debt ledger: an opening debt, an amount
 * charged and an amount paid. The read-only ConNo is derived from these on every read. Each also
 * has a one-to-many association to QuanLyTaiChinh.NhatKyThuChi, shown in its own tab.
 * PhanLoaiHangHoa holds only a name and is the category that goods refer to. Every stored value
 * passes through SetPropertyValue, which is how XPO learns that the object changed and writes it
 * on the next commit.
 */
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap {
    /// <summary>
    /// DefaultClassOptions puts the class in navigation and allows it in views. DefaultProperty
    /// makes TenKhachHang the text shown wherever a customer appears in a lookup or caption.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Công nợ")]
    [ImageName("BO_Report")]
    [DefaultProperty("TenKhachHang")]
    [XafDisplayName("Khách hàng")]
    public class KhachHang : MasterBaseObject {
        /// <summary>
        /// XPO creates and loads instances through this Session constructor, so it must stay.
        /// </summary>
        public KhachHang(Session session)
            : base(session) {
        }
        /// <summary>
        /// AfterConstruction runs only when a new object is created, not when one is loaded, so
        /// defaults for new customers belong here.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        [XafDisplayName("Mã khách hàng")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public string MaKhachHang {
            get { return maKhachHang; }
            set {
                // SetPropertyValue stores the value and raises the change notification. Assigning
                // the field directly would leave the object looking unmodified, and the value
                // would not be saved.
                SetPropertyValue(nameof(MaKhachHang), ref maKhachHang, value);
            }
        }

        [XafDisplayName("Tên khách hàng")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public string TenKhachHang {
            get { return tenKhachHang; }
            set {
                SetPropertyValue(nameof(TenKhachHang), ref tenKhachHang, value);
            }
        }

        [XafDisplayName("Số điện thoại")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public string SoDienThoai {
            get { return soDienThoai; }
            set {
                SetPropertyValue(nameof(SoDienThoai), ref soDienThoai, value);
            }
        }

        [XafDisplayName("Số nợ đầu")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public decimal SoNoDau {
            get { return soNoDau; }
            set {
                // Decimal values start at 0, so a new customer with nothing entered has ConNo 0.
                SetPropertyValue<decimal>(nameof(SoNoDau), ref soNoDau, value);
            }
        }

        /// <summary>
        /// TongNo is the amount charged on top of the opening debt. It is kept separately from
        /// SoNoDau so the starting balance stays visible.
        /// </summary>
        [XafDisplayName("Tổng nợ")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public decimal TongNo {
            get { return tongNo; }
            set {
                SetPropertyValue<decimal>(nameof(TongNo), ref tongNo, value);
            }
        }

        /// <summary>
        /// TongTra is the amount paid. It is subtracted in ConNo, so it must be entered as a
        /// positive number to reduce the balance.
        /// </summary>
        [XafDisplayName("Tổng nợ")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public decimal TongTra {
            get { return tongTra; }
            set {
                SetPropertyValue<decimal>(nameof(TongTra), ref tongTra, value);
            }
        }

        /// <summary>
        /// AllowEdit False makes the field read-only in the views, because anything typed there
        /// would be replaced by the getter's formula.
        /// </summary>
        [XafDisplayName("Còn nợ")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        [ModelDefault("AllowEdit", "False")]
        public decimal ConNo {
            get {
                // Recomputed on every read, so a value assigned through the setter is overwritten
                // on the next get. Example: opening 1,000 + charged 500 - paid 300 = 1,200. A
                // negative result means more was paid than owed.
                conNo = SoNoDau + TongNo - TongTra;
                return conNo;
            }
            // The setter exists so the persisted column can be written, but the field is refreshed
            // from the getter's formula whenever the property is read.
            set {
                SetPropertyValue<decimal>(nameof(ConNo), ref conNo, value);
            }
        }

        [XafDisplayName("Ghi chú")]
        [DetailViewLayout("Thông tin khách hàng", 0)]
        public string GhiChu {
            get { return ghiChu; }
            set {
                SetPropertyValue(nameof(GhiChu), ref ghiChu, value);
            }
        }

        /// <summary>
        /// The association name pairs this collection with the matching reference on NhatKyThuChi
        /// and must be spelled the same on both ends. SeparateTabbedGroup puts the list on its own
        /// tab of the detail view.
        /// </summary>
        [XafDisplayName("Số quỹ")]
        [DetailViewLayout(LayoutGroupType.SeparateTabbedGroup)]
        [Association("KhachHang-NhatKyThuChi")]
        public XPCollection<QuanLyTaiChinh.NhatKyThuChi> NhatKyThuChi {
            // GetCollection returns the XPO-managed collection of the association, so adding an
            // entry here also sets that entry's reference back to this customer.
            get { return GetCollection<QuanLyTaiChinh.NhatKyThuChi>(nameof(NhatKyThuChi)); }
        }
        /// <summary>
        /// These are backing fields for the properties above. XPO maps the public properties, not
        /// these fields.
        /// </summary>
        string maKhachHang;
        string tenKhachHang;
        string soDienThoai;
        decimal soNoDau;
        decimal tongNo;
        decimal tongTra;
        decimal conNo;
        string ghiChu;
    }

    /// <summary>
    /// A plain lookup class with only a name, which is shown as the item's text through
    /// DefaultProperty.
    /// </summary>
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [NavigationItem("Quản lý Công nợ")]
    [XafDisplayName("Phân loại hàng hóa")]
    [DefaultProperty("TenPhanLoai")]
    public class PhanLoaiHangHoa : MasterBaseObject {
        public PhanLoaiHangHoa(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        [XafDisplayName("Tên phân loại")]
        public string TenPhanLoai {
            get { return tenPhanLoai; }
            set {
                SetPropertyValue(nameof(TenPhanLoai), ref tenPhanLoai, value);
            }
        }
        string tenPhanLoai;
    }

    /// <summary>
    /// DefaultListViewOptions shows suppliers in a list view with no side-by-side detail pane, no
    /// in-list editing and no new-item row. As a result, suppliers are created and edited in their
    /// own detail view.
    /// </summary>
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [DefaultProperty("TenNhaCungCap")]
    [XafDisplayName("Nhà cung cấp")]
    [NavigationItem("Quản lý Công nợ")]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, false, NewItemRowPosition.None)]
    public class NhaCungCap : MasterBaseObject {
        public NhaCungCap(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        [XafDisplayName("Mã nhà cung cấp")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public string MaNhaCungCap {
            get { return maNhaCungCap; }
            set {
                SetPropertyValue(nameof(MaNhaCungCap), ref maNhaCungCap, value);
            }
        }

        [XafDisplayName("Tên nhà cung cấp")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public string TenNhaCungCap {
            get { return tenNhaCungCap; }
            set {
                SetPropertyValue(nameof(TenNhaCungCap), ref tenNhaCungCap, value);
            }
        }

        [XafDisplayName("Mã số thuế")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public string MaSoThue {
            get { return maSoThue; }
            set {
                SetPropertyValue(nameof(MaSoThue), ref maSoThue, value);
            }
        }

        [XafDisplayName("Địa chỉ")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public string DiaChi {
            get { return diaChi; }
            set {
                SetPropertyValue(nameof(DiaChi), ref diaChi, value);
            }
        }

        [XafDisplayName("Số nợ đầu")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public decimal SoNoDau {
            get { return soNoDau; }
            set {
                SetPropertyValue<decimal>(nameof(SoNoDau), ref soNoDau, value);
            }
        }

        [XafDisplayName("Tổng nợ")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public decimal TongNo {
            get { return tongNo; }
            set {
                SetPropertyValue<decimal>(nameof(TongNo), ref tongNo, value);
            }
        }

        [XafDisplayName("Tổng nợ")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public decimal TongTra {
            get { return tongTra; }
            set {
                SetPropertyValue<decimal>(nameof(TongTra), ref tongTra, value);
            }
        }

        [XafDisplayName("Còn nợ")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        [ModelDefault("AllowEdit", "False")]
        public decimal ConNo {
            get {
                // Recomputed on each read, in the same way as the customer balance. Example:
                // opening 2,000 + charged 0 - paid 2,500 = -500.
                conNo = SoNoDau + TongNo - TongTra;
                return conNo;
            }
            set {
                SetPropertyValue<decimal>(nameof(ConNo), ref conNo, value);
            }
        }

        [XafDisplayName("Ghi chú")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public string GhiChu {
            get { return ghiChu; }
            set {
                SetPropertyValue(nameof(GhiChu), ref ghiChu, value);
            }
        }

        /// <summary>
        /// The association name differs from the customer's, so NhatKyThuChi holds a separate
        /// reference for the supplier. One entry can therefore point at a customer and at a
        /// supplier independently.
        /// </summary>
        [XafDisplayName("Số quỹ")]
        [DetailViewLayout(LayoutGroupType.SeparateTabbedGroup)]
        [Association("NhaCungCap-NhatKyThuChi")]
        public XPCollection<QuanLyTaiChinh.NhatKyThuChi> NhatKyThuChi {
            get { return GetCollection<QuanLyTaiChinh.NhatKyThuChi>(nameof(NhatKyThuChi)); }
        }

        string maNhaCungCap;
        string tenNhaCungCap;
        string maSoThue;
        string diaChi;
        decimal soNoDau;
        decimal tongNo;
        decimal tongTra;
        decimal conNo;
        string ghiChu;
    }
}
