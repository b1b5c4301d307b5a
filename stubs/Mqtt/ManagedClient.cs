// Stand-in for the MQTTnet 4 names that PayZenvafenMQTTClient uses (MqttFactory and the
// MQTTnet.Extensions.ManagedClient package), which are not served for MQTTnet 5. It hands on to
// MQTTnet 5's client: the managed client connects in the background, reconnects after
// AutoReconnectDelay and subscribes again to its topics after each connect.
using MQTTnet.Diagnostics.Logger;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Packets;

namespace MQTTnet
{
    public class MqttFactory
    {
        private readonly MqttClientFactory clientFactory;

        public MqttFactory() => clientFactory = new MqttClientFactory();

        public MqttFactory(IMqttNetLogger logger) => clientFactory = new MqttClientFactory(logger);

        public IManagedMqttClient CreateManagedMqttClient() => new ManagedMqttClient(clientFactory.CreateMqttClient());
    }
}

namespace MQTTnet.Extensions.ManagedClient
{
    public interface IManagedMqttClient : IDisposable
    {
        event Func<MqttClientConnectedEventArgs, Task>? ConnectedAsync;
        event Func<MqttClientDisconnectedEventArgs, Task>? DisconnectedAsync;
        event Func<ConnectingFailedEventArgs, Task>? ConnectingFailedAsync;
        event Func<EventArgs, Task>? ConnectionStateChangedAsync;
        event Func<MqttApplicationMessageReceivedEventArgs, Task>? ApplicationMessageReceivedAsync;

        Task StartAsync(ManagedMqttClientOptions options);
        Task StopAsync(bool cleanDisconnect = true);
        Task SubscribeAsync(ICollection<MqttTopicFilter> topicFilters);
        Task UnsubscribeAsync(string topic);
    }

    public class ConnectingFailedEventArgs : EventArgs
    {
        public ConnectingFailedEventArgs(MqttClientConnectResult? connectResult, Exception exception)
        {
            ConnectResult = connectResult;
            Exception = exception;
        }

        public MqttClientConnectResult? ConnectResult { get; }

        public Exception Exception { get; }
    }

    public class ManagedMqttClientOptions
    {
        public MqttClientOptions ClientOptions { get; set; } = new();

        public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
    }

    public class ManagedMqttClientOptionsBuilder
    {
        private readonly ManagedMqttClientOptions options = new();

        public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions clientOptions)
        {
            options.ClientOptions = clientOptions;
            return this;
        }

        public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan delay)
        {
            options.AutoReconnectDelay = delay;
            return this;
        }

        public ManagedMqttClientOptions Build() => options;
    }

    public sealed class ManagedMqttClient : IManagedMqttClient
    {
        private readonly IMqttClient client;
        private readonly Dictionary<string, MqttTopicFilter> subscriptions = new();
        private ManagedMqttClientOptions? options;
        private CancellationTokenSource? stopping;
        private Task? connectionLoop;
        private TaskCompletionSource? disconnectReported;

        public ManagedMqttClient(IMqttClient client)
        {
            this.client = client;
            client.DisconnectedAsync += async e =>
            {
                if (!e.ClientWasConnected)
                    return;
                await RaiseAsync(DisconnectedAsync, e).ConfigureAwait(false);
                await RaiseAsync(ConnectionStateChangedAsync, EventArgs.Empty).ConfigureAwait(false);
                disconnectReported?.TrySetResult();
            };
            client.ApplicationMessageReceivedAsync += e => RaiseAsync(ApplicationMessageReceivedAsync, e);
        }

        public event Func<MqttClientConnectedEventArgs, Task>? ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task>? DisconnectedAsync;
        public event Func<ConnectingFailedEventArgs, Task>? ConnectingFailedAsync;
        public event Func<EventArgs, Task>? ConnectionStateChangedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task>? ApplicationMessageReceivedAsync;

        public Task StartAsync(ManagedMqttClientOptions options)
        {
            if (stopping != null)
                throw new InvalidOperationException("The managed client is already started.");
            this.options = options;
            stopping = new CancellationTokenSource();
            var token = stopping.Token;
            connectionLoop = Task.Run(() => MaintainConnectionAsync(token));
            return Task.CompletedTask;
        }

        public async Task StopAsync(bool cleanDisconnect = true)
        {
            if (stopping == null)
                return;
            stopping.Cancel();
            await connectionLoop!.ConfigureAwait(false);
            stopping.Dispose();
            stopping = null;
            if (client.IsConnected)
            {
                // MQTTnet 5 reports the disconnect in the background; the caller sees it before StopAsync returns.
                disconnectReported = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                var reason = cleanDisconnect ? MqttClientDisconnectOptionsReason.NormalDisconnection : MqttClientDisconnectOptionsReason.UnspecifiedError;
                await client.DisconnectAsync(new MqttClientDisconnectOptions { Reason = reason }).ConfigureAwait(false);
                await disconnectReported.Task.WaitAsync(options!.ClientOptions.Timeout).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// When the client is connected, the filters are sent straight away, and they are also kept
        /// for every reconnect. The MQTTnet 4 managed client instead queues new subscriptions and
        /// sends them from its background connection loop.
        /// </summary>
        public async Task SubscribeAsync(ICollection<MqttTopicFilter> topicFilters)
        {
            lock (subscriptions)
            {
                foreach (var filter in topicFilters)
                    subscriptions[filter.Topic] = filter;
            }
            if (client.IsConnected)
                await SendSubscriptionsAsync(topicFilters, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task UnsubscribeAsync(string topic)
        {
            lock (subscriptions)
                subscriptions.Remove(topic);
            if (client.IsConnected)
                await client.UnsubscribeAsync(topic).ConfigureAwait(false);
        }

        public void Dispose()
        {
            stopping?.Cancel();
            client.Dispose();
        }

        private async Task MaintainConnectionAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                if (!client.IsConnected)
                {
                    try
                    {
                        var result = await client.ConnectAsync(options!.ClientOptions, token).ConfigureAwait(false);
                        if (result.ResultCode != MqttClientConnectResultCode.Success)
                            throw new InvalidOperationException($"Connect refused: {result.ResultCode}");
                        List<MqttTopicFilter> all;
                        lock (subscriptions)
                            all = subscriptions.Values.ToList();
                        if (all.Count > 0)
                            await SendSubscriptionsAsync(all, token).ConfigureAwait(false);
                        // Reported once the subscriptions are in place again.
                        await RaiseAsync(ConnectedAsync, new MqttClientConnectedEventArgs(result)).ConfigureAwait(false);
                        await RaiseAsync(ConnectionStateChangedAsync, EventArgs.Empty).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (token.IsCancellationRequested)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        await RaiseAsync(ConnectingFailedAsync, new ConnectingFailedEventArgs(null, ex)).ConfigureAwait(false);
                    }
                }
                try
                {
                    await Task.Delay(options!.AutoReconnectDelay, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private Task SendSubscriptionsAsync(IEnumerable<MqttTopicFilter> filters, CancellationToken token)
        {
            var subscribe = new MqttClientSubscribeOptions();
            subscribe.TopicFilters.AddRange(filters);
            return client.SubscribeAsync(subscribe, token);
        }

        private static async Task RaiseAsync<T>(Func<T, Task>? handlers, T args)
        {
            if (handlers == null)
                return;
            foreach (Func<T, Task> handler in handlers.GetInvocationList())
                await handler(args).ConfigureAwait(false);
        }
    }
}
