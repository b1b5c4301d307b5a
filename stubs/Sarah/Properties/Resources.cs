// Stand-in for the POS host's resource strings (Sarah.Properties.Resources) that the drivers read.
namespace Sarah.Properties;

/// <summary>
/// These are fixed Slovak texts whatever the current culture, whereas the host's generated resource
/// class looks them up through a ResourceManager.
/// </summary>
public static class Resources
{
    public static string PaymentCash => "Hotovosť";
    public static string PaymentCard => "Platobná karta";
    public static string PaymentInvoice => "Faktúra";
    public static string PaymentVoucher => "Poukážka";
    public static string FPro_ItemPriceNotAllowed => "Položka {0}: {1} cena nie je povolená.";
    public static string FPro_ItemPriceZero => "nulová";
    public static string FPro_ItemPriceNegative => "záporná";
    public static string FPro_BillPaymentsError => "Súčet dokladu {0} nezodpovedá súčtu platieb {1}.";
    public static string FPro_ItemDiscountText => "Zľava";
    public static string DeviceNotSupportFunction => "Zariadenie nepodporuje funkciu: {0}.";
    public static string EKasa_NotEnableEKasaMode => "Doklad nie je v režime eKasa.";
    public static string EKasa_DocumentNotRegistered => "Doklad nebol zaevidovaný v eKasa.";
    public static string EKasa_DocumentNotSent => "Doklad bol zaevidovaný offline, do eKasa bude odoslaný neskôr.";
    public static string UnknownError => "Neznáma chyba.";
}
