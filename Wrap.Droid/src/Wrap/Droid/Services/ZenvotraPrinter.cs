/*
 * Drives a receipt printer and a small customer display through an Android bound service. Init
 * binds the service, and every later call reaches it through woyouService, which stays null until
 * the connection yields a service. Printing sends raw bytes and blocks the caller until a
 * PrintCallback reports or a timeout passes. A missing or failed report becomes a
 * MessageException. GetStatus maps the service's numeric state to a message and throws for every
 * state except 1. The display methods send LCD commands without waiting for any result.
 */
using Android.Content;
using Android.Util;
using Sarah.Classes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Woyou.Aidlservice.Jiuiv5;
using Task = System.Threading.Tasks.Task;

namespace Wrap.Droid.Services
{
    class ZenvotraPrinterDroid : IDevicePrinterService,IDeviceDisplayService
    {
        readonly string TAG = nameof(ZenvotraPrinterDroid);

        WoyouServiceConnection serviceConn;
        /// <summary>
        /// Holds the context that did the binding, so Init and Dispose unbind through that same
        /// context.
        /// </summary>
        Context? boundContext;
        /// <summary>
        /// Read fresh on each use; it is null whenever serviceConn is null, as it is before the
        /// first Init.
        /// </summary>
        IWoyouService woyouService => serviceConn?.GetService();

        public void Init(Context context)
        {
            // A binding from an earlier Init is released before the new one is made.
            boundContext?.UnbindService(serviceConn);
            // Bind Zenvotra Print Service (Important)
            serviceConn = new WoyouServiceConnection();
            Intent intent = new Intent();
            intent.SetPackage("woyou.aidlservice.jiuiv5");
            intent.SetAction("woyou.aidlservice.jiuiv5.IWoyouService");
            // The service is started as well as bound, so under Android rules it is not kept alive
            // only by this binding.
            context.StartService(intent);
            context.BindService(intent, serviceConn, Bind.AutoCreate);
            boundContext = context;
        }
        
        /// <summary>
        /// The service is released first, then the binding, then the connection object, and
        /// boundContext is cleared so a later Init does not unbind again.
        /// </summary>
        public void Dispose()
        {
            woyouService?.Dispose();
            boundContext?.UnbindService(serviceConn);
            boundContext = null;
            serviceConn?.Dispose();
        }

        public string SerialNo
        {
            get
            {
                try
                {
                    // Gives null when no service is bound; service errors are logged and rethrown
                    // unchanged.
                    return woyouService?.GetPrinterSerialNo();
                }
                catch(Exception ex)
                {
                    Log.Error(TAG, ex.ToString());
                    throw;
                }                
            }
        }

        public string Model
        {
            get
            {
                try
                {
                    return woyouService?.GetPrinterModal();
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex.ToString());
                    throw;
                }
            }
        }        

        public void SendData(List<byte> data)
        {
            // An empty list returns before any reset is sent.
            if (data.Count == 0)               
                return;                        

            // InitSetup itself makes a blocking SendData call, so each non-empty job waits twice:
            // once for the reset bytes and once for the data.
            InitSetup();
            SendData(data.ToArray());
        }

        public void SendData(byte[] data)
        {
            try
            {
                var printCallback = new PrintCallback();
                // The send and the polling run on a pool thread and Wait() blocks the caller until
                // the callback reports or about 10 seconds pass, checked every 500 ms. With no
                // service bound nothing is sent, so there is nothing to wait for.
                Task.Run(() =>
                {
                    int timeout = 10 * 1000; // 10 sec
                    this.woyouService?.SendRAWData(data, printCallback);

                    if (!printCallback.isSuccess.HasValue && this.woyouService != null)
                    {
                        var dateTimeout = DateTime.Now.AddMilliseconds(timeout);
                        do
                        {
                            System.Threading.Thread.Sleep(500);
                        } while (DateTime.Now < dateTimeout && !printCallback.isSuccess.HasValue);
                    }
                }).Wait();

                // isSuccess null (no service bound, or no callback before the timeout) gives a
                // null isError, which counts as an error, so a print that never reports back is
                // not treated as done.
                bool? isError = !printCallback.isSuccess;
                if (isError ?? true)
                {
                    // Uses the printer's own message when it reported and a fixed text otherwise.
                    // With no report, code keeps its default 0, giving "No answer from the
                    // printer, code: 0".
                    throw new MessageException($"{(printCallback.isSuccess.HasValue ? printCallback.msg : "No answer from the printer")}, code: {printCallback.code}", TraceEventType.Information, false) { ShowBallon = true, EventTypeApp = TraceEventType.Information };
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex.ToString());
                throw;
            }            
        }

        public int GetStatus()
        {
            string msg = "";
            int state = 0;
            try
            {                
                // With no service bound, the state becomes -998 and falls to the default branch,
                // so it is reported as an unknown state.
                state = woyouService?.UpdatePrinterState() ?? -998;
                switch (state)
                {
                    case 2:
                        msg = "Printer update status";
                        break;
                    case 3:
                        msg = "Get status exception";
                        break;
                    case 4:
                        msg = "Out of paper";
                        break;
                    case 5:
                        msg = "Overheating";
                        break;
                    case 6:
                        msg = "Open cover";
                        break;
                    case 7:
                        msg = "Cutter abnormal";
                        break;
                    case 8:
                        msg = "Cutter recovery";
                        break;
                    case 9:
                        msg = "No black mark detected";
                        break;
                    default:
                        msg = "Unknow printer state";
                        break;
                    // Only this case leaves msg empty, so 1 is the only value the method ever
                    // returns; every other value, including -998 and -999, throws.
                    case 1:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex.ToString());
                state = -999;
                msg = "Can't get a printer state";
            }

            if (!string.IsNullOrEmpty(msg))
            {
                throw new MessageException(msg, TraceEventType.Information, false) { ShowBallon = true, EventTypeApp = TraceEventType.Information };
            }

            return state;
        }

        public bool IsReady()
        {
            return this.woyouService != null;
        }

        /// <summary>
        /// PrinterInit is not waited on. The following byte send blocks, but its failure is only
        /// logged, so a failed reset does not stop the print that called it. Errors from
        /// PrinterInit are rethrown.
        /// </summary>
        public void InitSetup()
        {
            try
            {
                var printCallback = new PrintCallback();
                woyouService?.PrinterInit(printCallback);

                try
                {
                    SendData(new byte[] { 28, 0x2e });
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, ex.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex.ToString());
                throw;
            }
        }

        // DISPLAY

        public void DisplayText(string line1, string line2)
        {
            // The lines go in as a string array with a matching int array, one entry per string.
            // Blank strings are placed between the two text lines. No callback is passed, so the
            // result is never seen.
            woyouService?.SendLCDMultiString(new string[]
            {
                "",line1,"",line2
            }, new int[] { 2, 4, 2, 4 }, null);                    
        }

        public void DisplayDemo()
        {
            // Runs the display setup commands and then the clear command, in that order.
            InitDisplay();
            DisplayClear();
        }

        public void DisplayClear()
        {            
            woyouService?.SendLCDCommand(4);           
        }

        public void InitDisplay()
        {
            woyouService?.SendLCDCommand(1);
            woyouService?.SendLCDCommand(2);
        }        
    }

    public class PrintCallback : ICallbackStub
    {
        public int code;
        public string msg = "";
        public string result = "";
        public bool? isSuccess = null;

        /// <summary>
        /// Uses the printer class name, so log entries from callbacks and from the printer share
        /// one tag.
        /// </summary>
        readonly string TAG = nameof(ZenvotraPrinterDroid);

        public override void OnPrintResult(int code, string msg)
        {
            this.code = code;
            this.msg = msg;
            // Only the first report sets isSuccess, and later calls keep it. Success needs both a
            // zero code and an empty message, so code 0 with message "x" gives false.
            this.isSuccess = this.isSuccess ?? (code == 0) && string.IsNullOrEmpty(msg);
            Log.Error(TAG, $"PrintResult: {msg}, code {code}");
        }

        public override void OnRaiseException(int code, string msg)
        {
            this.code = code;
            this.msg = msg;
            this.isSuccess = this.isSuccess ?? (code == 0) && string.IsNullOrEmpty(msg);
            Log.Error(TAG, $"RaiseException: {msg}, code {code}");
        }

        public override void OnReturnString(string result)
        {
            this.result = result;
            // An empty or null returned string counts as success; any text counts as failure,
            // unless an earlier report already set the value.
            this.isSuccess = this.isSuccess ?? string.IsNullOrEmpty(result);
            Log.Info(TAG, $"Return: {result}");
        }

        public override void OnRunResult(bool isSuccess)
        {
            // Unlike the other callbacks, this one overwrites any earlier value.
            this.isSuccess = isSuccess;
        }
    }

    public class DisplayCallback : ILcdCallbackStub
    {
        /// <summary>
        /// Stays null until the display service reports a run result.
        /// </summary>
        public bool? isSuccess = null;

        public override void OnRunResult(bool show)
        {
            isSuccess = show;
        }
    }
}
