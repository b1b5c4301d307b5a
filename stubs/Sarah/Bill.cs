// Stand-in for the POS host ("Sarah"): the bill that the host hands to a driver, its items and
// payments, and the plain text lines it is printed as.
using System.Globalization;

namespace Sarah;

public enum BillType
{
    Receipt,
    Invoice,
}

public enum ItemType
{
    Position,
    Banner,
    EmptyLine,
    End,
}

/// <summary>Why an item carries no VAT; 1 and up in the order of the eKasa reasons.</summary>
public enum VATExcludeType
{
    Undefined = 0,
    ReverseCharge = 1,
    ExemptionGood = 2,
    TravelAgency = 3,
    UsedGood = 4,
    Artwork = 5,
    CollectiblesAndAntiques = 6,
}

/// <summary>The kind of the seller id an item is sold for.</summary>
public enum CustomerIDType
{
    Default,
    ICO,
    DIC,
}

public enum BarCodeType
{
    None,
    EAN13,
    Code128,
    QR_Code,
}

public class BarCode
{
    public BarCodeType CodeType { get; set; }

    public string Code { get; set; } = string.Empty;
}

/// <summary>A VAT rate in percent.</summary>
public class Dph
{
    public Dph(decimal? value)
    {
        Value = value;
    }

    public decimal? Value { get; set; }
}

public class DiscountItem
{
    /// <summary>The discount in percent.</summary>
    public decimal? discount;

    /// <summary>The VAT rate of the discount.</summary>
    public decimal? dph;

    /// <summary>The discount on one unit, in money.</summary>
    public decimal? discountCash;
}

/// <summary>Print attributes of a text line.</summary>
public class FontAttribute
{
    public bool Bold { get; set; }

    public bool DoubleWidth { get; set; }

    public bool DoubleHeight { get; set; }

    public bool Underline { get; set; }

    public bool Inverted { get; set; }

    /// <summary>Font B, the narrow one.</summary>
    public bool FontB { get; set; }

    /// <summary>The number of this attribute set; 0 is the plain font.</summary>
    public int FontAttDefNo => (Bold ? 1 : 0) | (DoubleWidth ? 2 : 0) | (DoubleHeight ? 4 : 0) | (Underline ? 8 : 0) | (Inverted ? 16 : 0) | (FontB ? 32 : 0);

    /// <summary>Characters on a line in this font: font A or B, halved for double width.</summary>
    public static int GetLineLength(FontAttribute? font, int fontALineLength, int fontBLineLength, bool disableFormating)
    {
        if (font == null || disableFormating)
            return fontALineLength;
        var length = font.FontB ? fontBLineLength : fontALineLength;
        return font.DoubleWidth ? length / 2 : length;
    }
}

public class TextItem
{
    public TextItem(string? text, FontAttribute? font)
    {
        Text = text ?? string.Empty;
        TextFontAtt = font ?? new FontAttribute();
    }

    public string Text { get; set; }

    public FontAttribute TextFontAtt { get; set; }

    public BarCode? BarCode { get; set; }
}

public class BillItem
{
    public ItemType ItemType { get; set; } = ItemType.Position;

    public string Name { get; set; } = string.Empty;

    public string? Code { get; set; }

    public BarCode? BarCode { get; set; }

    public decimal? Quantity { get; set; }

    public string? UnitText { get; set; }

    public decimal? UnitPrice { get; set; }

    /// <summary>The line price after the discount.</summary>
    public decimal? Price { get; set; }

    public Dph Dph { get; set; } = new(0);

    public VATExcludeType VATExcludeReason { get; set; }

    public DiscountItem? DiscountItem { get; set; }

    public bool ItemIsDiscount { get; set; }

    public bool ItemIsSurcharge { get; set; }

    public bool ItemIsCoupon { get; set; }

    public string? CouponNo { get; set; }

    public bool ReturnableContainer { get; set; }

    /// <summary>The eKasa id of the document that a returned item was sold on.</summary>
    public string? CanceledLink { get; set; }

    /// <summary>The invoice that an invoice bill pays.</summary>
    public string? DocumentLink { get; set; }

    public string? TextUnderItem { get; set; }

    public string? VATLink { get; set; }

    public CustomerIDType VATLinkType { get; set; }

    public bool SeparateItemFromNextItem { get; set; }

    public string? SeparatorChar { get; set; }

    public FontAttribute Font { get; set; } = new();
}

/// <summary>How the total of a bill is shown under its items.</summary>
public class BillTotalInfo
{
    public string Caption { get; set; } = "SPOLU";
}

/// <summary>The layout that a driver gives for the bill's text lines.</summary>
public class BillFormatSettings
{
    public int FontALineLength { get; set; } = 42;

    public int FontBLineLength { get; set; } = 56;

    public bool DisableFormating { get; set; }

    public bool IsFiscalMode { get; set; }

    public BillTotalInfo? TotalInfo { get; set; }
}

public class Bill
{
    public class Payment
    {
        public MediumOfPayment MediumOfPayment { get; set; }

        public decimal PaymentValue { get; set; }

        public string? Text { get; set; }
    }

    public string Guid { get; set; } = System.Guid.NewGuid().ToString();

    public BillType BillType { get; set; }

    public bool NonFiscal { get; set; }

    public string? OriginalXml { get; set; }

    public List<BillItem> BillItems { get; set; } = new();

    public List<Payment> Payments { get; set; } = new();

    public Payment RoundingTotal { get; set; } = new() { MediumOfPayment = MediumOfPayment.Rounding };

    public List<TextItem>? BannerLines { get; set; }

    public List<TextItem>? FooterLines { get; set; }

    public int? CountOfCopies { get; set; }

    public BillTotalInfo? TotalInfo { get; set; } = new();

    public EKasaData? EKasaData { get; set; }

    public int NewBillNo { get; set; }

    public DateTime NewBillSaleDate { get; set; }

    public AnswerCollection? ReturnedAnswerCollection { get; set; }

    /// <summary>Adds a sold item; its price is the quantity times the unit price, rounded to <paramref name="decimals"/> places.</summary>
    public BillItem AddItem(string name, decimal quantity, decimal unitPrice, int decimals, Dph dph)
    {
        var item = new BillItem
        {
            Name = name,
            Quantity = quantity,
            UnitPrice = unitPrice,
            Price = Math.Round(quantity * unitPrice, decimals, MidpointRounding.AwayFromZero),
            Dph = dph,
        };
        BillItems.Add(item);
        return item;
    }

    /// <summary>The bill as text lines: banner, items, total and footer.</summary>
    public List<TextItem> ToStringList(BillFormatSettings settings)
    {
        var lines = new List<TextItem>();
        lines.AddRange(BannerLines ?? new List<TextItem>());
        lines.AddRange(ToStringList(BillItems, settings, null));
        if (settings.TotalInfo != null)
        {
            var total = BillItems.Where(i => i.ItemType == ItemType.Position).Sum(i => i.Price ?? 0);
            lines.Add(new TextItem(Columns(settings.TotalInfo.Caption, Money(total), settings.FontALineLength), new FontAttribute { Bold = true }));
        }
        lines.AddRange(FooterLines ?? new List<TextItem>());
        return lines;
    }

    /// <summary>The items as text lines within the line length of the settings; <paramref name="previous"/> is the item printed before them.</summary>
    public static List<TextItem> ToStringList(List<BillItem> items, BillFormatSettings settings, BillItem? previous)
    {
        var lines = new List<TextItem>();
        foreach (var item in items)
        {
            var width = FontAttribute.GetLineLength(item.Font, settings.FontALineLength, settings.FontBLineLength, settings.DisableFormating);
            switch (item.ItemType)
            {
                case ItemType.Position:
                    lines.Add(new TextItem(item.Name, item.Font));
                    var quantity = $"{(item.Quantity ?? 0).ToString("0.###", CultureInfo.InvariantCulture)} {item.UnitText} x {Money(item.UnitPrice ?? 0)}";
                    lines.Add(new TextItem(Columns(quantity, Money(item.Price ?? 0), width), item.Font));
                    break;
                case ItemType.End:
                    break;
                default:
                    lines.Add(new TextItem(item.Name, item.Font) { BarCode = item.BarCode });
                    break;
            }
            if (!string.IsNullOrEmpty(item.TextUnderItem) && item.ItemType == ItemType.Position)
                lines.Add(new TextItem(item.TextUnderItem, item.Font));
            if (item.SeparateItemFromNextItem)
                lines.Add(new TextItem(new string((item.SeparatorChar ?? "-")[0], width), item.Font));
        }
        return lines;
    }

    private static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    private static string Columns(string left, string right, int width)
    {
        var gap = width - left.Length - right.Length;
        return gap > 0 ? left + new string(' ', gap) + right : left + " " + right;
    }
}
