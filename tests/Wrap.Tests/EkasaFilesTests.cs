/*
 * Reads the sample eKasa files under Data with XmlSerializer into IdentityData and AuthData and
 * checks their fields, nested ones included. It then checks that XML whose root element or
 * namespace does not match the target type fails to deserialize.
 */
using System.Xml.Serialization;
using EkasaAuth;
using EkasaIdentity;

namespace Wrap.Tests;

public class EkasaFilesTests
{
    /// <summary>
    /// Paths are relative to the test's working directory, and a root element that does not match T
    /// makes Deserialize throw InvalidOperationException.
    /// </summary>
    private static T Read<T>(string path)
    {
        using var stream = File.OpenRead(path);
        return (T)new XmlSerializer(typeof(T)).Deserialize(stream)!;
    }

    [Fact]
    public void IdentityData_ReadsOrganizationUnitAndBothAddresses()
    {
        var identity = Read<IdentityData>("Data/identity.xml");

        Assert.Equal("2020000000", identity.Dic);
        Assert.Equal("SK2020000000", identity.IcDph);
        Assert.Equal("88812345678900001", identity.OrganizationUnit!.CashRegisterCode);
        Assert.Equal("81101", identity.OrganizationUnit.PhysicalAddress!.DeliveryAddress!.PostalCode);
        // This is the identity's own physical address, apart from the organization unit's.
        Assert.Equal("Košice", identity.PhysicalAddress!.Municipality);
    }

    [Fact]
    public void AuthData_ReadsKeyStore()
    {
        var auth = Read<AuthData>("Data/auth.xml");

        Assert.Equal("PKCS12", auth.KeyStoreType);
        Assert.Equal("88812345678900001", auth.CertificateAlias);
        Assert.Equal("MIIBAgMEBQYHCAk=", auth.Data);
    }

    [Fact]
    public void Files_WithAnotherRootOrNamespaceAreRefused()
    {
        Assert.Throws<InvalidOperationException>(() => Read<AuthData>("Data/identity.xml"));
        var otherNamespace = "<IdentityData xmlns=\"http://financnasprava.sk/ekasa/udaje/schema/v1\"><Dic>1</Dic></IdentityData>";
        Assert.Throws<InvalidOperationException>(() => new XmlSerializer(typeof(IdentityData)).Deserialize(new StringReader(otherNamespace)));
    }
}
