/*
 * Drives the whole application through its console. Each test gets a fresh WinApplication set up
 * with the RENTEVEL module and standard authentication. Start feeds it a script on standard input:
 * a user name line, a password line, then one command per line up to exit or logoff. Everything
 * printed comes back as a string for the asserts. Data that a script must find is created
 * beforehand through an object space and committed. One test instead runs the built HAN.Win.exe
 * under mono as a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Xpo;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using Xunit;

// The console and the current user are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The application as HAN.Win joins it: the RENTEVEL module, standard authentication, Setup and Start.
public class ApplicationTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own
    /// application.
    /// </summary>
    readonly WinApplication application = new WinApplication();

    public ApplicationTests()
    {
        application.Modules.Add(new RENTEVELModule());
        application.Security = new SecurityStrategyComplex(typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), new AuthenticationStandard());
        // Setup has to run before Start and before CreateObjectSpace, which the tests call on this
        // same application.
        application.Setup();
    }

    string Start(string input)
    {
        // Console is swapped for the script and a capture buffer. It is restored in finally so
        // that a throwing Start does not leave later tests reading a used-up reader or writing
        // into this buffer.
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            application.Start();
        }
        finally
        {
            Console.SetIn(oldIn);
            Console.SetOut(oldOut);
        }
        return output.ToString();
    }

    [Fact]
    public void HanWinLogsOnAfterAWrongPasswordAndRunsCommands()
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "HAN.Win.exe")
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using (Process process = Process.Start(start))
        {
            // The first attempt uses the password 'wrong' and is refused. The second gives
            // Administrator with an empty password line and logs on; a shop is then created,
            // named, saved and listed.
            process.StandardInput.Write("Administrator\nwrong\nAdministrator\n\nnew DanhSachQuan\nset TenQuan Quán A\nsave\nopen DanhSachQuan\nexit\n");
            process.StandardInput.Close();
            // Reading all output before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            Assert.Contains("Wrong user name or password.", output);
            Assert.Contains("Quản lý Tài chính\n    Báo cáo HĐKD (BaoCaoHoatDongKinhDoanh)", output);
            Assert.Contains("Saved.", output);
            // MaQuan was never set, so it is listed with its default 0.
            Assert.Contains("1. MaQuan = 0; TenQuan = Quán A", output);
        }
    }

    [Fact]
    public void UpdaterSeedsUsersAndRolesOnceOnly()
    {
        // Starting twice with empty input runs the updater twice. The asserts then find exactly
        // two users and two roles, which shows the second run added nothing.
        Start("");
        Start("");

        Session session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
        PermissionPolicyUser[] users = new XPCollection<PermissionPolicyUser>(session).ToArray();
        PermissionPolicyRole[] roles = new XPCollection<PermissionPolicyRole>(session).ToArray();
        Assert.Equal(new[] { "User", "Administrator" }, users.Select(u => u.UserName));
        Assert.Equal(new[] { "Default", "Administrators" }, roles.Select(r => r.Name));
        Assert.Equal(new[] { roles[0] }, users[0].Roles);
        Assert.Equal(new[] { roles[1] }, users[1].Roles);
        // The Administrator's password is empty, which is why every script answers the password
        // prompt with an empty line.
        Assert.True(users[1].ComparePassword(""));
        Assert.False(roles[0].IsAdministrative);
        Assert.True(roles[1].IsAdministrative);
        Assert.Equal(new[]
        {
            "Object PermissionPolicyUser Read [Oid] = CurrentUserId() Allow",
            "Navigation Application/NavigationItems/Items/Default/Items/MyDetails Allow",
            "Member PermissionPolicyUser.ChangePasswordOnFirstLogon Write [Oid] = CurrentUserId() Allow",
            "Member PermissionPolicyUser.StoredPassword Write [Oid] = CurrentUserId() Allow",
            "Type PermissionPolicyRole Read Deny",
            "Type ModelDifference Read;Write Allow",
            "Type ModelDifferenceAspect Read;Write Allow",
        }, roles[0].Permissions);
    }

    [Fact]
    public void DataEntryAccountantSeesOnlyUnfinishedCashBookEntries()
    {
        // The role gets only its name here. The asserts require that KeToan is shown the
        // unfinished entry but not the one with HoanThanh set, while Administrator is shown both.
        XPObjectSpace objectSpace = (XPObjectSpace)application.CreateObjectSpace();
        PermissionPolicyRole role = objectSpace.CreateObject<PermissionPolicyRole>();
        role.Name = "Kế toán nhập liệu";
        PermissionPolicyUser accountant = objectSpace.CreateObject<PermissionPolicyUser>();
        accountant.UserName = "KeToan";
        accountant.Roles.Add(role);
        objectSpace.CreateObject<NhatKyThuChi>().NoiDung = "open";
        NhatKyThuChi done = objectSpace.CreateObject<NhatKyThuChi>();
        done.NoiDung = "done";
        done.HoanThanh = true;
        objectSpace.CommitChanges();

        string accountantView = Start("KeToan\n\nopen NhatKyThuChi\nexit\n");
        string administratorView = Start("Administrator\n\nopen NhatKyThuChi\nexit\n");

        Assert.Contains("NoiDung = open", accountantView);
        Assert.DoesNotContain("NoiDung = done", accountantView);
        Assert.Contains("NoiDung = open", administratorView);
        Assert.Contains("NoiDung = done", administratorView);
    }

    [Fact]
    public void SignUpIsOfferedOnTheLogonWindowOnly()
    {
        string output = Start("Administrator\n\nopen DanhSachQuan\nnew NhatKyThuChi\nexit\n");

        // Output before the first 'Navigation:' belongs to the logon window. If that text never
        // appears, IndexOf gives -1 and Substring throws instead of an assert failing.
        int mainWindow = output.IndexOf("Navigation:");
        Assert.Contains("Actions: Đăng ký", output.Substring(0, mainWindow));
        Assert.DoesNotContain("Đăng ký", output.Substring(mainWindow));
        Assert.Contains("Actions: Hoàn thành", output.Substring(mainWindow));
    }

    [Fact]
    public void PurchaseInvoiceTotalsItsLinesForTwoGoods()
    {
        // Two lines of 2 × 100 and 3 × 50 are added to the invoice by goods name, so its SoTien
        // comes to 200 + 150 = 350.
        string output = Start("Administrator\n\n"
            + "new DanhSachHangHoa\nset TenHangHoa Vang đỏ\nsave\nnew DanhSachHangHoa\nset TenHangHoa Vang trắng\nsave\n"
            + "new HoaDonMuaHangItems\nset MaHangHoa Vang đỏ\nset SoLuong 2\nset DonGia 100\nsave\n"
            + "new HoaDonMuaHangItems\nset MaHangHoa Vang trắng\nset SoLuong 3\nset DonGia 50\nsave\n"
            + "new HoaDonMuaHang\nset MaHoaDon HD1\nadd HoaDonMuaHangItems Vang đỏ\nadd HoaDonMuaHangItems Vang trắng\nsave\n"
            + "open HoaDonMuaHang\nselect 1\nexit\n");

        Assert.DoesNotContain("Error", output);
        Assert.Contains("SoTien = 350\n  GhiChu = \n  HoaDonMuaHangItems = [Vang đỏ, Vang trắng]", output);
    }

    [Fact]
    public void ChangesLeftUnsavedInAViewAreDiscarded()
    {
        // The new report is left unsaved when KhachHang is opened, and the rename to Binh is still
        // unsaved at logoff. Only the saved customer An may reach the database.
        string output = Start("Administrator\n\nnew BaoCaoHoatDongKinhDoanh\n"
            + "open KhachHang\nnew KhachHang\nset TenKhachHang An\nsave\n"
            + "open KhachHang\nselect 1\nset TenKhachHang Binh\nlogoff\n");

        Session session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
        Assert.Contains("Changes not saved were discarded.", output);
        Assert.Contains("Saved.", output);
        Assert.Empty(new XPCollection<BaoCaoHoatDongKinhDoanh>(session));
        Assert.Equal(new[] { "An" }, new XPCollection<KhachHang>(session).Select(k => k.TenKhachHang));
    }

    [Fact]
    public void JournalEntryTakesALeafActivityAndActionsRunOnlyWhenConfirmed()
    {
        // Setting HoatDongKinhDoanh to Bán hàng, which has a child, is refused; the leaf Bán lẻ is
        // then accepted. The entry spends 500 from account 0011, so the account's row shows Ton =
        // 0 − 500 = -500.
        string output = Start("Administrator\n\n"
            + "new HoatDongKinhDoanh\nset TenHoatDong Bán hàng\nsave\n"
            + "new HoatDongKinhDoanh\nset TenHoatDong Bán lẻ\nset CapCha Bán hàng\nsave\n"
            + "new DanhSachTaiKhoan\nset SoTaiKhoan 0011\nsave\n"
            + "new NhatKyThuChi\nset ThoiGianThucHien 2024-03-31 14:00\nset SoTien 500\nset HoatDongKinhDoanh Bán hàng\nset HoatDongKinhDoanh Bán lẻ\nset SoTaiKhoanChi 0011\nsave\n"
            + "open DanhSachTaiKhoan\nnew BaoCaoHoatDongKinhDoanh\nset TuNgay 2024-03-01\nset DenNgay 2024-03-31\nsave\n"
            + "do Đồng bộ dữ liệu\nn\nshow\ndo Đồng bộ dữ liệu\ny\nexit\n");

        Session session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
        Assert.Contains("Error: No HoatDongKinhDoanh 'Bán hàng'.", output);
        Assert.Equal("Bán lẻ", new XPCollection<NhatKyThuChi>(session).Single().HoatDongKinhDoanh.TenHoatDong);
        // Splitting on the confirmation prompt gives the text before the first prompt plus one
        // part per prompt, so three parts means both 'do' commands asked. After 'n', the report
        // has no activity rows yet but already lists the entry, coded from its date. After 'y',
        // both activities appear.
        string[] answers = output.Split(new[] { "Are you sure? (y/n) " }, StringSplitOptions.None);
        Assert.Contains("TongChi = 500; Ton = -500", answers[0]);
        Assert.Equal(3, answers.Length);
        Assert.Contains("HoatDongKinhDoanhTreeList = []\n  NhatKyThuChi = [20240331140000]", answers[1]);
        Assert.Contains("HoatDongKinhDoanhTreeList = [Bán hàng, Bán lẻ]", answers[2]);
    }
}
