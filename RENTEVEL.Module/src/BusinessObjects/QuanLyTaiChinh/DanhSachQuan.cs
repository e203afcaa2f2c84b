/*
 * Defines a stored shop record with a numeric code, a name and a note, plus the one-to-many link
 * from a shop to its NhatKyThuChi cash-book entries. TenQuan is the default property, so it serves
 * as the record's display text in lookups and captions.
 */
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [XafDisplayName("Danh sách quán")]
    [DefaultProperty(nameof(TenQuan))]
    [NavigationItem(true, GroupName = "Quản lý Tài chính")]
    public class DanhSachQuan : MasterBaseObject
    {
        public DanhSachQuan(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // Fields...
        private int maQuan;
        private string tenQuan;
        private string ghiChu;

        /// <summary>
        /// Validation rejects saving a second shop with the same MaQuan; the "000" mask and format
        /// pad the code to three digits, so 7 is shown and edited as 007.
        /// </summary>
        [ModelDefault("EditMask", "000")]
        [ModelDefault("DisplayFormat", "000")]
        [RuleUniqueValue]
        [XafDisplayName("Mã quán")]
        [DetailViewLayout("Thông tin quán", 0)]
        public int MaQuan
        {
            get { return maQuan; }
            set
            {
                SetPropertyValue(nameof(MaQuan), ref maQuan, value);
            }
        }

        [XafDisplayName("Tên quán")]
        [DetailViewLayout("Thông tin quán", 0)]
        public string TenQuan
        {
            get { return tenQuan; }
            set { SetPropertyValue(nameof(TenQuan), ref tenQuan, value); }
        }

        [XafDisplayName("Ghi chú")]
        [DetailViewLayout("Thông tin quán", 0)]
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
        /// Backed by the named association, which the NhatKyThuChi side must declare with the same
        /// name for XPO to pair the two ends.
        /// </summary>
        [XafDisplayName("Số quỹ")]
        [Association("DanhSachQuan-NhatKyThuChi")]
        public XPCollection<NhatKyThuChi> NhatKyThuChi
        {
            get
            {
                return GetCollection<NhatKyThuChi>("NhatKyThuChi");
            }
        }
    }
}
