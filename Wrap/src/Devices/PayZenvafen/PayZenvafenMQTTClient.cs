/*
 * Connects a device to an MQTT broker over mutually authenticated TLS 1.2 and turns JSON messages
 * under one per-store, per-device topic prefix into transaction status updates. StartMQTTClient
 * must run first. It builds the base topic from the config, loads the embedded CA bundle and the
 * client certificate, wires the connection and message handlers to a managed client, and
 * subscribes to everything under the prefix. Each incoming message under the prefix is
 * deserialized and raised through TransactionStatusChanged when it carries an end-to-end id. It is
 * also passed to any callback that SubscribeTopic registered for that exact topic. Only the
 * connection event handlers change isConnected, and all logging goes through the debug-mode check
 * in Log.
 */
using AsyncAwaitBestPractices;
using MQTTnet;
using MQTTnet.Diagnostics.Logger;
using MQTTnet.Exceptions;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Sarah;
using System.Buffers;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Wrap.Devices.PayZenvafen.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Wrap.Devices.PayZenvafen;

/// <summary>
/// Managed MQTT client for connecting to a MQTT broker and handling topic subscriptions with mTLS.
/// </summary>
internal class PayZenvafenMQTTClient : IDisposable
{
    /// <summary>
    /// Null until StartMQTTClient creates it and again after StopMQTTClient; while it is null,
    /// SubscribeTopic and UnsubscribeTopic return without doing anything.
    /// </summary>
    private IManagedMqttClient? mqttClient;

    public bool IsConnected
    {
        get
        {
            return isConnected;
        }
    }
    /// <summary>
    /// Empty until StartMQTTClient sets it; the message handler matches incoming topics against
    /// this prefix.
    /// </summary>
    public string TransactionBaseTopic = string.Empty;
    private readonly ConfigPayZenvafen Config;
    private bool isConnected;
    private static bool _isLoggerAttached;
    /// <summary>
    /// Filled by the first successful GetClientCertificate call, so later starts reuse the same
    /// certificates.
    /// </summary>
    List<X509Certificate2>? _clientCertCacheCollection;
    /// <summary>
    /// Holds an optional callback per exact topic: added in SubscribeTopic, looked up for each
    /// message and removed in UnsubscribeTopic; it is constructed with the argument 30.
    /// </summary>
    private SlidingBuffer<Action<TransactionStatusMessage>> topicCallbacks = new SlidingBuffer<Action<TransactionStatusMessage>>(30);

    public PayZenvafenMQTTClient(ConfigPayZenvafen config)
    {
        if (config == null)
        {
            throw new ArgumentNullException(nameof(config));
        }

        this.Config = config;
        if (!_isLoggerAttached && GlobalSarah.IsDebugMode)
        {
            _isLoggerAttached = true;
        }
    }

    /// <summary>
    /// Strips a leading "VATSK-", compared without regard to case, so "VATSK-123" and "vatsk-123"
    /// both give "123" and the base topic never carries the prefix twice; null or empty input gives
    /// an empty string.
    /// </summary>
    private string GetVatIdOnly(string vatId)
    {
        if (string.IsNullOrEmpty(vatId))
            return string.Empty;

        // prefix "VATSK-"
        if (vatId.StartsWith("VATSK-", StringComparison.OrdinalIgnoreCase))
        {
            return vatId.Substring("VATSK-".Length);
        }

        return vatId;
    }

    /// <summary>
    /// Starts the MQTT client and subscribes to the transaction topics with mTLS security.
    /// </summary>
    /// <returns>A task associated with the asynchronous operation.</returns>
    internal async Task StartMQTTClient()
    {
        // Example: StoreID "VATSK-123" and DeviceORP "88" give "VATSK-123/POKLADNICA-88/", and a
        // StoreID of plain "123" gives the same topic.
        TransactionBaseTopic = $"VATSK-{GetVatIdOnly(Config.StoreID)}/POKLADNICA-{Config.DeviceORP}/";
        // Both loads run before the options are built because the validation handlers below
        // capture caBundle and the certificate list; a missing resource throws here, before any
        // client exists.
        var caBundle = LoadCaBundleFromResource(Config.ClientCertBundle);
        var clientCertCollection = GetClientCertificate();
        // A null result is not cached, so a later start tries to load the certificate again.
        if (clientCertCollection == null)
            throw new InvalidOperationException("Client certificate could not be loaded.");
        MqttClientOptions clientOptions = new MqttClientOptionsBuilder()
                    .WithClientId(this.Config.MQTTClientIdentifier)
                    .WithTcpServer(this.Config.MQTTHost, this.Config.MQTTPort)
                    .WithProtocolVersion(MQTTnet.Formatter.MqttProtocolVersion.V311)
                    .WithCleanSession(true)
                    .WithTimeout(TimeSpan.FromSeconds(this.Config.MQTTTimeout))
                    .WithKeepAlivePeriod(TimeSpan.FromSeconds(this.Config.MQTTKeepAlive))
                    .WithTlsOptions(tls =>
                    {
                        tls.UseTls();
                        tls.WithSslProtocols(SslProtocols.Tls12);
                        tls.WithClientCertificates(clientCertCollection);

                        tls.WithApplicationProtocols(new List<SslApplicationProtocol> { new SslApplicationProtocol("mqtt") });

                        // These flags sit alongside the custom validation handler set below, which
                        // makes the accept or reject decision itself.
                        tls.WithIgnoreCertificateChainErrors(false);
                        tls.WithIgnoreCertificateRevocationErrors(true);
                        tls.WithAllowUntrustedCertificates(false);

                        // custom validation
                        if (OperatingSystem.IsAndroid() || OperatingSystem.IsIOS() || OperatingSystem.IsMacCatalyst())
                        {
                            // Accepts the server certificate only if a chain to one of the
                            // embedded CA certificates builds with revocation checks off and the
                            // platform reported either no error or exactly chain errors. Errors
                            // are compared by equality, so chain errors combined with a name
                            // mismatch still fail; any exception also rejects the certificate.
                            tls.WithCertificateValidationHandler(ctx =>
                            {
                                try
                                {
                                    using var cert = new X509Certificate2(ctx.Certificate);
                                    var chain = new X509Chain
                                    {
                                        ChainPolicy =
                {
                    RevocationMode = X509RevocationMode.NoCheck,
                    TrustMode = X509ChainTrustMode.CustomRootTrust
                }
                                    };
                                    chain.ChainPolicy.CustomTrustStore.AddRange(caBundle);

                                    var chainBuild = chain.Build(cert);
                                    var isSslErrorValid = ctx.SslPolicyErrors == SslPolicyErrors.None ||
                                                          ctx.SslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors;

                                    if (!chainBuild || !isSslErrorValid)
                                    {
                                        // The chain build result and the policy errors are logged
                                        // separately, followed by every chain status, so the log
                                        // shows which of the two conditions failed.
                                        Log($"[ERROR] [TLS-MOBILE] Cert validation failed. Chain build: {chainBuild}, SslPolicyErrors: {ctx.SslPolicyErrors}");
                                        foreach (var status in chain.ChainStatus)
                                        {
                                            Log($"[ERROR] [TLS-MOBILE] ChainStatus: {status.Status} - {status.StatusInformation}");
                                        }
                                    }
                                    return chainBuild && isSslErrorValid;
                                }
                                catch (Exception ex)
                                {
                                    Log($"[ERROR] [TLS-MOBILE] Exception in cert validation: {ex.Message}");
                                    return false;
                                }
                            });
                        }
                        else // Windows / Linux / MacOS
                        {
                            // This handler builds the chain against the embedded CA bundle. The
                            // platform's chain errors for that CA are accepted only because that
                            // build must succeed; any other policy error, such as a name
                            // mismatch, still rejects the certificate.
                            tls.WithCertificateValidationHandler(ctx =>
                            {
                                try
                                {
                                    using var cert = new X509Certificate2(ctx.Certificate);
                                    var chain = new X509Chain
                                    {
                                        ChainPolicy =
                                        {
                                            RevocationMode = X509RevocationMode.NoCheck,
                                            TrustMode = X509ChainTrustMode.CustomRootTrust
                                        }
                                    };
                                    chain.ChainPolicy.CustomTrustStore.AddRange(caBundle);

                                    // Here the chain build and the policy check are folded into
                                    // one result before logging.
                                    var result = chain.Build(cert) &&
                                                 (ctx.SslPolicyErrors == SslPolicyErrors.None || ctx.SslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors);

                                    if (!result)
                                    {
                                        Log($"[ERROR] [TLS-DESKTOP] Cert validation failed. SslPolicyErrors: {ctx.SslPolicyErrors}");
                                        foreach (var status in chain.ChainStatus)
                                            Log($"[ERROR] [TLS-DESKTOP] ChainStatus: {status.Status} {status.StatusInformation}");
                                    }
                                    return result;
                                }
                                catch (Exception ex)
                                {
                                    Log($"[ERROR] [TLS-DESKTOP] Exception in cert validation: {ex.Message}");
                                    return false;
                                }
                            });
                        }
                    })
                    .Build();


        // The library's internal messages go to MqttNetLogger only when the debug parameters for
        // "MQTT" are on; otherwise the factory uses its default logger.
        var factory = new MqttFactory();
        if (GlobalSarah.IsDebugParams("MQTT"))
        {
            factory = new MqttFactory(new MqttNetLogger());
        }
        this.mqttClient = factory.CreateManagedMqttClient();
        // Handlers are attached before StartAsync so the first connection attempt is already
        // observed; StopMQTTClient detaches these same five.
        this.mqttClient.ConnectedAsync += MqttClient_ConnectedAsync;
        this.mqttClient.DisconnectedAsync += MqttClient_DisconnectedAsync;
        this.mqttClient.ConnectingFailedAsync += MqttClient_ConnectingFailedAsync;
        this.mqttClient.ConnectionStateChangedAsync += MqttClient_ConnectionStateChangedAsync;
        this.mqttClient.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;
        // The managed client reconnects by itself, waiting one second after a failed or dropped
        // connection.
        ManagedMqttClientOptions clientConnectionOptions = new ManagedMqttClientOptionsBuilder()
                    .WithClientOptions(clientOptions)
                    .WithAutoReconnectDelay(TimeSpan.FromSeconds(1))
                    .Build();

        this.Log($"[INFO] Starting…");
        await this.mqttClient.StartAsync(clientConnectionOptions).ConfigureAwait(false);
        // Hlavna transakcia
        this.Log($"[INFO] Subscribing to topics...");
        // The broker keeps no subscriptions under a clean session, so the managed client resends
        // this subscription after each reconnect; "#" covers every topic below the base prefix.
        await this.mqttClient.SubscribeAsync(new MqttTopicFilter[] {
                         new MqttTopicFilterBuilder()
                             .WithTopic(TransactionBaseTopic + "#")
                             .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                             .Build()
        }).ConfigureAwait(false);

    }
    /// <summary>
    /// Subscribes to a specified MQTT topic.
    /// </summary>
    /// <param name="topic">The topic to subscribe to.</param>
    /// <returns>A task associated with the asynchronous operation.</returns>
    public async Task SubscribeTopic(string topic, Action<TransactionStatusMessage> action = null)
    {
        // Without a started client the callback is not stored either, so registering before
        // StartMQTTClient has no effect.
        if (this.mqttClient == null)
        {
            return;
        }
        this.Log($"[INFO] Subscribing to topics... " + topic);
        // The callback is stored before the subscribe request so it is already in place when
        // messages for the topic arrive.
        topicCallbacks.Add(topic, action);
        await this.mqttClient.SubscribeAsync(new MqttTopicFilter[] {
                         new MqttTopicFilterBuilder()
                             .WithTopic(topic)
                             .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                             .Build()
        }).ConfigureAwait(false);
    }

    public async Task UnsubscribeTopic(string topic)
    {
        if (mqttClient == null)
            return;
        // The callback entry is dropped before the broker unsubscribe is awaited.
        topicCallbacks.RemoveById(topic);
        Log($"[INFO] Unsubscribing from topic... " + topic);
        await mqttClient!.UnsubscribeAsync(topic).ConfigureAwait(false);
    }

    private Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
    {
        var payload = arg.ApplicationMessage.Payload;
        // An empty payload yields a default segment whose Array is null, so such a message is
        // dropped below without any log entry.
        var segment = payload.IsEmpty ? default : new ArraySegment<byte>(payload.ToArray());

        if (segment.Array is null)
            return Task.CompletedTask;

        string message = Encoding.UTF8.GetString(segment.Array, segment.Offset, segment.Count);
        var topic = arg.ApplicationMessage.Topic;
        Log($"[{DateTime.Now:HH:mm:ss}] Received on Topic: {topic}");

        try
        {
            // Compares the first TransactionBaseTopic.Length characters of the topic with the base
            // topic; for example, "VATSK-123/POKLADNICA-88/status" matches
            // "VATSK-123/POKLADNICA-88/". A topic shorter than the prefix makes the range throw,
            // and the catch below logs it.
            if (MqttTopicFilterComparer.Compare(topic[..TransactionBaseTopic.Length], TransactionBaseTopic) == MqttTopicFilterCompareResult.IsMatch)
            {
                var res = HandleTransactionMessage(message);
                // The callback is looked up by the full topic and receives the result even when it
                // is null or lacks an end-to-end id, unlike TransactionStatusChanged; an exception
                // thrown by the callback is caught and logged below.
                topicCallbacks.FindById(topic)?.Invoke(res);
            }
            else
            {
                Log($"[WARN] Neznámy topic: {topic}. Payload: {message}");
            }
        }
        catch (Exception e)
        {
            Log($"[ERROR] Vyskytla sa neočakávaná chyba pri spracovaní správy: {e.Message}");
        }

        return Task.CompletedTask;
    }

    internal event EventHandler<TransactionStatusMessage>? TransactionStatusChanged;

    private TransactionStatusMessage? HandleTransactionMessage(string payload)
    {
        Log($"[INFO] Transaction Payload: {payload}");
        // Invalid JSON makes this throw, and the exception reaches the catch in the message
        // handler.
        var transactionStatusMessage = JsonConvert.DeserializeObject<TransactionStatusMessage>(payload, PayZenvafenComm.Converter.Settings);

        // Only messages with an end-to-end id raise the event; the others are still returned to
        // the caller.
        if (transactionStatusMessage != null && transactionStatusMessage.EndToEndId != null)
        {
            Log($"[TRANSACTION] {transactionStatusMessage}");
            this.TransactionStatusChanged?.Invoke(this, transactionStatusMessage);
        }
        else
        {
            Log($"[WARN] Prijatá transakcia nemá 'endToEndId' alebo je neplatná. Payload: {payload}");
        }
        return transactionStatusMessage;
    }


    /// <summary>
    /// Only logs; isConnected is set by the failed, disconnected and connected handlers.
    /// </summary>
    private Task MqttClient_ConnectionStateChangedAsync(EventArgs arg)
    {
        this.Log("[WARN] Connection state changed");
        return Task.CompletedTask;
    }

    private Task MqttClient_ConnectingFailedAsync(ConnectingFailedEventArgs arg)
    {
        this.isConnected = false;
        this.Log("[WARN] Connect fail: " + arg.Exception?.Message);
        return Task.CompletedTask;
    }

    private Task MqttClient_DisconnectedAsync(MqttClientDisconnectedEventArgs arg)
    {
        this.isConnected = false;
        this.Log($"[WARN] Disconnected: {arg.Reason}");
        return Task.CompletedTask;
    }

    private Task MqttClient_ConnectedAsync(MqttClientConnectedEventArgs arg)
    {
        this.isConnected = true;
        this.Log($"[INFO] Connected: {arg.ConnectResult?.ResultCode}");
        return Task.CompletedTask;
    }

    private void Log(string message)
    {
        if (GlobalSarah.IsDebugMode)
        {
            GlobalSarah.ServerManager.LogAction("PayZenvafen MQTT: " + message);
        }
    }

    /// <summary>
    /// Stops the MQTT client and disconnects from the broker.
    /// </summary>
    /// <returns>A task associated with the asynchronous operation.</returns>
    public async Task StopMQTTClient()
    {
        if (this.mqttClient != null)
        {
            // Asks the managed client to stop with a clean disconnect; the handlers are detached
            // only after this completes.
            await this.mqttClient.StopAsync(true).ConfigureAwait(false);
            this.Log($"[INFO] MQTT client stopped.");

            this.mqttClient.ConnectedAsync -= MqttClient_ConnectedAsync;
            this.mqttClient.DisconnectedAsync -= MqttClient_DisconnectedAsync;
            this.mqttClient.ConnectingFailedAsync -= MqttClient_ConnectingFailedAsync;
            this.mqttClient.ConnectionStateChangedAsync -= MqttClient_ConnectionStateChangedAsync;
            this.mqttClient.ApplicationMessageReceivedAsync -= MqttClient_ApplicationMessageReceivedAsync;

            this.mqttClient.Dispose();
            // Clearing the field lets a later StartMQTTClient create a fresh client and turns the
            // subscribe methods into no-ops until then.
            this.mqttClient = null;
        }
    }

    /// <summary>
    /// Releases all resources used by the current instance of the class.
    /// </summary>
    public void Dispose()
    {
        if (mqttClient != null)
        {
            // asynch task v synchronnom metode
            StopMQTTClient()
                .SafeFireAndForget(ex => Log(ex.ToString()));
        }
    }

    private X509Certificate2Collection LoadCaBundleFromResource(string resourceName)
    {
        // resourceName je napr. "Wrap.Devices.PayZenvafen.Resources.PayZenvafen-CA.pem"
        var assembly = Assembly.GetExecutingAssembly();
        // The name must match the embedded resource exactly, including its namespace prefix.
        using var stream = assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            throw new FileNotFoundException($"Embedded resource not found: {resourceName}");
        }
        using var reader = new StreamReader(stream);
        var pemContent = reader.ReadToEnd();

        var collection = new X509Certificate2Collection();
        // ImportFromPem adds every certificate block in the text, so the bundle can hold several
        // CA certificates for the custom trust store.
        collection.ImportFromPem(pemContent);
        return collection;
    }

    private List<X509Certificate2>? GetClientCertificate()
    {
        if (this._clientCertCacheCollection != null)
        {
            return this._clientCertCacheCollection;
        }

        // The certificates are loaded from the base64 data and password in the config, with
        // DeviceORP passed as well.
        this._clientCertCacheCollection = Helpers.CertUtil.GetCertificateAsList(Config.DeviceORP, Config.ClientCertBase64, Config.ClientCertPassword);
        return this._clientCertCacheCollection;
    }
}

/// <summary>
/// Implementation of MQTTnet.Diagnostics.IMqttNetLogger for logging. 
/// This special logger catch internals messages :)
/// </summary>
public class MqttNetLogger : IMqttNetLogger
{
    /// <summary>
    /// Always reports enabled, so the library hands every message to Publish; output is then
    /// limited by the debug-mode check there.
    /// </summary>
    public bool IsEnabled => true;

    ///<inheritdoc/>
    public void Publish(
        MqttNetLogLevel logLevel,
        string source,
        string message,
        object[] parameters,
        Exception? exception)
    {
        string txt = $"[MQTT-LIB] [{logLevel}] [{source}]: {message}";
        if (exception != null)
        {
            // The full exception text, including its stack trace, follows the message on a new
            // line.
            txt += $"{Environment.NewLine}{exception}";
        }
        if (GlobalSarah.IsDebugMode)
        {
            GlobalSarah.ServerManager.LogAction("PayZenvafen MQTT: " + txt);
        }
    }
}
