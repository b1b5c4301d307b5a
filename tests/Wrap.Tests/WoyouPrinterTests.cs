/*
 * Tests drive ZenvotraPrinterDroid against the in-process WoyouPrinterService fake, covering
 * printing, status codes, the customer display and the binder stub/proxy marshalling. xUnit builds
 * a new instance for every test, so each one gets its own service and a printer already bound to
 * it. Tests arrange their inputs by setting service fields such as PrinterState, then check what
 * reached the service through Printed, DisplayLines and the counters.
 */
using System.Security;
using Android.OS;
using Sarah.Classes;
using Stubs.Devices.Woyou;
using Tools;
using Woyou.Aidlservice.Jiuiv5;
using Wrap.Droid.Services;

namespace Wrap.Tests;

public class WoyouPrinterTests
{
    private readonly WoyouPrinterService service = new();
    private readonly ZenvotraPrinterDroid printer = new();

    /// <summary>
    /// Binding here gives every test a ready printer sharing this service; the unbound cases
    /// construct their own printer.
    /// </summary>
    public WoyouPrinterTests()
    {
        printer.Init(new WoyouDeviceContext(service));
    }

    [Fact]
    public void Init_BindsTheServiceAndReadsItsVersion()
    {
        var context = new WoyouDeviceContext(service);
        var fresh = new ZenvotraPrinterDroid();
        // Before Init the printer has no connection, so it reports not ready.
        Assert.False(fresh.IsReady());

        fresh.Init(context);

        Assert.True(context.ServiceStarted);
        Assert.True(fresh.IsReady());
        // Reads the private serviceConn field by reflection, so renaming that field fails this
        // test at run time, not at compile time.
        var connection = (WoyouServiceConnection)typeof(ZenvotraPrinterDroid).GetField("serviceConn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(fresh)!;
        Assert.Equal("4.2.20", connection.ServiceVersion);
        Assert.IsType<IWoyouServiceStub.Proxy>(connection.GetService());
    }

    [Fact]
    public void SerialNoAndModel_AreReadFromThePrinter()
    {
        IDevicePrinterService host = printer;

        Assert.Equal("N4110000001", host.SerialNo);
        Assert.Equal("T2mini", host.Model);
    }

    [Fact]
    public void SendData_ResetsThePrinterThenSendsTheBytes()
    {
        IDevicePrinterService host = printer;

        host.SendData(new List<byte> { 0x1B, 0x40, (byte)'A' });
        // The empty payload must cause no second reset, which is why InitCount stays 1.
        host.SendData(new List<byte>());

        Assert.Equal(1, service.InitCount);
        // The caller's bytes arrive unchanged after the two prefix bytes the printer sends first.
        Assert.Equal(new byte[] { 0x1C, 0x2E, 0x1B, 0x40, (byte)'A' }, service.Printed);
    }

    [Fact]
    public void SendData_RaisesThePrintersFailure()
    {
        service.PrinterState = 4;

        var ex = Assert.Throws<MessageException>(() => printer.SendData(new byte[] { 1 }));

        Assert.Equal("Out of paper, code: 4", ex.Message);
        Assert.True(ex.ShowBallon);
        Assert.Empty(service.Printed);

        // A printer that was never Init'ed fails with code 0 and the no-answer text.
        IDevicePrinterService unbound = new ZenvotraPrinterDroid();
        Assert.Equal("No answer from the printer, code: 0", Assert.Throws<MessageException>(() => unbound.SendData(new List<byte> { 1 })).Message);
    }

    [Theory]
    [InlineData(4, "Out of paper")]
    [InlineData(6, "Open cover")]
    [InlineData(9, "No black mark detected")]
    [InlineData(42, "Unknow printer state")]
    public void GetStatus_ReturnsOneWhenReady_AndThrowsTheStateText(int state, string text)
    {
        // State 42 has no named text, so it falls to the generic message.
        Assert.Equal(1, printer.GetStatus());

        service.PrinterState = state;

        Assert.Equal(text, Assert.Throws<MessageException>(() => printer.GetStatus()).Message);
    }

    [Fact]
    public void Display_SendsLinesSizesAndCommands()
    {
        IDeviceDisplayService display = printer;

        display.DisplayText("Spolu", "12,50 €");
        // Empty strings interleave the two values, and sizes 2 and 4 alternate to match them.
        Assert.Equal(new[] { "", "Spolu", "", "12,50 €" }, service.DisplayLines);
        Assert.Equal(new[] { 2, 4, 2, 4 }, service.DisplaySizes);

        display.DisplayDemo();
        Assert.Equal(new[] { 1, 2, 4 }, service.LcdCommands);
        Assert.Empty(service.DisplayLines);
    }

    [Fact]
    public void Stub_RefusesParcelWithAnotherInterfaceToken()
    {
        var remote = RemoteBinder.Across(service)!;
        var data = Parcel.Obtain();
        var reply = Parcel.Obtain();
        // The wrong token makes the stub's check fail; the SecurityException travels back in the
        // reply parcel rather than being thrown by Transact.
        data.WriteInterfaceToken("woyou.aidlservice.jiuiv5.ICallback");

        remote.Transact(IWoyouServiceStub.TransactionGetServiceVersion, data, reply, 0);

        Assert.Throws<SecurityException>(() => reply.ReadException());
        // No local interface here, so AsInterface must take the proxy path.
        Assert.Null(remote.QueryLocalInterface("woyou.aidlservice.jiuiv5.IWoyouService"));
    }

    [Fact]
    public void Proxy_CarriesStringsArraysAndBooleansAcross()
    {
        var proxy = IWoyouServiceStub.AsInterface(RemoteBinder.Across(service)!);
        var callback = new DisplayCallback();
        var lines = new[] { "Ďakujeme", "", "za nákup" };

        proxy.SendLCDMultiString(lines, new[] { 1, 2, 3 }, callback);

        Assert.Equal(lines, service.DisplayLines);
        // NotSame shows the array was rebuilt from the parcel, not passed by reference.
        Assert.NotSame(lines, service.DisplayLines);
        Assert.Equal(new[] { 1, 2, 3 }, service.DisplaySizes);
        Assert.True(callback.isSuccess);
        // Given a local service, AsInterface returns it itself with no proxy.
        Assert.Same(service, IWoyouServiceStub.AsInterface(service));
    }
}
