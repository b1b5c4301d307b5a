// Stand-in for the POS host ("Sarah"): the device services that a platform gives the host.
namespace Sarah.Classes;

public interface IDevicePrinterService : IDisposable
{
    string SerialNo { get; }

    string Model { get; }

    bool IsReady();

    int GetStatus();

    void SendData(List<byte> data);
}

public interface IDeviceDisplayService
{
    void DisplayText(string line1, string line2);

    void DisplayClear();

    void InitDisplay();

    void DisplayDemo();
}
