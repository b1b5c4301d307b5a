/*
 * Maps an AuthData XML document to three optional string properties through XmlSerializer.
 */
using System.Xml.Serialization;

namespace EkasaAuth;

[XmlRoot("AuthData", Namespace = "http://financnasprava.sk/ekasa/udaje/schema/v2")]
public class AuthData
{
    public string? KeyStoreType { get; set; }
    public string? Data { get; set; }
    public string? CertificateAlias { get; set; }
}
