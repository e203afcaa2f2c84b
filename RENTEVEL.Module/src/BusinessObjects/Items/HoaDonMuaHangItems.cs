/*
 * A persisted line record that links a HoaDonMuaHang to a DanhSachHangHoa and stores SoLuong,
 * DonGia and GhiChu for it. Two values are worked out on read rather than kept in step by the
 * setters. TenHangHoa is copied from the linked MaHangHoa each time it is read, and ThanhTien is
 * recomputed from SoLuong and DonGia each time it is read. Because of this, the other properties
 * can be set in any order.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.Items {
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [NavigationItem("Items")]
    [DefaultListViewOptions(MasterDetailMode.ListViewAndDetailView, false, NewItemRowPosition.None)]
    [XafDisplayName("Danh sách hàng hóa trên Hóa đơn")]
    public class HoaDonMuaHangItems : MasterBaseObject {
        public HoaDonMuaHangItems(Session session)
            : base(session) {
        }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        /// <summary>
        /// The Association attribute ties MaHoaDon to the XPO relation of the same name, and the
        /// setter goes through SetPropertyValue so XPO can track the change of owner.
        /// </summary>
        [XafDisplayName("Mã hóa đơn")]
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [VisibleInDetailView(false)]
        [Association("HoaDonMuaHang-HoaDonMuaHangItems")]
        public QuanLyNhaCungCap.HoaDonMuaHang MaHoaDon {
            get { return maHoaDon; }
            set {
                SetPropertyValue(nameof(MaHoaDon), ref maHoaDon, value);
            }
        }

        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Mã hàng hóa")]
        public QuanLyNhaCungCap.DanhSachHangHoa MaHangHoa {
            get { return maHangHoa; }
            set {
                SetPropertyValue(nameof(MaHangHoa), ref maHangHoa, value);
            }
        }

        /// <summary>
        /// NonPersistent means no column is stored. The getter refreshes the field from MaHangHoa
        /// whenever one is linked.
        /// </summary>
        [NonPersistent]
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Tên hàng hóa")]
        public string TenHangHoa {
            get {
                // When MaHangHoa is null, the getter returns whatever was last cached, which is
                // null on a new object.
                if (MaHangHoa != null) {
                    tenHangHoa = MaHangHoa.TenHangHoa;
                }
                return tenHangHoa;
            }
            set {
                // A value written here survives only while MaHangHoa is null. The next read
                // replaces it with the linked item's name.
                SetPropertyValue(nameof(TenHangHoa), ref tenHangHoa, value);
            }
        }

        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Mã hàng hóa")]
        public double SoLuong {
            get { return soLuong; }
            set {
                SetPropertyValue(nameof(SoLuong), ref soLuong, value);
            }
        }

        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Đơn giá")]
        public decimal DonGia {
            get { return donGia; }
            set {
                SetPropertyValue(nameof(DonGia), ref donGia, value);
            }
        }

        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Thành tiền")]
        public decimal ThanhTien {
            get {
                // The product is rebuilt on every read, so a stored or assigned value is never
                // returned. For example, SoLuong 2.5 and DonGia 10000 give 25000. The
                // double-to-decimal cast throws OverflowException for NaN, infinity or values
                // outside the decimal range.
                thanhTien = (Decimal)SoLuong * DonGia;
                return thanhTien;
            }
            set {
                // An assigned value is overwritten by the SoLuong times DonGia product on the next
                // read.
                SetPropertyValue(nameof(ThanhTien), ref thanhTien, value);
            }
        }

        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Ghi chú")]
        public string GhiChu {
            get { return ghiChu; }
            set {
                SetPropertyValue(nameof(GhiChu), ref ghiChu, value);
            }
        }
        private QuanLyNhaCungCap.HoaDonMuaHang maHoaDon;
        private QuanLyNhaCungCap.DanhSachHangHoa maHangHoa;
        private String tenHangHoa;
        private double soLuong;
        private decimal donGia;
        private decimal thanhTien;
        private string ghiChu;
    }
}
