// Stand-in for the bank's MQTT broker: MQTTnet.Server listening with TLS 1.2 on 127.0.0.1, its
// server certificate issued by the project's stand-in CA (or another CA that a test gives) for
// localhost (or another host name that a test gives), and requiring a client certificate that
// chains to the stand-in CA.
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Server;

namespace Stubs.Devices.Broker;

public sealed class PayZenvafenBroker : IAsyncDisposable
{
    private readonly MqttServer server;
    private readonly X509Certificate2 clientCa;

    private PayZenvafenBroker(MqttServer server, X509Certificate2 clientCa, int port)
    {
        this.server = server;
        this.clientCa = clientCa;
        Port = port;
    }

    public int Port { get; }

    /// <summary>The stand-in CA, with its key, whose public part the project embeds as its bundle.</summary>
    public static X509Certificate2 LoadStandInCa()
    {
        return X509Certificate2.CreateFromPem(ReadResource("PayZenvafen-CA.pem"), ReadResource("PayZenvafen-CA.key.pem"));
    }

    /// <summary>A new self-signed CA, for a broker that the client must not trust.</summary>
    public static X509Certificate2 CreateCa(string name)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest($"CN={name}", key, HashAlgorithmName.SHA256);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    }

    /// <summary>Starts the broker on a free port of 127.0.0.1; its server certificate for <paramref name="serverName"/> comes from <paramref name="serverIssuer"/> or the stand-in CA.</summary>
    public static async Task<PayZenvafenBroker> StartAsync(X509Certificate2? serverIssuer = null, string serverName = "localhost")
    {
        var clientCa = LoadStandInCa();
        var serverCert = Issue(serverIssuer ?? clientCa, $"CN={serverName}", "1.3.6.1.5.5.7.3.1", san: serverName);
        var port = FreePort();
        var options = new MqttServerFactory().CreateServerOptionsBuilder()
            .WithoutDefaultEndpoint()
            .WithEncryptedEndpoint()
            .WithEncryptedEndpointBoundIPAddress(IPAddress.Loopback)
            .WithEncryptedEndpointPort(port)
            .WithEncryptionSslProtocol(SslProtocols.Tls12)
            .WithEncryptionCertificate(serverCert)
            .WithClientCertificate((_, certificate, _, _) => certificate != null && ChainsTo(new X509Certificate2(certificate), clientCa), false)
            .Build();
        var server = new MqttServerFactory().CreateMqttServer(options);
        await server.StartAsync().ConfigureAwait(false);
        return new PayZenvafenBroker(server, clientCa, port);
    }

    /// <summary>A client certificate issued by the stand-in CA, as base64 PFX protected by <paramref name="password"/>.</summary>
    public string IssueClientPfxBase64(string name, string password)
    {
        var cert = Issue(clientCa, $"CN={name}", "1.3.6.1.5.5.7.3.2", san: null);
        return Convert.ToBase64String(cert.Export(X509ContentType.Pfx, password));
    }

    public Task PublishAsync(string topic, string payload)
    {
        var message = new MqttApplicationMessageBuilder()
            .WithTopic(topic)
            .WithPayload(payload)
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
            .Build();
        return server.InjectApplicationMessage(new InjectedMqttApplicationMessage(message) { SenderClientId = "bank" });
    }

    public async ValueTask DisposeAsync()
    {
        await server.StopAsync().ConfigureAwait(false);
        server.Dispose();
    }

    private static X509Certificate2 Issue(X509Certificate2 issuer, string subject, string usageOid, string? san)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256);
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid(usageOid) }, false));
        if (san != null)
        {
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(san);
            if (san == "localhost")
                names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
        }
        var notAfter = DateTimeOffset.UtcNow.AddDays(30);
        if (notAfter > issuer.NotAfter)
            notAfter = issuer.NotAfter;
        using var cert = request.Create(issuer, DateTimeOffset.UtcNow.AddMinutes(-5), notAfter, RandomNumberGenerator.GetBytes(8));
        using var withKey = cert.CopyWithPrivateKey(key);
        // Reloaded from PFX so that the key can be used by SslStream on every platform.
        return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.Exportable);
    }

    private static bool ChainsTo(X509Certificate2 certificate, X509Certificate2 ca)
    {
        using var chain = new X509Chain();
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.Add(ca);
        return chain.Build(certificate);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string ReadResource(string name)
    {
        using var stream = typeof(PayZenvafenBroker).Assembly.GetManifestResourceStream(name)!;
        return new StreamReader(stream).ReadToEnd();
    }
}
