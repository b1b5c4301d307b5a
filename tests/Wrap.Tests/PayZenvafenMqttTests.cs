/*
 * Runs the PayZenvafen MQTT client against a local test broker over TLS, with a client certificate
 * that the broker issues. It covers connecting, the base topic, status messages raised as events,
 * per-topic callbacks, refusal of wrong server certificates, certificate loading and the sliding
 * buffer. Messages arrive on other threads, so the tests poll with WaitUntil and lock their shared
 * lists.
 */
using Sarah;
using Stubs.Devices.Broker;
using Tools;
using Wrap.Devices.PayZenvafen;
using Wrap.Devices.PayZenvafen.Helpers;

namespace Wrap.Tests;

public class PayZenvafenMqttTests
{
    /// <summary>
    /// The broker issues the client certificate for the device ORP with the same password the
    /// config carries, and each call gets a fresh 32-digit hex client identifier.
    /// </summary>
    private static ConfigPayZenvafen Config(PayZenvafenBroker broker, string storeId = "VATSK-2020000000") => new()
    {
        StoreID = storeId,
        DeviceORP = "88812345678900001",
        MQTTClientIdentifier = Guid.NewGuid().ToString("N"),
        MQTTHost = "127.0.0.1",
        MQTTPort = broker.Port,
        ClientCertPassword = "secret",
        ClientCertBase64 = broker.IssueClientPfxBase64("88812345678900001", "secret"),
    };

    /// <summary>
    /// Polls every 50 ms; on timeout it just returns, and the asserts after it fail.
    /// </summary>
    private static async Task WaitUntil(Func<bool> condition, int seconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition() && DateTime.UtcNow < end)
            await Task.Delay(50);
    }

    [Fact]
    public async Task Start_ConnectsWithClientCertificate_AndRaisesStatusMessages()
    {
        await using var broker = await PayZenvafenBroker.StartAsync();
        using var client = new PayZenvafenMQTTClient(Config(broker));
        var received = new List<TransactionStatusMessage>();
        client.TransactionStatusChanged += (_, m) => { lock (received) received.Add(m); };

        await client.StartMQTTClient();
        await WaitUntil(() => client.IsConnected);

        Assert.True(client.IsConnected);
        // The base topic is the store ID, then POKLADNICA- joined to the device ORP, then a slash.
        Assert.Equal("VATSK-2020000000/POKLADNICA-88812345678900001/", client.TransactionBaseTopic);
        await broker.PublishAsync(client.TransactionBaseTopic + "tx/1", "{\"status\":\"Success\"}");
        await broker.PublishAsync(client.TransactionBaseTopic + "tx/2", "{\"endToEndId\":\"E2E-42\",\"status\":\"Cancelled\"}");
        await WaitUntil(() => received.Count > 0);

        // Only the second message is expected as an event, because the first, with no endToEndId,
        // raises none; its status comes as text here and as the number 2 in the next test.
        var message = Assert.Single(received);
        Assert.Equal("E2E-42", message.EndToEndId);
        Assert.Equal(TransactionStatus.Cancelled, message.Status);

        await client.StopMQTTClient();
        Assert.False(client.IsConnected);
    }

    [Fact]
    public async Task SubscribeTopic_RunsCallbackForItsExactTopicUntilUnsubscribed()
    {
        await using var broker = await PayZenvafenBroker.StartAsync();
        var client = new PayZenvafenMQTTClient(Config(broker, "2020000000"));
        await client.StartMQTTClient();
        await WaitUntil(() => client.IsConnected);
        var topic = client.TransactionBaseTopic + "E2E-7";
        var calls = new List<string?>();
        // The callback is bound to this exact topic. E2E-8, on another topic, reaches only the
        // event; after unsubscribing, the third publish still raises the event but not the
        // callback, so calls holds E2E-7 once and events reaches 3.
        await client.SubscribeTopic(topic, m => { lock (calls) calls.Add(m.EndToEndId); });
        var events = 0;
        client.TransactionStatusChanged += (_, _) => Interlocked.Increment(ref events);

        await broker.PublishAsync(client.TransactionBaseTopic + "E2E-8", "{\"endToEndId\":\"E2E-8\",\"status\":2}");
        await broker.PublishAsync(topic, "{\"endToEndId\":\"E2E-7\",\"status\":2}");
        await WaitUntil(() => calls.Count > 0 && events >= 2);
        await client.UnsubscribeTopic(topic);
        await broker.PublishAsync(topic, "{\"endToEndId\":\"E2E-7\",\"status\":9}");
        await WaitUntil(() => events >= 3);

        Assert.Equal(new[] { "E2E-7" }, calls);
        Assert.Equal(3, events);
        // Disposing, not only stopping, must disconnect the client.
        client.Dispose();
        await WaitUntil(() => !client.IsConnected);
        Assert.False(client.IsConnected);
    }

    [Fact]
    public async Task Start_RefusesBrokerWhoseCertificateIsFromAnotherCaOrForAnotherHost()
    {
        await using var broker = await PayZenvafenBroker.StartAsync(PayZenvafenBroker.CreateCa("Other CA"));
        // GlobalSarah is static, so debug mode stays on for later tests in the process; the
        // asserts read their lines from the host log.
        GlobalSarah.IsDebugMode = true;
        using var client = new PayZenvafenMQTTClient(Config(broker));

        await client.StartMQTTClient();
        await WaitUntil(() => Log().Any(l => l.Contains("Connect fail")));

        Assert.False(client.IsConnected);
        Assert.Contains(Log(), l => l.Contains("[TLS-DESKTOP] Cert validation failed"));
        await client.StopMQTTClient();

        await using var otherHost = await PayZenvafenBroker.StartAsync(serverName: "bank.example");
        using var otherHostClient = new PayZenvafenMQTTClient(Config(otherHost));
        await otherHostClient.StartMQTTClient();
        await WaitUntil(() => Log().Any(l => l.Contains("RemoteCertificateNameMismatch")));

        Assert.False(otherHostClient.IsConnected);
        Assert.Contains(Log(), l => l.Contains("[TLS-DESKTOP] Cert validation failed. SslPolicyErrors: RemoteCertificateNameMismatch"));
        await otherHostClient.StopMQTTClient();
    }

    [Fact]
    public async Task CertUtil_LoadsClientCertificate_AndRefusesMissingOne()
    {
        string base64;
        await using (var broker = await PayZenvafenBroker.StartAsync())
            base64 = broker.IssueClientPfxBase64("ORP1", "pw");

        var list = CertUtil.GetCertificateAsList("ORP1", base64, "pw");
        var collection = CertUtil.GetCertificate("ORP1", base64, "pw");

        Assert.True(Assert.Single(list).HasPrivateKey);
        Assert.Equal("CN=ORP1", Assert.Single(collection.Cast<System.Security.Cryptography.X509Certificates.X509Certificate>()).Subject);
        Assert.Throws<MessageException>(() => CertUtil.GetCertificateAsList("ORP1", "", "pw"));
        Assert.Throws<MessageException>(() => CertUtil.GetCertificate("ORP1", null!));
    }

    [Fact]
    public void SlidingBuffer_DropsOldestWhenFull()
    {
        // With capacity 2, a1 and b2 fill it and adding a3 leaves b2 and a3. Adding c4 then pushes
        // out b2, so b is gone, a gives 3, and after removal a gives nothing.
        var buffer = new SlidingBuffer<string>(2);
        buffer.Add("a", "1");
        buffer.Add("b", "2");
        buffer.Add("a", "3");
        buffer.Add("c", "4");

        Assert.Null(buffer.FindById("b"));
        Assert.Equal("3", buffer.FindById("a"));
        buffer.RemoveById("a");
        Assert.Null(buffer.FindById("a"));
        Assert.Equal("4", buffer.FindById("c"));
    }

    private static List<string> Log()
    {
        // Copies the log under the same lock that LogAction takes, since client threads may append
        // while the test reads.
        lock (GlobalSarah.ServerManager.Log)
            return GlobalSarah.ServerManager.Log.ToList();
    }
}
