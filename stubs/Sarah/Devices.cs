// Stand-in for the POS host ("Sarah"): the driver interfaces and the types they exchange with the
// host (device information, answers, reports, locations, displays).
using System.Diagnostics;
using Tools.ComponentModel;

namespace Sarah;

public interface IConfigDevice { }

/// <summary>A driver of a fiscal output device, as the host uses it.</summary>
public interface IOutputDriver : IDisposable
{
    void InitDriver();

    bool TestDevice(int situation = 0);

    bool SendBill(Bill bill);

    int GetLastBillNo();

    bool CopyLastBill();

    bool OpenCashDrawer();
}

/// <summary>The eKasa side of a fiscal driver.</summary>
public interface ICashEKasa
{
    CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop);

    CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop);

    CommandReturnInfo EKasaRegisterLocation(EKasaLocation ekasaLocation);

    int GetUnprocessedRequestsCount();
}

/// <summary>A customer display that the host holds as an external device.</summary>
public interface IExternalDisplay
{
    void DisplayRunDemo();

    void DisplayText(int position, string text);

    void DisplayClear();

    void DisplayData(DisplayData data);

    void DisplayBill(Bill? bill, DisplayOperation operation);

    void DisplayHtml(string htmlData);
}

public static class DeviceState4
{
    public delegate void ChangeStateHandler(object sender, int state);
}

public delegate void ShowProgressEventHandler(int progress);

public class PortChangeEventArgs : EventArgs
{
    public string? PortName { get; set; }
}

public class IntervalData
{
    public DateTime From { get; set; }

    public DateTime To { get; set; }
}

public class IntervalReport : IntervalData { }

public class DayReportInfo { }

public class MonthReportInfo { }

public enum DocumentType
{
    Bill,
    CashIn,
    CashOut,
}

public class DisplayData
{
    public List<string> Lines { get; set; } = new();
}

public enum DisplayOperation
{
    Show,
    Update,
    Clear,
}

public class InfoDevice
{
    public InfoDevice(string versionDll, string snDevice, string deviceInfo, string? licence)
    {
        this.versionDll = versionDll;
        this.snDevice = snDevice;
        this.deviceInfo = deviceInfo;
        this.licence = licence;
    }

    public string versionDll;
    public string snDevice;
    public string deviceInfo;
    public string? licence;
}

public class InfoEKasa
{
    public InfoEKasa(string? name, string? version, string? info)
    {
        Name = name;
        Version = version;
        Info = info;
    }

    public string? Name { get; }

    public string? Version { get; }

    public string? Info { get; }
}

public enum Command
{
    PrintBill,
    FPro_TestStatusPrinterEnableStatusBillOpenned,
}

/// <summary>The answer of a device to a command of the host.</summary>
public class Answer
{
    public Answer() { }

    public Answer(Command command, string? message, TraceEventType eventType)
    {
        Command = command;
        Message = message;
        EventType = eventType;
        EventTypeApp = eventType;
    }

    public int BillNo { get; set; }

    public string? Message { get; set; }

    public Command Command { get; set; }

    public bool DeviceIsReady { get; set; }

    public TraceEventType EventType { get; set; }

    public TraceEventType EventTypeApp { get; set; }

    public bool ServerIsOn { get; set; }

    public DateTime Time { get; set; }
}

public class AnswerCollection : List<Answer> { }

public class CommandReturnInfo
{
    public int DocumentNo { get; set; }

    public DateTime? DocumentDate { get; set; }

    public EKasaData? EKasaData { get; set; }
}

public class JournalStateInfo
{
    /// <summary>Free part of the memories in percent.</summary>
    public int TextMemoryState { get; set; }

    public int BinaryMemoryState { get; set; }

    public string? Message { get; set; }
}

public enum EKasaSaleMode
{
    Online,
    ParagonFolled,
}

/// <summary>The eKasa data of a document: paragon number and date, e-mail, and what the eKasa answered.</summary>
public class EKasaData
{
    public static EKasaData Empty => new(EKasaSaleMode.Online, null, null, null);

    public EKasaData(EKasaSaleMode saleMode, string? cisloParagon, string? id, string? okp)
    {
        SaleMode = saleMode;
        this.cisloParagon = cisloParagon;
        Id = id;
        OKP = okp;
    }

    public EKasaSaleMode SaleMode { get; }

    public string? cisloParagon;
    public DateTime? datumParagon;
    public string? email;

    public string? Id { get; private set; }

    public string? OKP { get; private set; }

    public string? Message { get; private set; }

    public int Error { get; private set; }

    /// <summary>A copy with the eKasa answer.</summary>
    public EKasaData With(string? id, string? okp, string? message, int error)
    {
        var copy = (EKasaData)MemberwiseClone();
        copy.Id = id;
        copy.OKP = okp;
        copy.Message = message;
        copy.Error = error;
        return copy;
    }
}

public enum EKasaLocationType
{
    GpsLocation,
    StreetLocation,
    OtherLocation,
}

public class EKasaLocation
{
    public EKasaLocationType Type { get; set; }

    public decimal Longitude { get; set; }

    public decimal Latitude { get; set; }

    public string? StreetName { get; set; }

    public string? BuildingNumber { get; set; }

    public string? PropertyRegNumber { get; set; }

    public string? Municipality { get; set; }

    public string? PostalCode { get; set; }

    public string? Description { get; set; }

    public override string ToString() => Type switch
    {
        EKasaLocationType.GpsLocation => $"GPS {Latitude}, {Longitude}",
        EKasaLocationType.StreetLocation => $"{StreetName} {PropertyRegNumber}/{BuildingNumber}, {PostalCode} {Municipality}",
        _ => Description ?? string.Empty,
    };
}

public enum MediumOfPayment
{
    [LocalizedDescription(nameof(Properties.Resources.PaymentCash), typeof(Properties.Resources))]
    Cash = 0,
    [LocalizedDescription(nameof(Properties.Resources.PaymentCard), typeof(Properties.Resources))]
    Card = 1,
    [LocalizedDescription(nameof(Properties.Resources.PaymentInvoice), typeof(Properties.Resources))]
    Invoice = 2,
    [LocalizedDescription(nameof(Properties.Resources.PaymentVoucher), typeof(Properties.Resources))]
    Voucher = 3,
    /// <summary>Not a payment: the rounding of the total.</summary>
    Rounding = 999,
}
