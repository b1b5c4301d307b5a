/*
 * Maps an IdentityData XML document onto nested classes: the identity holds an optional
 * organization unit and an optional address, the organization unit can hold its own address, and
 * each address can end in an optional postal code.
 */
using System.Xml.Serialization;

namespace EkasaIdentity;

[XmlRoot("IdentityData", Namespace = "http://financnasprava.sk/ekasa/udaje/schema/v2")]
public class IdentityData
{
    public string? Dic { get; set; }
    public string? Ico { get; set; }
    public string? IcDph { get; set; }
    public string? CorporateBodyFullName { get; set; }
    /// <summary>
    /// Stays null when its element is absent, and XmlSerializer leaves out null members when it
    /// writes.
    /// </summary>
    public OrganizationUnit? OrganizationUnit { get; set; }
    public PhysicalAddress? PhysicalAddress { get; set; }
}

public class OrganizationUnit
{
    public string? OrganizationUnitName { get; set; }
    public PhysicalAddress? PhysicalAddress { get; set; }
    public string? CashRegisterCode { get; set; }
    public string? CashRegisterType { get; set; }
}
public class PhysicalAddress
{
    public string? Country { get; set; }
    public string? Municipality { get; set; }
    public string? StreetName { get; set; }
    public string? BuildingNumber { get; set; }
    public string? PropertyRegistrationNumber { get; set; }
    public DeliveryAddress? DeliveryAddress { get; set; }
}
public class DeliveryAddress
{
    public string? PostalCode { get; set; }
}
