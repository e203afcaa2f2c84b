/*
 * Exercises the module's business objects directly in an XPObjectSpace over a new Session, with no
 * application or console. Entry and Activity build journal entries and activities without
 * committing them. Each test therefore decides when CommitChanges runs, and with it the saving
 * logic, validation and derived totals that the asserts check. Some tests call action methods
 * directly instead.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DNQUtilities;
using RENTEVEL.Module.BusinessObjects.Items;
using RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using Xunit;

// The module's business objects created in an object space, as the application creates them.
public class ModuleTests
{
    /// <summary>
    /// This is a field initializer, so each test instance gets its own empty session.
    /// </summary>
    readonly XPObjectSpace os = new XPObjectSpace(new Session());

    NhatKyThuChi Entry(DateTime date, decimal amount, HoatDongKinhDoanh activity = null)
    {
        NhatKyThuChi entry = os.CreateObject<NhatKyThuChi>();
        entry.ThoiGianThucHien = date;
        entry.SoTien = amount;
        entry.HoatDongKinhDoanh = activity;
        return entry;
    }

    HoatDongKinhDoanh Activity(string name, HoatDongKinhDoanh parent = null, bool thu = false)
    {
        HoatDongKinhDoanh activity = os.CreateObject<HoatDongKinhDoanh>();
        activity.TenHoatDong = name;
        activity.CapCha = parent;
        activity.Thu = thu;
        return activity;
    }

    [Fact]
    public void GoodsAreSavedWithTheirCategoryAndFoundAgain()
    {
        PhanLoaiHangHoa category = os.CreateObject<PhanLoaiHangHoa>();
        category.TenPhanLoai = "Rượu";
        DanhSachHangHoa goods = os.CreateObject<DanhSachHangHoa>();
        goods.MaHangHoa = 123456;
        goods.TenHangHoa = "Rượu vang";
        goods.PhanLoaiHangHoa = category;
        os.CommitChanges();

        // The lookup must return the very instance that was committed, with its category reference
        // intact.
        DanhSachHangHoa found = os.FindObject<DanhSachHangHoa>(new BinaryOperator("MaHangHoa", 123456));
        Assert.Same(goods, found);
        Assert.Equal("Rượu", found.PhanLoaiHangHoa.TenPhanLoai);
    }

    [Fact]
    public void CustomerAndSupplierOweOpeningPlusChargedLessPaid()
    {
        KhachHang customer = os.CreateObject<KhachHang>();
        customer.SoNoDau = 1000;
        customer.TongNo = 500;
        customer.TongTra = 300;
        NhaCungCap supplier = os.CreateObject<NhaCungCap>();
        supplier.SoNoDau = 2000;
        supplier.TongTra = 2500;
        os.CommitChanges();

        Assert.Equal(1200m, customer.ConNo);
        Assert.Equal(-500m, supplier.ConNo);
    }

    [Fact]
    public void PurchaseInvoiceTakesTheSumOfItsLinesOnSave()
    {
        DanhSachHangHoa goods = os.CreateObject<DanhSachHangHoa>();
        goods.TenHangHoa = "Bia";
        HoaDonMuaHang invoice = os.CreateObject<HoaDonMuaHang>();
        invoice.SoTien = 1;
        HoaDonMuaHangItems line = os.CreateObject<HoaDonMuaHangItems>();
        line.MaHangHoa = goods;
        // Line totals are 2.5 × 40000 = 100000 and 1 × 250 = 250, so the hand-entered 1 is
        // replaced by 100250 on commit.
        line.SoLuong = 2.5;
        line.DonGia = 40000;
        invoice.HoaDonMuaHangItems.Add(line);
        HoaDonMuaHangItems second = os.CreateObject<HoaDonMuaHangItems>();
        second.SoLuong = 1;
        second.DonGia = 250;
        // The second line joins through its MaHoaDon reference rather than through the collection;
        // both ways link it to the invoice.
        second.MaHoaDon = invoice;
        os.CommitChanges();

        Assert.Same(invoice, line.MaHoaDon);
        Assert.Equal(100000m, line.ThanhTien);
        Assert.Equal("Bia", line.TenHangHoa);
        Assert.Equal(100250m, invoice.SoTien);
    }

    [Fact]
    public void InvoicesWithoutLinesKeepTheAmountEnteredByHand()
    {
        HoaDonMuaHang purchase = os.CreateObject<HoaDonMuaHang>();
        purchase.SoTien = 350;
        HoaDonBanHang sale = os.CreateObject<HoaDonBanHang>();
        sale.SoTien = 420;
        os.CommitChanges();

        Assert.Equal(350m, purchase.SoTien);
        Assert.Equal(420m, sale.SoTien);
    }

    [Fact]
    public void DuplicateShopCodeOrAccountNumberIsRejectedAndNothingIsSaved()
    {
        os.CreateObject<DanhSachQuan>().MaQuan = 7;
        os.CreateObject<DanhSachTaiKhoan>().SoTaiKhoan = "0011";
        os.CommitChanges();
        DanhSachQuan shop = os.CreateObject<DanhSachQuan>();
        shop.MaQuan = 7;
        DanhSachTaiKhoan account = os.CreateObject<DanhSachTaiKhoan>();
        account.SoTaiKhoan = "0011";
        HoaDonMuaHang invoice = os.CreateObject<HoaDonMuaHang>();
        HoaDonMuaHangItems line = os.CreateObject<HoaDonMuaHangItems>();
        line.SoLuong = 1;
        line.DonGia = 5;
        line.MaHoaDon = invoice;

        // The commit fails on both duplicate values at once, and SoTien staying 0 shows the line
        // total was not applied. Once the values are made unique, the same commit succeeds and
        // SoTien becomes 1 × 5 = 5.
        ValidationException error = Assert.Throws<ValidationException>(() => os.CommitChanges());
        Assert.Contains("MaQuan breaks RuleUniqueValue", error.Message);
        Assert.Contains("SoTaiKhoan breaks RuleUniqueValue", error.Message);
        Assert.Equal(0m, invoice.SoTien);

        shop.MaQuan = 8;
        account.SoTaiKhoan = "0012";
        os.CommitChanges();
        Assert.Equal(5m, invoice.SoTien);
    }

    [Fact]
    public void UpdatingAnAccountTotalsItsIncomeAndExpenseEntries()
    {
        DanhSachTaiKhoan account = os.CreateObject<DanhSachTaiKhoan>();
        account.SoDuDau = 1000;
        Entry(DateTime.Today, 300).SoTaiKhoan = account;
        Entry(DateTime.Today, 200).SoTaiKhoan = account;
        Entry(DateTime.Today, 200).SoTaiKhoanChi = account;

        // The entries are not committed, yet the method totals them: TongThu 300 + 200 = 500,
        // TongChi 200, Ton 1000 + 500 − 200 = 1300.
        account.ActionCapNhatSoTonMethod();

        Assert.Equal(500m, account.TongThu);
        Assert.Equal(200m, account.TongChi);
        Assert.Equal(1300m, account.Ton);
    }

    [Fact]
    public void SavingAnEntryRefreshesItsIncomeAndExpenseAccounts()
    {
        DanhSachTaiKhoan income = os.CreateObject<DanhSachTaiKhoan>();
        DanhSachTaiKhoan expense = os.CreateObject<DanhSachTaiKhoan>();
        expense.SoTaiKhoan = "0022";
        os.CommitChanges();
        NhatKyThuChi entry = Entry(DateTime.Today, 300);
        entry.SoTaiKhoan = income;
        entry.SoTaiKhoanChi = expense;
        // No action is called. Committing the entry alone updates both accounts, and the income
        // account reaches Ton 0 + 300 = 300.
        os.CommitChanges();

        Assert.Equal(300m, income.TongThu);
        Assert.Equal(300m, income.Ton);
        Assert.Equal(300m, expense.TongChi);
    }

    [Fact]
    public void EntryCodeComesFromItsDate()
    {
        // The code is the date written as year, month, day, hour, minute and second, so 2024-03-05
        // 14:07:09 gives 20240305140709. An entry whose date was never set gets 'chưa xác định'.
        Assert.Equal("20240305140709", Entry(new DateTime(2024, 3, 5, 14, 7, 9), 0).MaDoiTuong);
        Assert.Equal("chưa xác định", os.CreateObject<NhatKyThuChi>().MaDoiTuong);
    }

    [Fact]
    public void CompletingDropsTheIncomeAccountOfAnExpenseEntryOnly()
    {
        DanhSachTaiKhoan account = os.CreateObject<DanhSachTaiKhoan>();
        NhatKyThuChi expense = Entry(DateTime.Today, 10);
        expense.PhanLoai = PhanLoaiThuChi.Chi;
        expense.SoTaiKhoan = account;
        NhatKyThuChi income = Entry(DateTime.Today, 20);
        income.SoTaiKhoan = account;
        os.CommitChanges();

        // ActionMethod clears SoTaiKhoan only on the entry classed as Chi. Afterwards the
        // account's NhatKyThu holds just the income entry, and TongThu is 20.
        expense.ActionMethod();
        income.ActionMethod();
        os.CommitChanges();

        Assert.Null(expense.SoTaiKhoan);
        Assert.Same(account, income.SoTaiKhoan);
        Assert.Equal(new[] { income }, account.NhatKyThu);
        Assert.Equal(20m, account.TongThu);
    }

    [Fact]
    public void ActivitiesFormATreeKeptBothWays()
    {
        HoatDongKinhDoanh sales = Activity("Bán hàng");
        HoatDongKinhDoanh costs = Activity("Chi phí");
        HoatDongKinhDoanh retail = Activity("Bán lẻ", sales);

        // Seen through ITreeNode, Name, Parent and Children follow TenHoatDong, CapCha and CapCon.
        ITreeNode node = retail;
        Assert.Equal("Bán lẻ", node.Name);
        Assert.Same(sales, node.Parent);
        Assert.Equal(new object[] { retail }, ((ITreeNode)sales).Children.Cast<object>());

        // Reassigning CapCha moves the child out of the old parent's CapCon and into the new
        // parent's.
        retail.CapCha = costs;
        Assert.Empty(sales.CapCon);
        Assert.Equal(new[] { retail }, costs.CapCon);

        os.CommitChanges();
        // After a commit, a rename must still mark the object space as modified.
        retail.TenHoatDong = "Bán lẻ tại quán";
        Assert.True(os.IsModified);
    }

    [Fact]
    public void ReportWithoutDatesIsRejected()
    {
        // Only DenNgay is set, so the error names TuNgay alone.
        os.CreateObject<BaoCaoHoatDongKinhDoanh>().DenNgay = DateTime.Today;

        ValidationException error = Assert.Throws<ValidationException>(() => os.CommitChanges());
        Assert.Contains("TuNgay breaks RuleRequiredField", error.Message);
        Assert.DoesNotContain("DenNgay", error.Message);
    }

    [Fact]
    public void ReportJournalHoldsEntriesWithAnActivityInsideItsRangeInDateOrder()
    {
        HoatDongKinhDoanh activity = Activity("Bán hàng");
        // Inside 1–31 March with an activity are the entries of 1 March and of 31 March at 14:00,
        // so DenNgay takes in the whole last day. The 10 March entry has no activity and the 1
        // April entry is out of range. The result is ordered by date, not by creation.
        NhatKyThuChi last = Entry(new DateTime(2024, 3, 31, 14, 0, 0), 1, activity);
        NhatKyThuChi first = Entry(new DateTime(2024, 3, 1), 2, activity);
        Entry(new DateTime(2024, 3, 10), 3);
        Entry(new DateTime(2024, 4, 1), 4, activity);
        BaoCaoHoatDongKinhDoanh report = os.CreateObject<BaoCaoHoatDongKinhDoanh>();
        report.TuNgay = new DateTime(2024, 3, 1);
        report.DenNgay = new DateTime(2024, 3, 31);

        Assert.Equal(new[] { first, last }, report.NhatKyThuChi);
    }

    [Fact]
    public void ReportSyncBuildsActivityRowsAndTotalsFromRootRows()
    {
        HoatDongKinhDoanh sales = Activity("Bán hàng", thu: true);
        HoatDongKinhDoanh retail = Activity("Bán lẻ", sales, true);
        HoatDongKinhDoanh wholesale = Activity("Bán sỉ", sales, true);
        HoatDongKinhDoanh rent = Activity("Thuê quán");
        Activity("Grandchild", retail);
        Entry(new DateTime(2024, 3, 5), 60, retail);
        Entry(new DateTime(2024, 3, 6), 40, wholesale);
        Entry(new DateTime(2024, 3, 7), 30, rent);
        BaoCaoHoatDongKinhDoanh report = os.CreateObject<BaoCaoHoatDongKinhDoanh>();
        report.TuNgay = new DateTime(2024, 3, 1);
        report.DenNgay = new DateTime(2024, 3, 31);
        report.GiamTruDoanhThu = 5;
        os.CommitChanges();

        // Child rows take the report when saved, so the first run's amounts come with the second.
        report.ActionDongBoDuLieuMethod();
        os.CommitChanges();
        report.ActionDongBoDuLieuMethod();
        os.CommitChanges();

        // There are four rows: Bán hàng, its two children and Thuê quán, with none for Grandchild.
        // Bán hàng is income, 60 + 40 = 100 through its children; Thuê quán is an expense of 30.
        // ConLai = 100 − 30 − 5 = 65.
        Assert.Equal(4, report.HoatDongKinhDoanhTreeList.Count);
        HoatDongKinhDoanhTreeList root = report.HoatDongKinhDoanhTreeList.Single(r => r.HoatDongKinhDoanh == sales);
        Assert.Equal(new[] { "Bán lẻ", "Bán sỉ" }, root.CapCon.Select(r => r.TenHoatDong));
        Assert.All(root.CapCon, r => Assert.Equal(report.TuNgay, r.TuNgay));
        Assert.Equal(report.DenNgay, root.DenNgay);
        Assert.Equal(100m, report.TongThuNhap);
        Assert.Equal(30m, report.TongChiPhi);
        Assert.Equal(65m, report.ConLai);

        // With HoanThanh set, sync adds no row for the new activity Khác. Once HoanThanh is
        // cleared, the next sync adds it, giving 5.
        Activity("Khác");
        report.HoanThanh = true;
        report.ActionDongBoDuLieuMethod();
        Assert.Equal(4, report.HoatDongKinhDoanhTreeList.Count);
        report.HoanThanh = false;
        report.ActionDongBoDuLieuMethod();
        Assert.Equal(5, report.HoatDongKinhDoanhTreeList.Count);
    }
}
