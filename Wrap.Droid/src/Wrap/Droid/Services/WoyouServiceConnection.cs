/*
 * Holds the printer service binder. When the platform delivers it, the binder is wrapped as an
 * IWoyouService proxy and the service version is read once. Disconnect and Dispose both clear the
 * proxy, so GetService returns null until the next connection.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Woyou.Aidlservice.Jiuiv5;

namespace Wrap.Droid.Services
{
    public class WoyouServiceConnection : Java.Lang.Object, IServiceConnection
    {
        private readonly string TAG = string.Concat("ZenvotraPrinterService.", nameof(WoyouServiceConnection));
        private IWoyouService woyouService;
        public string ServiceVersion = "";

        public void Dispose()
        {
            woyouService = null;
            base.Dispose();
        }

        public IWoyouService GetService()
        {
            return woyouService;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            woyouService = null;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            woyouService = IWoyouServiceStub.AsInterface(service);
            try
            {
                // If this call throws, the error is logged, ServiceVersion keeps its previous
                // value and the proxy stays set.
                ServiceVersion = woyouService.GetServiceVersion();
            }
            catch (Exception e)
            {
                Log.Error(TAG, "Service get version failed: " + e.ToString());
            }
        }
    }
}
