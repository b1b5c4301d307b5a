namespace Wrap.Devices.Portos
{
    /// <summary>
    /// How often a call that could not reach the service is tried again, and how long to wait between tries.
    /// </summary>
    public class RetryPolicy
    {
        public int MaxRetries { get; set; }

        public TimeSpan Delay { get; set; }

        /// <summary>Each try waits this many times longer than the one before.</summary>
        public double BackoffFactor { get; set; } = 1;

        /// <summary>No second try.</summary>
        public static RetryPolicy None => new() { MaxRetries = 0 };

        /// <summary>Two more tries, half a second and then a second later.</summary>
        public static RetryPolicy Conservative => new() { MaxRetries = 2, Delay = TimeSpan.FromMilliseconds(500), BackoffFactor = 2 };
    }
}
