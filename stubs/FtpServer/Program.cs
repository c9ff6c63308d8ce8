// Stand-in for an FTP server: an FTP server on 127.0.0.1 that takes any user and stores what it receives
// under the root folder. Run: dotnet run --project stubs/FtpServer -- --port <p> --root <dir>
using System;
using System.IO;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

public sealed class FtpServerStandIn : IDisposable, IMembershipProvider
{
    ServiceProvider _services;
    IFtpServerHost _host;
    public int Port;

    /// Starts the server on 127.0.0.1 (port 0: a free port, read back from Port) serving root.
    public static FtpServerStandIn Start(int port, string root)
    {
        FtpServerStandIn s = new FtpServerStandIn();
        ServiceCollection services = new ServiceCollection();
        services.Configure<DotNetFileSystemOptions>(o => o.RootPath = Path.GetFullPath(root));
        services.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = port; });
        services.AddFtpServer(b => b.UseDotNetFileSystem().UseSingleRoot());
        services.AddSingleton<IMembershipProvider>(s);
        s._services = services.BuildServiceProvider();
        s._host = s._services.GetRequiredService<IFtpServerHost>();
        s._host.StartAsync(CancellationToken.None).Wait();
        s.Port = s._services.GetRequiredService<IFtpServer>().Port;
        return s;
    }

    public Task<MemberValidationResult> ValidateUserAsync(string user, string password)
    {
        return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser,
            new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, user) }, "ftp"))));
    }

    public void Dispose()
    {
        _host.StopAsync(CancellationToken.None).Wait();
        _services.Dispose();
    }

    static void Main(string[] args)
    {
        int port = 2121;
        string root = "ftp-root";
        for (int i = 0; i + 1 < args.Length; i += 2)
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--root") root = args[i + 1];
        FtpServerStandIn s = Start(port, root);
        Console.WriteLine("FTP stand-in on ftp://127.0.0.1:" + s.Port + ", storing in " + Path.GetFullPath(root));
        Thread.Sleep(Timeout.Infinite);
    }
}
