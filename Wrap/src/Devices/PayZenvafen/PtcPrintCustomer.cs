using System.Runtime.InteropServices;
using Wrap.Devices.PayZenvafen.Properties;
using static Wrap.Devices.PayZenvafen.Properties.PayZenvafenResources;

namespace Wrap.Devices.PayZenvafen;

/// <summary>
/// Receipt modes for the customer
/// </summary>
[ComVisible(false)]
public enum PtcPrintCustomer
{
    /// <summary>
    /// Disable customer receipt
    /// </summary>
    [LocalizedDescription(nameof(PayQRPtcPrintCustomerNone), typeof(PayZenvafenResources))]
    None = 0,

    /// <summary>
    /// Show the receipt on the device
    /// </summary>
    [LocalizedDescription(nameof(PayQRPtcPrintCustomerDevice), typeof(PayZenvafenResources))]
    Device = 1,

    /// <summary>
    /// Transfer using available channels
    /// </summary>
    [LocalizedDescription(nameof(PayQRPtcPrintCustomerSend), typeof(PayZenvafenResources))]
    Send = 2
}
