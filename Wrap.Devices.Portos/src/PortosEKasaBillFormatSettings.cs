using Sarah;

namespace Wrap.Devices.Portos
{
    /// <summary>
    /// The layout of a bill's text lines on the Portos printer: its line lengths, the fiscal mode and the bill's total.
    /// </summary>
    public class PortosEKasaBillFormatSettings : BillFormatSettings
    {
        public PortosEKasaBillFormatSettings(ConfigPortos config, bool isFiscalMode, BillTotalInfo? totalInfo)
        {
            FontALineLength = config.FontALineLength;
            FontBLineLength = config.FontBLineLength;
            DisableFormating = config.DisableFormating;
            IsFiscalMode = isFiscalMode;
            TotalInfo = totalInfo;
        }
    }
}
