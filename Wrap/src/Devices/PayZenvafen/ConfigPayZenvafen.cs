namespace Wrap.Devices.PayZenvafen;

/// <summary>
/// Settings of the PayZenvafen payment notifications: the store and device that name the topic,
/// the client certificate and the bank's MQTT broker.
/// </summary>
public class ConfigPayZenvafen
{
    /// <summary>VAT id of the store, with or without the "VATSK-" prefix.</summary>
    public string StoreID { get; set; } = string.Empty;

    /// <summary>ORP code of the cash register.</summary>
    public string DeviceORP { get; set; } = string.Empty;

    /// <summary>Manifest name of the embedded CA bundle (PEM) that the broker's certificate must chain to.</summary>
    public string ClientCertBundle { get; set; } = "Wrap.Devices.PayZenvafen.Resources.PayZenvafen-CA.pem";

    /// <summary>Client certificate with its key, as base64 PFX.</summary>
    public string? ClientCertBase64 { get; set; }

    public string ClientCertPassword { get; set; } = string.Empty;

    public string MQTTClientIdentifier { get; set; } = string.Empty;

    public string MQTTHost { get; set; } = string.Empty;

    public int MQTTPort { get; set; } = 8883;

    /// <summary>Timeout of the connection in seconds.</summary>
    public int MQTTTimeout { get; set; } = 10;

    /// <summary>Keep-alive period in seconds.</summary>
    public int MQTTKeepAlive { get; set; } = 30;
}
