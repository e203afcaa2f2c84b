/*
 * Runs the launcher as a real process under mono in a throwaway folder. The constructor copies in
 * the launcher together with older copies of the five files. It then points the launcher's config
 * at a release server started on a free loopback port and waits until that port answers. Dispose
 * stops the server and deletes the folder. The tests compare the app folder's files with the
 * release folder's.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The launcher run under Mono in a temporary app folder against the stand-in release server on loopback.
public class LauncherTests : IDisposable
{
    static readonly string[] Files = { "MELNERAUtilities.dll", "HAN.Win.exe", "HAN.Module.dll", "HAN.Module.Win.dll", "Model.xafml" };
    static readonly string Build = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string Root = Path.GetFullPath(Path.Combine(Build, "../../../.."));
    readonly string work = Path.Combine(Path.GetTempPath(), "han-launcher-" + Guid.NewGuid().ToString("N"));
    readonly string app, release;
    readonly Process server;

    public LauncherTests()
    {
        app = Path.Combine(work, "app");
        release = Path.Combine(work, "release");
        Directory.CreateDirectory(app);
        foreach (string file in new[] { "DevExpress.StandIn.dll", "AlvaLin.exe" })
        {
            File.Copy(Path.Combine(Build, file), Path.Combine(app, file));
        }
        foreach (string file in Files)
        {
            File.WriteAllText(Path.Combine(app, file), "older copy");
        }
        // Port 0 lets the system choose a free port. The listener is stopped at once so the server
        // script can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Replacing the release URL with the loopback address keeps the trailing '/'. The launcher
        // needs it because it appends each file name directly.
        File.WriteAllText(Path.Combine(app, "AlvaLin.exe.config"), File.ReadAllText(Path.Combine(Root, "AlvaLin/App.config"))
            .Replace("https://files.example/releases/master/", $"http://127.0.0.1:{port}/"));
        server = Process.Start(new ProcessStartInfo("bash", $"{Root}/stubs/release/serve.sh {port} {release} {Build}") { UseShellExecute = false, RedirectStandardError = true });
        // Up to 100 retries 100 ms apart, about ten seconds. After that the filter is false, and
        // the SocketException fails the constructor.
        for (int tries = 0; ; tries++)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                break;
            }
            catch (SocketException) when (tries < 100)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
        Directory.Delete(work, true);
    }

    string RunLauncher()
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "AlvaLin.exe")
        {
            WorkingDirectory = app,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        // MONO_IOMAP=all lets Mono accept the backslash the launcher puts into its destination
        // paths.
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process launcher = Process.Start(start))
        {
            launcher.StandardInput.Close();
            string output = launcher.StandardOutput.ReadToEnd();
            launcher.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void LauncherEndsHanWinReplacesTheFilesAndStartsHanWin()
    {
        // A copy of sleep named HAN.Win is what the launcher's process-name lookup finds. It would
        // run 600 seconds, so its exit within 5 seconds shows the launcher killed it.
        string fakeHanWin = Path.Combine(work, "HAN.Win");
        File.Copy("/bin/sleep", fakeHanWin);
        Process.Start("chmod", "+x " + fakeHanWin).WaitForExit();
        using (Process running = Process.Start(fakeHanWin, "600"))
        {
            string output = RunLauncher();

            Assert.True(running.WaitForExit(5000));
            foreach (string file in Files)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(release, file)), File.ReadAllBytes(Path.Combine(app, file)));
            }
            Assert.Contains("AuthenticationStandardLogonParameters", output);
        }
    }

    [Fact]
    public void AFileTheServerLacksIsReportedAndTheOthersStillCome()
    {
        // Removing one file from the release makes its download fail. Its older copy must survive
        // because the launcher deletes a file only after the download succeeds.
        File.Delete(Path.Combine(release, "MELNERAUtilities.dll"));

        string output = RunLauncher();

        Assert.Contains("Phat sinh loi!", output);
        Assert.Equal("older copy", File.ReadAllText(Path.Combine(app, "MELNERAUtilities.dll")));
        foreach (string file in Files.Skip(1))
        {
            Assert.Equal(File.ReadAllBytes(Path.Combine(release, file)), File.ReadAllBytes(Path.Combine(app, file)));
        }
    }
}
