// Stand-in for the Woyou printer service of a Sunmi-type terminal (a device): it subclasses the
// project's IWoyouServiceStub, keeps what it printed and what the customer display shows, has a
// printer state that a test may set, and answers through the callbacks it is given.
using Woyou.Aidlservice.Jiuiv5;

namespace Stubs.Devices.Woyou;

public class WoyouPrinterService : IWoyouServiceStub
{
    private static readonly Dictionary<int, string> StateTexts = new()
    {
        [2] = "Printer is updating", [3] = "Printer error", [4] = "Out of paper", [5] = "Overheating",
        [6] = "Cover is open", [7] = "Cutter error", [8] = "Cutter recovered", [9] = "No black mark",
    };

    /// <summary>1 ready; 2–9 the printer's error states.</summary>
    public int PrinterState { get; set; } = 1;

    /// <summary>
    /// The serial number, model and service version are fixed defaults that a test may set, whereas
    /// the real service reports the values of the terminal it runs on.
    /// </summary>
    public string SerialNo { get; set; } = "N4110000001";

    public string Modal { get; set; } = "T2mini";

    public string ServiceVersion { get; set; } = "4.2.20";

    /// <summary>The raw bytes the printer received.</summary>
    public List<byte> Printed { get; } = new();

    /// <summary>How many times the printer was initialised.</summary>
    public int InitCount { get; private set; }

    /// <summary>The lines on the customer display and their sizes.</summary>
    public string[] DisplayLines { get; private set; } = Array.Empty<string>();

    public int[] DisplaySizes { get; private set; } = Array.Empty<int>();

    /// <summary>The LCD commands received, in order (1 init, 2 wake up, 3 sleep, 4 clear).</summary>
    public List<int> LcdCommands { get; } = new();

    public override string GetServiceVersion() => ServiceVersion;

    public override string GetPrinterSerialNo() => SerialNo;

    public override string GetPrinterModal() => Modal;

    /// <summary>
    /// Returns whatever a test put in PrinterState, whereas the real service asks the printer for
    /// its current state.
    /// </summary>
    public override int UpdatePrinterState() => PrinterState;

    public override void PrinterInit(ICallback callback)
    {
        InitCount++;
        callback?.OnRunResult(true);
    }

    public override void SendRAWData(byte[] data, ICallback callback)
    {
        if (PrinterState != 1)
        {
            callback?.OnRaiseException(PrinterState, StateTexts.GetValueOrDefault(PrinterState, "Printer error"));
            return;
        }
        // The bytes are only collected in Printed and reported as a success, whereas the real
        // service passes them to the printer.
        Printed.AddRange(data);
        callback?.OnRunResult(true);
    }

    public override void SendLCDCommand(int flag)
    {
        LcdCommands.Add(flag);
        if (flag == 4)
            DisplayLines = Array.Empty<string>();
    }

    public override void SendLCDMultiString(string[] text, int[] align, ILcdCallback callback)
    {
        DisplayLines = text;
        DisplaySizes = align;
        callback?.OnRunResult(true);
    }

    public override void SendLCDString(string data, ILcdCallback callback) => SendLCDMultiString(new[] { data }, new[] { 1 }, callback);

    public override void SendLCDDoubleString(string topText, string bottomText, ILcdCallback callback) => SendLCDMultiString(new[] { topText, bottomText }, new[] { 1, 1 }, callback);

    // The calls below are not used by the project; the stand-in does not offer them.
    public override bool PostPrintData(string packageName, byte[] data, int offset, int length) => throw new NotSupportedException();
    public override int GetFirmwareStatus() => throw new NotSupportedException();
    public override void PrinterSelfChecking(ICallback callback) => throw new NotSupportedException();
    public override string GetPrinterVersion() => throw new NotSupportedException();
    public override int GetPrintedLength() => throw new NotSupportedException();
    public override void LineWrap(int n, ICallback callback) => throw new NotSupportedException();
    public override void SetAlignment(int alignment, ICallback callback) => throw new NotSupportedException();
    public override void SetFontName(string typeface, ICallback callback) => throw new NotSupportedException();
    public override void SetFontSize(float fontsize, ICallback callback) => throw new NotSupportedException();
    public override void PrintText(string text, ICallback callback) => throw new NotSupportedException();
    public override void PrintTextWithFont(string text, string typeface, float fontsize, ICallback callback) => throw new NotSupportedException();
    public override void PrintColumnsText(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback) => throw new NotSupportedException();
    public override void PrintBitmap(byte[] databitmap, ICallback callback) => throw new NotSupportedException();
    public override void PrintBarCode(string data, int symbology, int height, int width, int textposition, ICallback callback) => throw new NotSupportedException();
    public override void PrintQRCode(string data, int modulesize, int errorlevel, ICallback callback) => throw new NotSupportedException();
    public override void PrintOriginalText(string text, ICallback callback) => throw new NotSupportedException();
    public override void CommitPrinterBuffer() => throw new NotSupportedException();
    public override void CutPaper(ICallback callback) => throw new NotSupportedException();
    public override int GetCutPaperTimes() => throw new NotSupportedException();
    public override void OpenDrawer(ICallback callback) => throw new NotSupportedException();
    public override int GetOpenDrawerTimes() => throw new NotSupportedException();
    public override void EnterPrinterBuffer(bool clean) => throw new NotSupportedException();
    public override void ExitPrinterBuffer(bool commit) => throw new NotSupportedException();
    public override void Tax(byte[] data, ITax callback) => throw new NotSupportedException();
    public override int GetPrinterMode() => throw new NotSupportedException();
    public override int GetPrinterBBMDistance() => throw new NotSupportedException();
    public override void PrintColumnsString(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback) => throw new NotSupportedException();
    public override void SendLCDBitmap(byte[] databitmap, ILcdCallback callback) => throw new NotSupportedException();
    public override void CommitPrinterBufferWithCallback(ICallback callback) => throw new NotSupportedException();
    public override void ExitPrinterBufferWithCallback(bool commit, ICallback callback) => throw new NotSupportedException();
    public override void PrintBitmapCustom(byte[] databitmap, int type, ICallback callback) => throw new NotSupportedException();
    public override bool GetDrawerStatus() => throw new NotSupportedException();
    public override void SendLCDFillString(string data, int size, bool fill, ILcdCallback callback) => throw new NotSupportedException();
}
