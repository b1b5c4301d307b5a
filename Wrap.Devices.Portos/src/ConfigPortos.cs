using Sarah;

namespace Wrap.Devices.Portos
{
    /// <summary>
    /// Settings of a cash register with the Portos eKasa fiscal service.
    /// </summary>
    public class ConfigPortos : IConfigDevice
    {
        /// <summary>Address of the Portos eKasa service (its REST API).</summary>
        public string ServiceUrl { get; set; } = "http://localhost:3010";

        /// <summary>Timeout of one call in milliseconds.</summary>
        public int TimeoutMs { get; set; } = 15000;

        /// <summary>Code of the cash register (kód pokladnice) as the eKasa identity gives it.</summary>
        public string EKasaRegisterCode { get; set; } = string.Empty;

        /// <summary>A discount on an item is sent as its own discount line, the item at its price before the discount.</summary>
        public bool SendDiscountItem { get; set; } = true;

        /// <summary>A bill whose payments differ from its total is refused, not only reported.</summary>
        public bool DeniedTotalPriceWithPaymentsDiff2 { get; set; }

        public bool PrintCodeGoods { get; set; }

        /// <summary>The goods code stands on its own line above the name.</summary>
        public bool PrintCodeAlone { get; set; }

        public bool DiscountShowPercentage { get; set; } = true;

        public string? DocumentBanner { get; set; }

        public string? DocumentFoot { get; set; }

        public bool OpenDrawerAfterPrint { get; set; }

        /// <summary>A bill with a customer e-mail is sent by e-mail instead of printed.</summary>
        public bool IsEmailSetup { get; set; }

        /// <summary>Paper copies printed after an invoice bill that asks for none.</summary>
        public int AutoInvoicePaperCopy { get; set; }

        public bool ControlPrinterState { get; set; } = true;

        /// <summary>Characters on a line in font A and font B of the Portos printer.</summary>
        public int FontALineLength { get; set; } = 42;

        public int FontBLineLength { get; set; } = 56;

        public bool DisableFormating { get; set; }

        /// <summary>How long TestDevice waits for the service while it starts or verifies its licence.</summary>
        public int? StartupWaitMaxSeconds { get; set; } = 120;

        public int? StartupProbeIntervalSeconds { get; set; } = 5;

        /// <summary>Codes of the host's external displays that the Display methods forward to.</summary>
        public List<string> ExternDisplayCodes { get; set; } = new();
    }
}
