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
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using Xunit;

// The console and the current user are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The application as HAN.Win joins it: the RENTEVEL module, standard authentication, Setup and Start.
public class ApplicationTests
{
    readonly WinApplication application = new WinApplication();

    public ApplicationTests()
    {
        application.Modules.Add(new RENTEVELModule());
        application.Security = new SecurityStrategyComplex(typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), new AuthenticationStandard());
        application.Setup();
    }

    string Start(string input)
    {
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
            process.StandardInput.Write("Administrator\nwrong\nAdministrator\n\nnew DanhSachQuan\nset TenQuan Quán A\nsave\nopen DanhSachQuan\nexit\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            Assert.Contains("Wrong user name or password.", output);
            Assert.Contains("Quản lý Tài chính\n    Báo cáo HĐKD (BaoCaoHoatDongKinhDoanh)", output);
            Assert.Contains("Saved.", output);
            Assert.Contains("1. MaQuan = 0; TenQuan = Quán A", output);
        }
    }

    [Fact]
    public void UpdaterSeedsUsersAndRolesOnceOnly()
    {
        Start("");
        Start("");

        Session session = ((XPObjectSpace)application.CreateObjectSpace()).Session;
        PermissionPolicyUser[] users = new XPCollection<PermissionPolicyUser>(session).ToArray();
        PermissionPolicyRole[] roles = new XPCollection<PermissionPolicyRole>(session).ToArray();
        Assert.Equal(new[] { "User", "Administrator" }, users.Select(u => u.UserName));
        Assert.Equal(new[] { "Default", "Administrators" }, roles.Select(r => r.Name));
        Assert.Equal(new[] { roles[0] }, users[0].Roles);
        Assert.Equal(new[] { roles[1] }, users[1].Roles);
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

        int mainWindow = output.IndexOf("Navigation:");
        Assert.Contains("Actions: Đăng ký", output.Substring(0, mainWindow));
        Assert.DoesNotContain("Đăng ký", output.Substring(mainWindow));
        Assert.Contains("Actions: Hoàn thành", output.Substring(mainWindow));
    }
}
