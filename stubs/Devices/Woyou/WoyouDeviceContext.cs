// Stand-in for the Android context of a Sunmi-type terminal: it offers the Woyou printer service,
// which runs in another process, so the binder that BindService hands over is a remote one.
using Android.Content;
using Android.OS;

namespace Stubs.Devices.Woyou;

public class WoyouDeviceContext : Context
{
    public const string ServicePackage = "woyou.aidlservice.jiuiv5";
    public const string ServiceAction = "woyou.aidlservice.jiuiv5.IWoyouService";

    // Connections stay registered until unbound, also when the bind failed.
    private readonly List<IServiceConnection> bound = new();

    public WoyouDeviceContext(WoyouPrinterService printerService)
    {
        PrinterService = printerService;
    }

    public WoyouPrinterService PrinterService { get; }

    public bool ServiceStarted { get; private set; }

    public override ComponentName? StartService(Intent service)
    {
        if (!Offers(service))
            return null;
        ServiceStarted = true;
        return new ComponentName(ServicePackage, nameof(WoyouPrinterService));
    }

    public override bool BindService(Intent service, IServiceConnection conn, Bind flags)
    {
        bound.Add(conn);
        if (!Offers(service) || (!ServiceStarted && !flags.HasFlag(Bind.AutoCreate)))
            return false;
        ServiceStarted = true;
        conn.OnServiceConnected(new ComponentName(ServicePackage, nameof(WoyouPrinterService)), RemoteBinder.Across(PrinterService)!);
        return true;
    }

    public override void UnbindService(IServiceConnection conn)
    {
        if (!bound.Remove(conn))
            throw new ArgumentException("Service not registered: " + conn);
    }

    private static bool Offers(Intent intent) => intent.Package == ServicePackage && intent.Action == ServiceAction;
}
