/*
 * Drives a fiscal cash register through a local registration service reached via the PortosComm
 * client, implementing the output-driver and eKasa cash interfaces. InitDriver creates the single
 * shared client under a semaphore, and every device request goes through the Comm property, which
 * throws until InitDriver has run and again after Dispose clears the client. Bills enter through
 * SendBill: it checks fiscal totals against payments, turns items, payments and banner text into
 * request DTOs, then registers or prints them. It then waits for the result, falls back to a
 * lookup by the bill's Guid when the outcome is unclear, and writes numbers, dates and document
 * ids back onto the bill. TestDevice runs a periodic full health check and parks its warnings in
 * infoOdpoved until the next bill answer picks them up. Most calls block on async client methods
 * using tokens from one shared CancellationTokenSourceManager, while display calls are forwarded
 * to external devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Diagnostics;
using Tools;
using Tools.ComponentModel;
using Tools.Converters;
using Sarah;
using Sarah.Properties;
using Wrap.Devices.Portos.Models;
using Wrap.Devices.Portos.Properties;
using ItemType = Sarah.ItemType;

namespace Wrap.Devices.Portos
{
    public class PortosService : IOutputDriver, ICashEKasa
    {
        /// <summary>
        /// Shared client. It is null until InitDriver creates it and becomes null again in Dispose;
        /// the semaphore guards only its creation and the second null check in Comm, not the
        /// requests made through it.
        /// </summary>
        PortosComm comm;
        /// <summary>
        /// One-slot semaphore used as a lock around creating comm, so concurrent InitDriver calls
        /// build at most one client. It is never held while a request is running.
        /// </summary>
        readonly SemaphoreSlim lockCommSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Stays null when the constructor receives a configuration of another type than
        /// ConfigPortos; almost every member reads it through Config, and the Config setter can
        /// replace it later.
        /// </summary>
        ConfigPortos config;

        /// <summary>
        /// When true, the next TestDevice call runs the full check. It starts true so the first
        /// call always does, and it is cleared only when a TestDevice call finishes without
        /// throwing.
        /// </summary>
        bool fullTest = true;
        /// <summary>
        /// Start of the current 12-hour window; once it is more than 12 hours old, TestDevice
        /// forces a full check again.
        /// </summary>
        DateTime lastFullTest = DateTime.Now;
        bool sendOnce;
        /// <summary>
        /// Filled by the first full TestDevice that reads storage; the ?? assignment keeps those
        /// first values for the lifetime of the driver.
        /// </summary>
        InfoDevice? infoDevice;
        string? infoLicence;
        /// <summary>
        /// Set together with infoDevice from the first storage read; GetInfoEKasa hands out this
        /// same object, so its free-space text is the value from that first read.
        /// </summary>
        InfoEKasa? infoEKasa;

        /// <summary>
        /// Returns the client without locking when it exists. Only when it is null does it take the
        /// semaphore and look again, so a creation that InitDriver is just finishing is still seen;
        /// if the field is still null, a MessageException is thrown. Callers must therefore run
        /// InitDriver before any device request.
        /// </summary>
        internal PortosComm Comm
        {
            get
            {
                if (comm == null)
                {
                    try
                    {
                        lockCommSemaphore.Wait();
                        if (comm == null)
                        {
                            throw ThrowEx(PortosResources.PortosNoClient);
                        }
                        return comm;
                    }
                    finally
                    {
                        lockCommSemaphore.Release();
                    }
                }
                else
                {
                    return comm;
                }
            }
        }

        /// <summary>
        /// A null argument gets a default ConfigPortos; a configuration of any other type leaves
        /// the field null. No client is created here; that happens in InitDriver.
        /// </summary>
        public PortosService(IConfigDevice config)
        {
            if (config == null)
                config = new ConfigPortos();
            if (config is ConfigPortos)
                this.config = config as ConfigPortos;
        }

        public ConfigPortos Config { get => config; set => config = value; }
        /// <summary>
        /// Always reports the port as open. The setter discards its value, so the state cannot be
        /// changed from outside.
        /// </summary>
        public bool PortOpen { get => true;  set => _ = value; }

        public event DeviceState4.ChangeStateHandler? ChangeState;
        public event ShowProgressEventHandler? ShowProgress;
        /// <summary>
        /// Exceptions from subscribers are swallowed, so a failing progress handler can never abort
        /// SendBill. Across one bill the reported values rise roughly from 10 to 97.
        /// </summary>
        void OnShowProgress(int progress)
        {
            try
            {
                ShowProgress?.Invoke(progress);
            }
            catch
            {
            };
        }
        /// <summary>
        /// Always false, so no port change is ever matched to this device.
        /// </summary>
        public bool CheckPortIdentity(PortChangeEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Token source for every request. GetNewToken feeds the fire-and-forget calls; GetNew
        /// returns a disposable source that the blocking calls cancel as soon as their result has
        /// arrived.
        /// </summary>
        readonly CancellationTokenSourceManager _ctsm = new();

        /// <summary>
        /// Uvolneni zdroju v pripade odpojeni ceskej tlace
        /// </summary>
        public void Dispose()
        {
            // A failure while disposing the token manager is ignored, so the client is still
            // disposed and cleared. After this, Comm throws until InitDriver runs again.
            try
            {
                _ctsm?.Dispose();
            }
            catch (Exception)
            {

            }
            comm?.Dispose();
            comm = null;
        }


        /// <summary>
        /// Inicializace driveru a port
        /// </summary>
        public void InitDriver()
        {
            // Checked outside the lock to skip waiting when the client already exists, and again
            // inside it so two callers racing here create only one client.
            if (comm == null)
            {
                lockCommSemaphore.Wait();
                try
                {
                    if (comm == null)
                    {
                        comm = new PortosComm(config, RetryPolicy.Conservative);
                    }
                }
                finally
                {
                    lockCommSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Starts background processing of the queued, unprocessed requests for the configured
        /// register code and returns at once. True only means the call was started; a later failure
        /// of the task goes to the handler given to SafeFireAndForget. False comes back only when
        /// starting throws, for example because no client exists yet.
        /// </summary>
        public bool SendDataNow()
        {
            try
            { 
                _ = Comm.ProcessUnprocessedRequestsAsync(Config.EKasaRegisterCode, _ctsm.GetNewToken()).SafeFireAndForget(ex => GlobalSarah.HandleException(ex, false, PortosResources.PortosSendOfflineFailed));
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The interval data is ignored; this behaves exactly like SendDataNow.
        /// </summary>
        public bool SendDataNowX(IntervalData intervalData)
        {
            return SendDataNow();
        }
        /// <summary>
        /// Also fire-and-forget: true means the open request was started, not that the drawer
        /// opened. An ApiException while starting is rethrown; any other synchronous failure is
        /// reported and yields false.
        /// </summary>
        public bool OpenCashDrawer()
        {
            try
            {
                _ = Comm.OpenDrawerAsync(null, _ctsm.GetNewToken()).SafeFireAndForget(ex => GlobalSarah.HandleException(ex, false, PortosResources.PortosDrawerOpenFailed));
                return true;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                GlobalSarah.HandleException(ex, false, PortosResources.PortosDrawerOpenError);
                return false;
            }
        }
        /// <summary>
        /// Null until a full TestDevice has read storage. Otherwise it returns a new InfoDevice
        /// that copies the stored fields and uses infoLicence as the last argument.
        /// </summary>
        public InfoDevice GetDeviceInfo()
        {           
            return infoDevice == null ? null : new InfoDevice(infoDevice.versionDll, infoDevice.snDevice, infoDevice.deviceInfo, infoLicence);
        }
        public InfoEKasa GetInfoEKasa()
        {
            return infoEKasa;
        }

        /// <summary>
        /// Situation 1 forces a full check; otherwise a full check runs only while fullTest is
        /// still set or once 12 hours have passed. Example: with a full test at 08:00, a call at
        /// 19:00 returns true without contacting the service, while a call at 20:01 runs everything
        /// again. A check that throws leaves fullTest set, so the following call repeats the full
        /// test.
        /// </summary>
        public bool TestDevice(int situation = 0)
        {
            if (situation == 1 || lastFullTest.AddHours(12) < DateTime.Now)
                fullTest = true;

            if (fullTest)
            {
                // Set before any check, so a failing check still restarts the 12-hour window while
                // fullTest keeps forcing the retry.
                lastFullTest = DateTime.Now;

                // Uses the waiting variant, so a service that is still verifying its license or
                // cannot be reached yet is polled for a while instead of failing the test at once.
                StorageInfoDTO storage = LowGetStorageInfoWaitForStartup();

                // Free storage as a percentage, rounded to two places away from zero. Example:
                // Total 1000 and Used 975 give 25 / 1000 × 100 = 2.50, which is below the 3 %
                // threshold further down.
                var fiscMemoryUnused = Round( ((decimal)(storage.Capacity.Total - storage.Capacity.Used) / (decimal)storage.Capacity.Total) * 100, 2);
                string chduInfo = string.Format(PortosResources.PortosChduInfo, storage.Product.Name, storage.Product.SerialNumber, storage.Product.VendorName, storage.Product.Version, fiscMemoryUnused.ToString("##0.00"), storage.IsReadOnly ? PortosResources.PortosChduReadOnlyFlag : "");
                GlobalSarah.ServerManager.LogAction(chduInfo);

                // Only the first values are kept; later full tests do not refresh the free-space
                // text stored here.
                infoEKasa = infoEKasa ?? new InfoEKasa(storage.Product.Name, storage.Product.Version, $"{storage.Product.VendorName}, {fiscMemoryUnused.ToString("##0.00")}");
                infoDevice = infoDevice ?? new InfoDevice(VersionDll.GetMyDllVersion(), "x" + storage.Product.SerialNumber, "Portos windows", string.Empty);

                // Read-only storage fails the test. The info fields above are filled before this
                // throw, so GetDeviceInfo still returns data for such a device.
                if (storage.IsReadOnly)
                {
                    throw ThrowEx(PortosResources.PortosChduReadOnly, null);
                }

                // Below 3 % free, the test still passes: the warning is logged and parked in
                // infoOdpoved, where the next Information answer from SendBill picks it up.
                if (fiscMemoryUnused < 3)
                {
                    string msg = string.Format(PortosResources.PortosChduLowSpace, fiscMemoryUnused.ToString("##0.00"));
                    GlobalSarah.HandleMessage(TraceEventType.Warning, msg, false, true, "Portos");
                    infoOdpoved = new Answer(Command.FPro_TestStatusPrinterEnableStatusBillOpenned, msg, TraceEventType.Warning);
                }

                // An empty register code stops the test here, before any request that needs the
                // code is made.
                if (string.IsNullOrEmpty(Config.EKasaRegisterCode))
                {
                    throw ThrowEx(PortosResources.PortosNoRegisterCode, null);
                }

                // The receipt number itself is discarded; only a failure matters here, because it
                // throws out of TestDevice.
                GetLastBillNo();

                // A null certificate response leads to the not-found error that names the
                // configured register code.
                CertificateInfoDTO? certificate = LowGetCertificateInfo();
                if (certificate == null)
                {
                    throw ThrowEx(string.Format(PortosResources.PortosCertNotFound, Config.EKasaRegisterCode), null);
                }
                // Fractional days until expiry, measured against the local clock.
                double daysToExpiry = (certificate.ExpirationDate - DateTime.Now).TotalDays;

                // Rejected when the expiry date is already past or the service flags the
                // certificate as expired, even if the date alone would still allow it.
                if (daysToExpiry < 0 || certificate.IsExpired)
                {
                    throw ThrowEx(string.Format(PortosResources.PortosCertExpired, certificate.ExpirationDate), null);
                }

                // Under 31 days left, the warning is parked in infoOdpoved like the low-storage
                // warning and a later one replaces an earlier one. Otherwise the expiry date is
                // still passed to HandleMessage, with different flags.
                if (daysToExpiry < 31)
                {
                    string msg = string.Format(PortosResources.PortosCertExpiresInDays, daysToExpiry.ToInt() ?? 0);
                    GlobalSarah.HandleMessage(TraceEventType.Warning, msg, false, true, "Portos");
                    infoOdpoved = new Answer(Command.FPro_TestStatusPrinterEnableStatusBillOpenned, msg, TraceEventType.Warning);
                }
                else
                {
                    GlobalSarah.HandleMessage(TraceEventType.Warning, string.Format(PortosResources.PortosCertExpiresOn, certificate.ExpirationDate), false, false, "Portos");
                }

                // The printer is checked only when ControlPrinterState is set; any state other
                // than Ready fails the test, with the status text in the message.
                if (Config.ControlPrinterState)
                {
                    PrinterStatusDTO printerStatus = LowGetPrinterStatus();
                    if (printerStatus.State != PrinterStatus.Ready)
                    {
                        throw ThrowEx(string.Format(PortosResources.PortosPrinterCheckState, printerStatus.ToString()), null);
                    }
                }
               
            }
            // Reached only when no check threw, or when no full check was due.
            fullTest = false;
            return true;
        }

        void SentTests()
        {
        }

        /// <summary>
        /// Registers a fixed physical address for the configured register and blocks until the
        /// answer arrives; the success flag is read and then dropped. An ApiException propagates,
        /// while any other failure is swallowed.
        /// </summary>
        void SendTestLocation()
        {
            PhysicalAddressDTO location = new PhysicalAddressDTO() { StreetName = "Lipová", Municipality = "Nová Obec", BuildingNumber = "12", PostalCode = "90001", PropertyRegistrationNumber = 2 };
            CashRegisterPhysicalAddressLocationDTO data = new CashRegisterPhysicalAddressLocationDTO() { Location = location, CashRegisterCode = Config.EKasaRegisterCode };
            try
            {
                string externalId = Guid.NewGuid().ToString();
                 _ = Comm.SetPhysicalAddressLocationAsync(data, externalId, _ctsm.GetNewToken()).GetAwaiter().GetResult().Response.IsSuccessful;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Builds a fixed receipt with two items and one cash payment and registers it
        /// synchronously. The payment of 3.37 equals the two line prices 2.58 + 0.79. Only an
        /// ApiException escapes; other failures are swallowed.
        /// </summary>
        void SendTestReceipt()
        {
            const int vatCd = 20;
            const int vatNa = 23;
            List<ReceiptPaymentDTO> payments = new List<ReceiptPaymentDTO>();
            CashRegisterReceiptDTO cashRegisterData = new CashRegisterReceiptDTO()
            {
                CashRegisterCode = Config.EKasaRegisterCode,
                HeaderText = "\nKonečne to niečo rozumne tlači, tak snad to už bude ok.\nAj tento druhy riadok sa niekde vytlači.\n",
                FooterText = "Ďakujeme za nákup.\n\nwww.lorvito.com, lorviTo POS Mobile\n",
                Payments = payments
            };

            ReceiptItemDTO itemCd = new ReceiptItemDTO() { Name = "Coca Cola", Type = ReceiptItemType.Positive, Price = Convert.ToDecimal(2.58), Quantity = new QuantityDTO() { Amount = 2, Unit = "ks" }, VatRate = vatCd };
            ReceiptItemDTO itemNa = new ReceiptItemDTO() { Type = ReceiptItemType.Positive, Name = "Banány voľné", UnitPrice = Convert.ToDecimal(1.49),
                Quantity = new QuantityDTO() { Amount = Convert.ToDecimal(0.53), Unit = "kg" },
                Price = Convert.ToDecimal(0.79), VatRate = vatNa
            };
            ReceiptPaymentDTO paymentCash = new ReceiptPaymentDTO() { Name = "Hotovosť", Amount = Convert.ToDecimal(3.37) };
            string externalId = Guid.NewGuid().ToString();

            cashRegisterData.Items.Add(itemCd);
            cashRegisterData.Items.Add(itemNa);
            payments.Add(paymentCash);
            try
            {
                // The source is cancelled once the result is in and disposed at the end of the
                // scope, the same pattern the other blocking requests follow.
                using var cts = _ctsm.GetNew();
                Comm.RegisterCashRegisterReceiptAsync(cashRegisterData, externalId,null,null, cts.Token).GetAwaiter().GetResult();
                cts.Cancel();
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// For fiscal bills it first recomputes the total and checks it against the payments. It
        /// then prints non-fiscal text, or builds an invoice, paragon or receipt registration,
        /// waits for the outcome and reconciles it with a lookup by Guid. Finally it updates the
        /// bill and appends an Answer to ReturnedAnswerCollection. It returns true whenever it does
        /// not throw, so a failed registration shows up only in the Answer's EventType.
        /// </summary>
        public bool SendBill(Bill bill)
        {
            bool openDrawer = false;
            string? docId = null, docOKP = null;
            Answer? returnResult = null;
            bool? jeUspesnaRegistracia = false;
            var eventType = TraceEventType.Information;
            string? resultMessage = null;
            var isNonFiscal = bill.NonFiscal;
            // Default token: none of the print or registration calls started by SendBill can be
            // cancelled.
            var token = default(CancellationToken);
            RegisterReceiptResultDTO regResult = null;
            Task<PortosData<RegisterReceiptResultDTO>> taskRegister = null;
            Task taskCopy = null;
            decimal total = 0;

            // Validation pass for fiscal bills. The total is the sum of the rounded line prices of
            // Position items; a discounted item adds its raised line price and subtracts the
            // difference again, so the net is its own line price.
            if (!isNonFiscal)
            {
                foreach (BillItem item in bill.BillItems)
                {
                    if (item.ItemType == ItemType.Position)
                    {
                        decimal linePrice = item.Price ?? 0;
                        decimal originalLinePrice = item.Price ?? 0;
                        decimal unitPrice = item.UnitPrice ?? 0;
                        decimal priceItemOriginalLine = 0;
                        if (Config.SendDiscountItem && item.DiscountItem != null)
                        {
                            if (item.Quantity.HasValue && item.DiscountItem.discount.HasValue && item.DiscountItem.dph.HasValue)
                            {
                                if (item.Quantity > 0 && item.DiscountItem.discount > 0 && item.DiscountItem.discountCash > 0)
                                {
                                    // Example: unit price 1.00, discountCash 0.20, quantity 3,
                                    // line price 2.40. The discounted unit price is 1.20 and the
                                    // line price 3.60, giving a difference of 3.60 − 2.40 = 1.20.
                                    // The total then gets −1.20 and +3.60, a net of 2.40.
                                    decimal discountUnitPrice = unitPrice + Round(item.DiscountItem.discountCash ?? 0, 2);
                                    decimal discountLinePrice = discountUnitPrice * (item.Quantity ?? 0);
                                    priceItemOriginalLine = Round(discountLinePrice, 2) - Round(originalLinePrice, 2);
                                    unitPrice = discountUnitPrice;
                                    linePrice = discountLinePrice;
                                }
                            }
                        }
                        unitPrice = Round(unitPrice, 2);
                        linePrice = Round(linePrice, 2);
                        // Only a negative unit price after rounding is rejected; a zero price
                        // passes this check.
                        if (unitPrice < 0)
                        {
                            throw new MessageException(string.Format(Resources.FPro_ItemPriceNotAllowed, item.Name, unitPrice == 0 ? Resources.FPro_ItemPriceZero : Resources.FPro_ItemPriceNegative), TraceEventType.Error, bill.OriginalXml);
                        }
                        if (priceItemOriginalLine > 0)
                        {
                            total -= priceItemOriginalLine;
                        }
                        total += linePrice;
                    }
                }
                // A non-zero rounding payment is added to the total before the comparison with the
                // payments.
                if ((bill.RoundingTotal?.PaymentValue ?? 0) != 0)
                {
                    total += bill.RoundingTotal?.PaymentValue ?? 0;
                }
                // Runs only if some payment with a medium other than 999 is positive. Payments
                // with medium 999 are also left out of the sum, and Invoice payments count
                // negatively.
                if (bill.Payments.Where(x => ((int)x.MediumOfPayment) != 999 && x.PaymentValue > 0).Count() > 0)
                {
                    var validPayments = bill.Payments.Where(x => ((int)x.MediumOfPayment) != 999);
                    if (validPayments.Count() > 0)
                    {
                        decimal paymentsSum = validPayments.Sum(x => (x.MediumOfPayment == MediumOfPayment.Invoice ? -1 : 1) * x.PaymentValue);
                        // Compared by absolute value and skipped when either side is zero.
                        // Example: a total of 10.00 with cash 6 and card 4 passes, while cash 9
                        // alone does not. With DeniedTotalPriceWithPaymentsDiff2 set the mismatch
                        // throws; otherwise it is reported as a warning and the bill continues.
                        if (paymentsSum != 0 && total != 0 && Math.Abs(paymentsSum) != Math.Abs(total))
                        {
                            var paymentsError = new MessageException(string.Format(Resources.FPro_BillPaymentsError, total, paymentsSum), Config.DeniedTotalPriceWithPaymentsDiff2 ? TraceEventType.Error : TraceEventType.Warning, bill.OriginalXml);
                            if (Config.DeniedTotalPriceWithPaymentsDiff2)
                            {
                                throw paymentsError;
                            }
                            GlobalSarah.HandleException(paymentsError, false);
                        }
                    }
                }
            }

            OnShowProgress(10);

            // Non-fiscal path: the bill is rendered and printed CountOfCopies + 1 times. Each pass
            // renders it again with non-fiscal settings and concatenates the token strings of its
            // lines into one text.
            if (isNonFiscal)
            {
                var countOfPrints = bill.CountOfCopies ?? 0;
                for (int i = 0; i < countOfPrints + 1; i++)
                {
                    var toPrint = bill.ToStringList(new PortosEKasaBillFormatSettings(Config, false, bill.TotalInfo));
                    OnShowProgress(11);

                    StringBuilder myText = new StringBuilder();
                    foreach (var item in toPrint)
                    {
                        var text = FormatToPortos(item);
                        if (!string.IsNullOrEmpty(text))
                        {
                            myText.Append(text);
                        }
                    }
                    OnShowProgress(90);
                    try
                    {
                        // The PriceInformation flag is set when any item carries a non-zero unit
                        // price; otherwise the content is marked None.
                        List<NonfiscalReceiptContentFlags> content = new();
                        if (bill.BillItems.Any(e => e.UnitPrice.HasValue && e.UnitPrice != 0))
                        {
                            content.Add(NonfiscalReceiptContentFlags.PriceInformation);
                        }
                        else
                        {
                            content.Add(NonfiscalReceiptContentFlags.None);
                        }
                        // Each pass waits for the print before it; the last print task is
                        // awaited below.
                        taskCopy?.GetAwaiter().GetResult();
                        taskCopy = Comm.PrintTextAsync(new TextPrintContextDTO() { CashRegisterCode = Config.EKasaRegisterCode, ContentFlags = content, Text = myText.ToString() }, token);
                    }
                    catch (ApiException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        GlobalSarah.HandleException(ex, false, PortosResources.PortosPrintTextFailed);
                        throw;
                    }
                    OnShowProgress(93);
                    bill.NewBillNo = 0; // So the copies doesn't rolling BillNo
                }
            }
            else
            {
                // Fiscal bills need eKasa data and a Guid. The Guid becomes the external id used
                // for the registration and for the lookup after a failed or unclear result.
                if (bill.EKasaData == null)
                    throw ThrowEx(Resources.EKasa_NotEnableEKasaMode);

                if (string.IsNullOrEmpty(bill.Guid))
                    throw ThrowEx(Resources.EKasa_NotEnableEKasaMode);

                string externalId = bill.Guid;

                // An invoice registers only an amount and a number. The amount is the sum of every
                // payment, including media 999 and Invoice, unlike the validation pass. The number
                // is the first non-empty DocumentLink among the items, or an empty string if there
                // is none.
                if (bill.BillType == BillType.Invoice)
                {
                    string documentId = "";
                    decimal moneyPaid = 0;
                    foreach (BillItem it in bill.BillItems)
                    {
                        if (!string.IsNullOrEmpty(it?.DocumentLink))
                        {
                            documentId = it?.DocumentLink;
                            break;
                        }
                    }
                    foreach (Bill.Payment payment in bill.Payments)
                    {
                        moneyPaid += payment.PaymentValue;
                    }

                    // When both a paragon number and a paragon date are present, the invoice is
                    // registered as a paragon invoice. A non-numeric paragon number turns into 0.
                    if (!string.IsNullOrEmpty(bill?.EKasaData?.cisloParagon) && bill?.EKasaData?.datumParagon != null)
                    {
                        InvoiceParagonReceiptDTO invoice = new InvoiceParagonReceiptDTO()
                        {
                            Amount = moneyPaid,
                            CashRegisterCode = Config.EKasaRegisterCode,
                            InvoiceNumber = documentId,
                            ParagonNumber = bill?.EKasaData?.cisloParagon.ToInt(0) ?? 0,
                            IssueDate = bill.EKasaData.datumParagon ?? DateTime.Now
                        };
                        taskRegister = Comm.RegisterInvoiceParagonReceiptAsync(invoice, externalId, cancellationToken: token);
                    }
                    else
                    {
                        InvoiceReceiptDTO invoice = new InvoiceReceiptDTO()
                        {
                            Amount = moneyPaid,
                            CashRegisterCode = Config.EKasaRegisterCode,
                            InvoiceNumber = documentId
                        };
                        taskRegister = Comm.RegisterInvoiceReceiptAsync(invoice, externalId, cancellationToken: token);
                    }                        
                }
                else
                {
                    // The total is rebuilt from scratch here because Discount lines are added as
                    // separate items. The loop stops at the first End item, so items after it are
                    // handled only as footer text.
                    List<ReceiptItemDTO> itemList = new List<ReceiptItemDTO>();
                    int i = 0;
                    total = 0;
                    foreach (BillItem item in bill.BillItems)
                    {
                        i++;
                        // Progress spans 11 to 86. Example: with 4 items, the second gives 2/4 ×
                        // 75 = 37.5, which is truncated to 37, so 48 is reported.
                        OnShowProgress(11 + (int)((decimal)i / (decimal)bill.BillItems.Count * 75));
                        if (item.ItemType == ItemType.End) break;

                        if (item.ItemType == ItemType.Position)
                        {
                            decimal linePrice = item.Price ?? 0;
                            decimal originalLinePrice = item.Price ?? 0;
                            decimal unitPrice = item.UnitPrice ?? 0;
                            decimal priceItemOriginalLine = 0;
                            decimal quantity = item.Quantity ?? 0;

                            // Same discount arithmetic as the validation pass, but the quantity
                            // must be positive. The difference is later sent as its own Discount
                            // line instead of being folded into this item.
                            if (Config.SendDiscountItem && item.DiscountItem != null && item.DiscountItem.discount.HasValue && item.DiscountItem.dph.HasValue && quantity > 0)
                            {
                                if (item.DiscountItem.discount > 0 && item.DiscountItem.discountCash > 0)
                                {
                                    decimal discountUnitPrice = unitPrice + Round(item.DiscountItem.discountCash ?? 0, 2);
                                    decimal discountLinePrice = discountUnitPrice * quantity;
                                    priceItemOriginalLine = Round(discountLinePrice, 2) - Round(originalLinePrice, 2);
                                    unitPrice = discountUnitPrice;
                                    linePrice = discountLinePrice;
                                }
                            }

                            unitPrice = Round(unitPrice, 2);
                            linePrice = Round(linePrice, 2);


                            string name = item.Name;
                            // A barcode is preferred over the item code. PrintCodeAlone puts the
                            // code on its own line above the name; otherwise the code is prefixed
                            // with a comma.
                            if (Config.PrintCodeGoods)
                            {
                                if (!string.IsNullOrEmpty(item.Code) || !string.IsNullOrEmpty(item?.BarCode?.Code))
                                {
                                    var itemCode = string.IsNullOrEmpty(item?.BarCode?.Code) ? item.Code : item?.BarCode?.Code;
                                    if (Config.PrintCodeAlone)
                                    {
                                        name = itemCode + "\n" + name;
                                    }
                                    else
                                    {
                                        name = itemCode + ", " + name;
                                    }
                                }
                            }

                            ReceiptItemType portosType = ReceiptItemType.Positive;
                            ReceiptItemDTO itemR = new ReceiptItemDTO();
                            // A zero VAT rate with a reason maps VATExcludeReason minus one onto
                            // TaxFreeReason, which relies on both enums having the same order
                            // shifted by one, with Undefined excluded.
                            itemR.VatRate = item.Dph.Value ?? 0;
                            if ((item.Dph.Value ?? 0) == 0 && item != null && item.VATExcludeReason != VATExcludeType.Undefined)
                            {
                                itemR.SpecialRegulation = (TaxFreeReason)(item.VATExcludeReason - 1);
                            }
                            // A negative item that has a CanceledLink keeps that link as its
                            // reference id, even if a later branch changes the type.
                            if (quantity < 0 && !item.ReturnableContainer && !string.IsNullOrEmpty(item.CanceledLink))
                            {
                                itemR.ReferenceReceiptId = item.CanceledLink;
                                portosType = ReceiptItemType.Returned;
                            }

                            // A coupon counts as a Voucher only with a negative quantity; a
                            // positive coupon falls through to the discount, surcharge or plain
                            // branches. Only the unit price and the quantity are flipped; Price
                            // later takes linePrice with its original sign.
                            if (item.ItemIsCoupon && quantity < 0)
                            {
                                itemR.VoucherNumber = item.CouponNo;
                                portosType = ReceiptItemType.Voucher;
                                if (quantity < 0)
                                {
                                    unitPrice = -unitPrice;
                                    quantity = -quantity;
                                }
                            }
                            else if (item.ItemIsDiscount && !item.ItemIsCoupon)
                            {
                                // A discount item becomes a Discount line whatever its sign; a
                                // negative quantity is turned positive by flipping both the
                                // quantity and the unit price.
                                portosType = ReceiptItemType.Discount;
                                if (quantity < 0)
                                {
                                    unitPrice = -unitPrice;
                                    quantity = -quantity;
                                }
                            }
                            else if (item.ItemIsSurcharge && !item.ItemIsCoupon)
                            {
                                // Surcharges throw before anything has been sent, so the whole
                                // bill fails.
                                throw new MessageException(string.Format(Resources.DeviceNotSupportFunction, PortosResources.PortosSurcharge), TraceEventType.Error, bill.OriginalXml);
                            }
                            else 
                            { 
                                // A returnable container is sent without a VAT rate; with a
                                // negative quantity it becomes ReturnedContainer with its quantity
                                // and unit price flipped.
                                if (item.ReturnableContainer)
                                {
                                    itemR.VatRate = null;
                                    if (quantity < 0)
                                    {
                                        portosType = ReceiptItemType.ReturnedContainer;
                                        if (quantity < 0)
                                        {
                                            unitPrice = -unitPrice;
                                            quantity = -quantity;
                                        }
                                    }
                                }
                                else
                                    if (quantity < 0)
                                {
                                    // Any other negative line is sent as Returned with a positive
                                    // quantity and unit price.
                                    portosType = ReceiptItemType.Returned;
                                    unitPrice = -unitPrice;
                                    quantity = -quantity;
                                }
                            }

                            itemR.Type = portosType;
                            itemR.Name = name;
                            itemR.UnitPrice = unitPrice;
                            // An empty UnitText is sent as a null unit rather than an empty
                            // string.
                            itemR.Quantity = new QuantityDTO() { Amount = quantity, Unit = string.IsNullOrEmpty(item.UnitText) ? null : item.UnitText };
                            itemR.Price = linePrice;
                            if (!string.IsNullOrEmpty(item.TextUnderItem))
                                itemR.Description = item.TextUnderItem;

                            // A Seller is attached only for the Default link type, sent as ICDPH,
                            // and for DIC; other link types are dropped.
                            if (!string.IsNullOrEmpty(item.VATLink))
                            {
                                if (item.VATLinkType == CustomerIDType.Default || item.VATLinkType == CustomerIDType.DIC)
                                {
                                    itemR.Seller = new SellerDTO()
                                    {
                                        Id = item.VATLink,
                                        Type = item.VATLinkType == CustomerIDType.Default ? SellerIdType.ICDPH : SellerIdType.DIC
                                    };
                                }
                            }
                            itemList.Add(itemR);

                            // Adds a Discount line of 1 × −difference right after the item, with
                            // the same VAT rate, tax-free reason and seller. Continuing the
                            // earlier example, 3 × 1.20 = 3.60 is followed by −1.20, a net of
                            // 2.40. The name shows the percentage only when DiscountShowPercentage
                            // is set.
                            if (priceItemOriginalLine > 0)
                            {
                                string textDiscount = "   " + Resources.FPro_ItemDiscountText + "  " + (Config.DiscountShowPercentage ? string.Format(" {0}%", (item.DiscountItem.discount ?? 0).ToString("0.00")) : "");
                                total -= priceItemOriginalLine;
                                itemR = new ReceiptItemDTO()
                                {
                                    Type = ReceiptItemType.Discount,
                                    UnitPrice = -priceItemOriginalLine,
                                    Price = -priceItemOriginalLine,
                                    Quantity = new QuantityDTO() { Amount = 1 },
                                    Name = textDiscount,
                                    VatRate = item.Dph.Value ?? 0
                                };
                                if ((item.Dph.Value ?? 0) == 0 && item != null && item.VATExcludeReason != VATExcludeType.Undefined)
                                {
                                    itemR.SpecialRegulation = (TaxFreeReason)(item.VATExcludeReason - 1);
                                }
                                if (!string.IsNullOrEmpty(item.VATLink))
                                {
                                    if (item.VATLinkType == CustomerIDType.Default || item.VATLinkType == CustomerIDType.DIC)
                                    {
                                        itemR.Seller = new SellerDTO()
                                        {
                                            Id = item.VATLink,
                                            Type = item.VATLinkType == CustomerIDType.Default ? SellerIdType.ICDPH : SellerIdType.DIC
                                        };
                                    }
                                }
                                itemList.Add(itemR);
                            }

                            total += linePrice;
                        }
                    }

                    // Stays null when the bill has no payments; then no payment list is set on the
                    // request and no cash balancing happens.
                    List<ReceiptPaymentDTO>? payments = null;
                    if (bill.Payments.Count > 0)
                    {
                        payments = new List<ReceiptPaymentDTO>();
                        decimal paymentInSumPaid = 0;
                        // Zero payments and media 999 are skipped. The rest are ordered with other
                        // media first, then Cash, then Invoice; OrderBy is stable, so equal keys
                        // keep the bill's order.
                        var paymentsOrder = bill.Payments.Where(x => ((int)x.MediumOfPayment) != 999 && x.PaymentValue != 0).OrderBy(
                        x =>
                        x.MediumOfPayment == MediumOfPayment.Cash ? 9 : x.MediumOfPayment == MediumOfPayment.Invoice ? 10 : 0);

                        foreach (var payment in paymentsOrder)
                        {
                            // Without its own text, a payment is named by the localized
                            // description of its medium, and the cash description is the fallback.
                            var textToPayment = string.IsNullOrEmpty(payment.Text) ? payment.MediumOfPayment.GetAttribute<LocalizedDescriptionAttribute>(new LocalizedDescriptionAttribute("PaymentCash", typeof(Resources))).Description : payment.Text;
                            payments.Add(new ReceiptPaymentDTO() { Amount = payment.PaymentValue, Name = textToPayment });
                            paymentInSumPaid += (payment.MediumOfPayment == MediumOfPayment.Invoice ? -payment.PaymentValue : payment.PaymentValue);
                        }
                        // The rounding amount joins the total only inside this branch, that is,
                        // only when the bill has payments.
                        if ((bill.RoundingTotal?.PaymentValue ?? 0) != 0)
                        {
                            total += bill.RoundingTotal?.PaymentValue ?? 0;
                        }
                        decimal moneyValue = 0;
                        // Balances the payments with cash. Example: a total of 12.40 with 10.00 on
                        // card adds 2.40 in cash. A total of −5 with nothing paid adds 5. When
                        // both the total and the paid sum are zero, a zero cash payment is added
                        // so the list is not left without one.
                        if (total == 0 && paymentInSumPaid == 0)
                        {
                            payments.Add(new ReceiptPaymentDTO() { Amount = moneyValue, Name = MediumOfPayment.Cash.GetAttribute<LocalizedDescriptionAttribute>(new LocalizedDescriptionAttribute("PaymentCash", typeof(Resources))).Description });
                        }
                        else
                        {
                            if (total > 0 && paymentInSumPaid < total)
                            {
                                moneyValue = total - paymentInSumPaid;
                            }
                            if (total < 0 && paymentInSumPaid > total)
                            {
                                moneyValue = -total - paymentInSumPaid;
                            }
                            if (moneyValue != 0)
                                payments.Add(new ReceiptPaymentDTO() { Amount = moneyValue, Name = MediumOfPayment.Cash.GetAttribute<LocalizedDescriptionAttribute>(new LocalizedDescriptionAttribute("PaymentCash", typeof(Resources))).Description });
                        }

                        // The drawer opens only for a non-zero total that has at least one payment
                        // whose medium is not Card.
                        openDrawer = total != 0 && paymentsOrder.Any(x => x.MediumOfPayment != MediumOfPayment.Card);
                        OnShowProgress(77);
                    }
                    OnShowProgress(79);
                    // The header order is the configured banner, then the bill's banner lines,
                    // then the formatted leading Banner items.
                    List<string> headerLines = new List<string>();
                    if (!string.IsNullOrEmpty(Config.DocumentBanner))
                    {
                        headerLines.Add(Config.DocumentBanner);
                    }
                    if (bill.BannerLines.HasAny())
                    {
                        headerLines.AddRange(bill.BannerLines.Select(t=>t.Text));
                    }

                    List<string> footLines = new List<string>();
                    // Only the Banner items at the very start of the bill become header text. The
                    // counter i carries on from the item loop, so progress continues from where it
                    // was.
                    foreach (BillItem item in bill.BillItems.TakeWhile(x => x.ItemType == ItemType.Banner))
                    {
                        i++;
                        OnShowProgress(80 + (int)((decimal)i / (decimal)bill.BillItems.Count * 10));
                        if (item.ItemType == ItemType.Banner)
                        {
                            var bannerItems = FormatTextItem(item, bill);
                            if (bannerItems.Count>0)
                            {
                                headerLines.AddRange(bannerItems);
                            }
                        }
                    }
                    // Footer text comes from the items after the first End item; the End item
                    // itself is skipped. The bill's footer lines and the configured footer follow
                    // it.
                    foreach (BillItem item in bill.BillItems.SkipWhile(x => x.ItemType != ItemType.End))
                    {
                        i++;
                        OnShowProgress(87 + (int)((decimal)i / (decimal)bill.BillItems.Count * 10));
                        if (item.ItemType != ItemType.End)
                        {
                            var bannerItems = FormatTextItem(item,bill);
                            if (bannerItems.Count> 0)
                            { 
                                footLines.AddRange(bannerItems);
                            }
                        }
                    }
                    if (bill.FooterLines.HasAny())
                    {
                        footLines.AddRange(bill.FooterLines.Select(t => t.Text)) ;
                    }

                    if (!string.IsNullOrEmpty(Config.DocumentFoot))
                    {
                        footLines.Add(Config.DocumentFoot);
                    }

                    // The drawer request is started in the background before the registration is
                    // sent; the print options below carry the same openDrawer flag.
                    if (openDrawer && Config.OpenDrawerAfterPrint)
                    {
                        OpenCashDrawer();
                    }
                    try
                    {
                        // The paragon path sends a ParagonReceiptDTO with no print setup.
                        // Otherwise a cash receipt is sent with a print setup that e-mails it when
                        // the bill has an address and IsEmailSetup is on, and prints it in every
                        // other case. Header lines get a leading CRLF, and lines are joined with
                        // no separator.
                        if (!string.IsNullOrEmpty(bill?.EKasaData?.cisloParagon) && bill?.EKasaData?.datumParagon != null)
                        {
                            ParagonReceiptDTO paragon = new ParagonReceiptDTO() 
                            {
                                CashRegisterCode = Config.EKasaRegisterCode,
                                IssueDate = bill.EKasaData.datumParagon ?? DateTime.Now,
                                ParagonNumber = bill?.EKasaData?.cisloParagon.ToInt(0) ??  0, 
                                Items = itemList,
                                RoundingAmount = bill.RoundingTotal?.PaymentValue ?? 0
                            };
                            if (payments != null)
                            {
                                paragon.Payments = payments;
                            }

                            if (headerLines.Count > 0)
                            {
                                paragon.HeaderText = "\r\n" + string.Join("", headerLines);
                            }
                            if (footLines.Count > 0)
                            {
                                paragon.FooterText = string.Join("", footLines);
                            }

                            taskRegister = Comm.RegisterReceiptAsync<ParagonReceiptDTO>(paragon, externalId, null, token);
                        }
                        else
                        {
                            RegisterReceiptPrintContextDTO printSetUp = new RegisterReceiptPrintContextDTO();
                            var email = bill.EKasaData?.email;
                            if (!string.IsNullOrEmpty(email) && Config.IsEmailSetup)
                            {
                                printSetUp.PrinterName = PrinterType.Email;
                                printSetUp.Options = new EmailOptionsDTO() { To = email, RecipientDisplayName = null};
                                printSetUp.Options.OpenDrawer = openDrawer;
                            }
                            else
                            {
                                printSetUp.Options = new PrintingOptionsDTO() { OpenDrawer = openDrawer };
                            }
                            CashRegisterReceiptDTO cashRegisterData = new CashRegisterReceiptDTO()
                            {
                                CashRegisterCode = Config.EKasaRegisterCode,
                                Items = itemList,
                                RoundingAmount = bill?.RoundingTotal?.PaymentValue ?? 0
                            };
                            if (payments != null)
                            {
                                cashRegisterData.Payments = payments;
                            }

                            if (headerLines.Count > 0)
                            {
                                cashRegisterData.HeaderText = "\r\n" + string.Join("", headerLines);
                            }
                            if (footLines.Count > 0)
                            {
                                cashRegisterData.FooterText = string.Join("", footLines);
                            }

                            taskRegister = Comm.RegisterReceiptAsync<CashRegisterReceiptDTO>(cashRegisterData, externalId, printSetUp, token);
                        }
                    }
                    catch (ApiException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        GlobalSarah.HandleException(ex, false, PortosResources.PortosPrintBillFailed);
                        throw;
                    }
                }
            }
            // Set when waiting for the result throws, or when a completed result is unsuccessful
            // and carries no error object; then the stored document is looked up by the bill's
            // Guid.
            bool lookUpStoredDocument = false;
            try
            {
                if (isNonFiscal)
                {
                    taskCopy?.GetAwaiter().GetResult();
                }
                else
                {
                    // Blocks until the registration finishes. jeUspesnaRegistracia has three
                    // states: true, false, or null when no result or flag came back.
                    regResult = taskRegister?.GetAwaiter().GetResult()?.Response;

                    jeUspesnaRegistracia = regResult?.IsSuccessful;

                    if (taskRegister?.IsCompleted == true)
                    {
                        docId = regResult?.Response?.Data?.Id;
                        docOKP = regResult?.Request?.Data?.OKP;

                        if (jeUspesnaRegistracia != true)
                        {
                            if (regResult?.Error == null)
                            {
                                lookUpStoredDocument = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred when there is one; the outcome starts
                // as Error and may be softened by the lookup below.
                lookUpStoredDocument = true;
                resultMessage = ex.Message;
                if(ex.InnerException != null)
                { 
                    resultMessage = ex.InnerException.Message;
                }
                eventType = TraceEventType.Error;
                GlobalSarah.HandleException(ex, false, resultMessage);
            }
            if (lookUpStoredDocument && !isNonFiscal)
            {
                if (string.IsNullOrEmpty(docId) || jeUspesnaRegistracia != true)
                {
                    // The lookup replaces the result when it finds the document, and an Error
                    // becomes a Warning unless the stored result is explicitly unsuccessful.
                    // LowGetDocumentInfo lets an ApiException escape, which ends SendBill.
                    RegisterReceiptResultDTO last = LowGetDocumentInfo(bill.Guid);
                    if (last != null)
                    {
                        regResult = last;
                        jeUspesnaRegistracia = regResult.IsSuccessful;
                        docId = regResult?.Response?.Data?.Id;
                        docOKP = regResult?.Request?.Data?.OKP;
                        if (jeUspesnaRegistracia != false && eventType == TraceEventType.Error)
                        {
                            eventType = TraceEventType.Warning;
                        }
                    }
                }
            }
            // A service error sets the message to "text. code" and the level to Warning if the
            // registration still succeeded, or Error otherwise. The text falls back to the caught
            // message, then to a not-registered or unknown-error text.
            if (regResult?.Error != null)
            {
                string error = regResult?.Error?.Message ?? resultMessage;
                if (string.IsNullOrEmpty(error))
                {
                    error = string.IsNullOrEmpty(docId) ? Resources.EKasa_DocumentNotRegistered : Resources.UnknownError;
                }
                int errorCode = regResult?.Error?.Code ?? 0;
                eventType = jeUspesnaRegistracia == true ? TraceEventType.Warning : TraceEventType.Error;
                resultMessage = $"{error}. {errorCode}";
                GlobalSarah.HandleException(new MessageException(resultMessage), false, error);
            }

            OnShowProgress(97);
            // The number and date are taken when success is true or unknown; an unknown outcome at
            // Information level is raised to a not-sent Warning.
            if (!isNonFiscal && jeUspesnaRegistracia != false && regResult != null)
            {
                bill.NewBillNo = (int)(regResult.Request?.Data?.ReceiptNumber ?? 0);
                bill.NewBillSaleDate = regResult?.Response?.ProcessDate ?? DateTime.Now;
                if (eventType == TraceEventType.Information && jeUspesnaRegistracia == null)
                {
                    eventType = TraceEventType.Warning;
                    resultMessage = Resources.EKasa_DocumentNotSent;
                }
            }

            returnResult = new Answer()
            {
                BillNo = bill.NewBillNo,
                Message = resultMessage,
                Command = Command.PrintBill,
                DeviceIsReady = true,
                EventType = eventType,
                EventTypeApp = eventType,
                ServerIsOn = true,
                Time = bill.NewBillSaleDate
            };

            // The document id and OKP are stored back on the bill's eKasa data, with an error flag
            // of 1 when the outcome is Error.
            if (docId != null || docOKP != null)
            {
                bill.EKasaData = (bill.EKasaData ?? EKasaData.Empty).With(docId, docOKP, resultMessage, eventType == TraceEventType.Error ? 1 : 0);
            }
            // A warning parked by TestDevice replaces an Information answer once and is then
            // cleared.
            if (returnResult.EventType == TraceEventType.Information && infoOdpoved != null)
            {
                returnResult.EventType = infoOdpoved.EventType;
                returnResult.EventTypeApp = returnResult.EventType;
                returnResult.Message = infoOdpoved.Message;
                infoOdpoved = null;
            }

            if (bill.ReturnedAnswerCollection == null)
            {
                bill.ReturnedAnswerCollection = new AnswerCollection();
            }

            bill.ReturnedAnswerCollection.Add(returnResult);
            // Copies are printed only after a fiscal Information or Warning outcome: CountOfCopies
            // of them, or AutoInvoicePaperCopy for invoices when none were requested. CopyLastBill
            // throws on failure after the answer has already been added.
            if (!isNonFiscal)
            {
                if (returnResult.EventType == TraceEventType.Information || returnResult.EventType == TraceEventType.Warning)
                {
                    var count = bill.CountOfCopies ?? 0;

                    if (count < 1)
                    {
                        if (bill.BillType == BillType.Invoice && config.AutoInvoicePaperCopy > 0)
                        {
                            count = config.AutoInvoicePaperCopy;
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        CopyLastBill();
                    }
                }
            }

            GlobalSarah.LogStat(bill);
            return true;
        }

        /// <summary>
        /// Warning from TestDevice that waits for the next SendBill answer; only the most recent
        /// one is kept.
        /// </summary>
        Answer? infoOdpoved { get; set; }

        /// <summary>
        /// A QR barcode becomes a QR token, and any other barcode type except None becomes a
        /// Code128 token of height 60 with no readable text. Everything else becomes a left-aligned
        /// text token, and empty text is replaced by a space so the line still prints.
        /// </summary>
        string FormatToPortos(TextItem item)
        {
            if (item.BarCode != null)
            {
                if (item.BarCode.CodeType == BarCodeType.QR_Code)
                {
                    return TextToken.CreateQr(item.BarCode.Code).ToString();
                }
                else if (item.BarCode.CodeType != BarCodeType.None)
                {
                    return TextToken.CreateBarcode(item.BarCode.Code, BarcodeType.Code128, HriPosition.None, 60, BarcodeElementWidth.Semithin).ToString();
                }
            }
            return TextToken.Create(string.IsNullOrEmpty(item.Text) ? " " : item.Text, FormatToPortosFont(item.TextFontAtt), TextAlignment.Left).ToString();
        }

        string FormatToPortos(string text, FontAttribute font)
        {
            return TextToken.Create(text, FormatToPortosFont(font), TextAlignment.Left).ToString();
        }
        /// <summary>
        /// A FontAttDefNo of 0 means no formatting whatever the flags say; otherwise each flag is
        /// OR-ed in, so Bold plus DoubleHeight gives Bold | DoubleHeight.
        /// </summary>
        TextFormats FormatToPortosFont(FontAttribute font)
        {
            if (font.FontAttDefNo == 0) {
                return TextFormats.None;
            }

            TextFormats result = TextFormats.None;
            if (font.Bold) { 
                 result |= TextFormats.Bold;
            }
            if (font.DoubleWidth)
            {
                result |= TextFormats.DoubleWidth;
            }
            if (font.DoubleHeight)
            {
                result |= TextFormats.DoubleHeight;
            }
            if (font.Underline)
            {
                result |= TextFormats.Underlined;
            }
            if (font.Inverted)
            {
                result |= TextFormats.Inverted;
            }
            return result;
        }

        /// <summary>
        /// Renders one bill item with fiscal-mode settings into printable token lines. It writes a
        /// default "-" separator into the item itself when a separator is requested, and an
        /// otherwise empty EmptyLine item with that separator becomes a dash line.
        /// </summary>
        List<string> FormatTextItem(BillItem item, Bill bill)
        {
            bool isFiscalMode = true;
            List<string> result = new List<string>();
            if (item.SeparateItemFromNextItem && string.IsNullOrEmpty(item.SeparatorChar))
            { 
               item.SeparatorChar = "-";
            }
            List<BillItem> itemList = new List<BillItem>() { item };
            var texts = Bill.ToStringList(itemList, new PortosEKasaBillFormatSettings(Config,isFiscalMode, bill.TotalInfo), null);

            foreach (TextItem itemText in texts)
            {
                MessageType messageType = MessageType.Text;
                if (item.SeparatorChar == "-" && item.ItemType == ItemType.EmptyLine &&
                    string.IsNullOrEmpty(item.Name) &&
                    string.IsNullOrEmpty(item.Code) &&
                    string.IsNullOrEmpty(item.TextUnderItem))
                {
                    messageType = MessageType.DashLine;
                }
                var textLines = FormatTextLines(isFiscalMode, messageType, itemText.Text, true, itemText.TextFontAtt);
                if (textLines != null && textLines.Count> 0) {
                    result.AddRange(textLines);
                }
            }

            return result;
        }
            
        List<string> FormatTextLines(bool isFiscalMode,MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa)
        {
            // The line length depends on the font and on the configured lengths for fonts A and B.
            int lineLength = FontAttribute.GetLineLength(fa, config.FontALineLength, config.FontBLineLength, config.DisableFormating);
            // Dash, dot and empty lines replace the given text with one full line of their
            // character.
            if (messageType == MessageType.DashLine || messageType == MessageType.DotLine || messageType == MessageType.EmptyLine)
            {
                if (messageType == MessageType.DashLine)
                {
                    textToPrint = ToolsLocal.PadLeft("", lineLength, "-");
                }
                else if (messageType == MessageType.DotLine)
                {
                    textToPrint = ToolsLocal.PadLeft("", lineLength, ".");
                }
                else if (messageType == MessageType.EmptyLine)
                {
                    textToPrint = ToolsLocal.PadLeft("", lineLength, " ");
                }
            }

            // Null comes back only for blank text when printIfEmpty is false; callers then add
            // nothing.
            if (string.IsNullOrEmpty(textToPrint.TrimOrDefault()) && !printIfEmpty)
            {
                return null;
            }

            List<string> result = new List<string>();

            if (textToPrint.TrimOrDefault() == null)
            {
                result.Add(" ");
                return result;
            }

            // Each line is cut into chunks of lineLength characters, and each chunk becomes a
            // token. Only the last piece is trimmed, and a blank line is added as a raw " " rather
            // than as a token. Example: with length 42, a 100-character line gives 42, 42 and 16
            // characters.
            string[] lines = textToPrint.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            foreach (var line0 in lines)
            {
                var line = line0;
                bool isEmptyLine = false;
                while (true)
                {
                    if (string.IsNullOrEmpty(line.Trim()))
                    {
                        result.Add(" ");
                        isEmptyLine = true;
                        break;
                    }
                    if (line.Length <= lineLength)
                    {
                        break;
                    }
                    result.Add(FormatToPortos(line.Substring(0, lineLength), fa));
                    line = line.Substring(lineLength);
                }
                if (!isEmptyLine)
                {
                    result.Add(FormatToPortos(line.Trim(), fa));
                }
            }
            return result;
        }
        /// <summary>
        /// Same splitting as FormatTextLines, but the result is returned as one CRLF-joined string.
        /// Empty text with printIfEmpty off gives an empty string, and the last piece is not
        /// trimmed.
        /// </summary>
        string FormatText(bool isFiscalMode, MessageType messageType, string textToPrint, bool printIfEmpty, FontAttribute fa)
        {
            int lineLength = FontAttribute.GetLineLength(fa, config.FontALineLength, config.FontBLineLength, config.DisableFormating);
            if (messageType == MessageType.DashLine || messageType == MessageType.DotLine || messageType == MessageType.EmptyLine)
            {
                if (messageType == MessageType.DashLine)
                {
                    textToPrint = ToolsLocal.PadLeft("", lineLength, "-");
                }
                else if (messageType == MessageType.DotLine)
                {
                    textToPrint = ToolsLocal.PadLeft("", lineLength, ".");
                }
                else if (messageType == MessageType.EmptyLine)
                {
                    textToPrint = ToolsLocal.PadLeft("", lineLength, " ");
                }
            }
            
            if (string.IsNullOrEmpty(textToPrint.TrimOrDefault()) && !printIfEmpty)
            {
                return string.Empty;
            }

            List<string> result = new List<string>();
            string[] lines = textToPrint.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            foreach (var line0 in lines)
            {
                var line = line0;
                bool isEmptyLine = false;
                while (true) { 
                    if (string.IsNullOrEmpty(line.Trim()))
                    {
                        result.Add(" ");
                        isEmptyLine = true;
                        break;
                    }
                    if (line.Length <= lineLength)
                    {
                        break;
                    }
                    result.Add(FormatToPortos(line.Substring(0, lineLength), fa));
                    line = line.Substring(lineLength);
                }
                if (!isEmptyLine)
                {
                    result.Add(FormatToPortos(line, fa));
                }
            }
            return string.Join("\r\n", result);
        }

        enum MessageType
        {
            DashLine = 0,
            DotLine = 1,
            EmptyLine = 2,
            Text = 3
        }

        #region IFiscalPrinter
        /// <summary>
        /// The report, time and export operations in this region all throw a MessageException with
        /// a not-supported text.
        /// </summary>
        public bool XReport()
        {
            throw ThrowEx(PortosResources.PortosNotSupportXReport);
        }
        public DayReportInfo DayReport()
        {
            throw ThrowEx(PortosResources.PortosNotSupportDayReport);
        }
        public MonthReportInfo MonthReport()
        {
            throw ThrowEx(PortosResources.PortosNotSupportMonthReport);
        }

        /// <summary>
        /// True only for the Ready state.
        /// </summary>
        public bool TestPrinter()
        {
            PrinterStatusDTO state = LowGetPrinterStatus();
            if (state.State == PrinterStatus.Ready)
                return true;
            return false;
        }

        /// <summary>
        /// When the printer is ready, prints a non-fiscal test bill through SendBill: one item with
        /// accented characters and footer lines labeled with their widths of 42 and 56.
        /// </summary>
        public bool TestPrinterText()
        {
            PrinterStatusDTO state = LowGetPrinterStatus();
            if (state.State == PrinterStatus.Ready)
            {
                var bill = new Bill() { NonFiscal = true };
                bill.AddItem("Test položka: ľščťžýáíéäúô = lsctzyaieauo", 2.46m, 3.05m, 2, new Dph(0));

                bill.FooterLines = new List<TextItem>()
                {
                    new TextItem("\n",null),
                    new TextItem("42 znakov:"+ "riadok 20        30        4042",null),
                   new TextItem("\n",null),
                    new TextItem("56 znakov:"+ "riadok 20        30        40        50    56",null),
                   new TextItem("\n",null)
                };
                return SendBill(bill);
            }
            else
            {
                return (state.State == PrinterStatus.Ready);
            }
        }

        /// <summary>
        /// Returns 0 when no data or no number comes back, and throws for a negative number. Any
        /// failure other than an ApiException is wrapped into PortosLastBillNoFailed.
        /// </summary>
        public int GetLastBillNo()
        {
            try
            {
                ReceiptIdDTO resultData = null;
                using (var cts = _ctsm.GetNew())
                {
                    resultData = Comm.GetLastReceiptNumberFromStorageAsync(Config.EKasaRegisterCode, cts.Token).GetAwaiter().GetResult().Response;
                    cts.Cancel();
                }
                if (resultData == null || resultData.ReceiptNumber == null)
                {
                    return 0;
                }

                var result = resultData.ReceiptNumber;
                if (result >= 0)
                {
                    return result;
                }

                throw ThrowEx(PortosResources.PortosLastBillNoFailed);
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw ThrowEx(PortosResources.PortosLastBillNoFailed, ex);
            }
        }
        /// <summary>
        /// Builds the exception but does not throw it, so callers write throw ThrowEx. The inner
        /// exception's message, or else the outer one, goes in front. Example: "Timeout" with msg
        /// "Copy failed" gives "Timeout Copy failed", with the original exception attached.
        /// </summary>
        MessageException ThrowEx(string msg,Exception? ex = null)
        {
            if (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.InnerException?.Message))
                {
                    return new MessageException(string.Format("{0} {1}", ex.InnerException?.Message, msg), ex);
                }
                if (!string.IsNullOrEmpty(ex?.Message))
                {
                    return new MessageException(string.Format("{0} {1}", ex?.Message, msg), ex);
                }
            }
            return new MessageException(msg, ex);
        }
        /// <summary>
        /// Always false: the drawer state is never read from the device.
        /// </summary>
        public bool IsDrawerOpened()
        {
            return false;
        }
        /// <summary>
        /// Reads the last stored receipt number, then prints a copy of that number with no year or
        /// month given. Returns false when there is no number, and otherwise the service's Printed
        /// flag.
        /// </summary>
        public bool CopyLastBill()
        {
            try
            {
                ReceiptIdDTO? resultData = null;
                using (var cts = _ctsm.GetNew())
                {
                    resultData = Comm.GetLastReceiptNumberFromStorageAsync(Config.EKasaRegisterCode, cts.Token).GetAwaiter().GetResult().Response;
                    cts.Cancel();
                }
                if (resultData == null || resultData.ReceiptNumber == null)
                {
                    return false;
                }

                var result = resultData.ReceiptNumber;

                if (result >= 0)
                {
                    PrintCopyResultDTO? resultDoc = null;
                    using (var cts = _ctsm.GetNew())
                    {
                        resultDoc = Comm.PrintReceiptCopyAsync(Config.EKasaRegisterCode, null, null, result, null, null, cts.Token).GetAwaiter().GetResult().Response;
                        cts.Cancel();
                    }

                    return resultDoc?.Printed ?? false;
                }
                throw ThrowEx(PortosResources.PortosLastBillNoFailed);
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ThrowEx(PortosResources.PortosCopyLastBillFailed, ex);
            }
        }
        /// <summary>
        /// The document type is ignored; the copy is chosen by the year and month of the date plus
        /// the bill number.
        /// </summary>
        public bool PrintCopyDocument(DocumentType documentType, DateTime date, int billNo)
        {
            try
            {
                PrintCopyResultDTO? resultData = null;
                using (var cts = _ctsm.GetNew())
                {
                    resultData = Comm.PrintReceiptCopyAsync(Config.EKasaRegisterCode, date.Year, date.Month, billNo, null, null, cts.Token).GetAwaiter().GetResult().Response;
                    cts.Cancel();
                }
                return resultData?.Printed ?? false;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ThrowEx(PortosResources.PortosCopyBillFailed, ex);
            }
        }
        public bool SetTime(DateTime dateTime)
        {
            throw ThrowEx(PortosResources.PortosNotSupportSetTime);
        }

        public bool CopyLastDayReport()
        {
            throw ThrowEx(PortosResources.PortosNotSupportDayReport);
        }
        public bool CopyLastMonthReport()
        {
            throw ThrowEx(PortosResources.PortosNotSupportMonthReport);
        }
        /// <summary>
        /// Registers a deposit with no external id, and its text goes into the header in bold,
        /// double height. Success needs IsSuccessful and a positive receipt number. The error
        /// thrown otherwise, carrying the service message and code or −999, is caught below and
        /// wrapped again with PortosCashInFailed.
        /// </summary>
        public CommandReturnInfo CashIn(decimal val, string text, MediumOfPayment? mop)
        {
            CommandReturnInfo result = new CommandReturnInfo();
            try
            {
                DepositReceiptDTO cashData = new DepositReceiptDTO()
                {
                    CashRegisterCode = Config.EKasaRegisterCode,
                    Amount = val,
                    HeaderText = $"{Environment.NewLine}{FormatToPortos(text, new FontAttribute() { DoubleHeight=true, Bold = true })}{Environment.NewLine}"                    
                };
                RegisterReceiptResultDTO? resultData = null;
                using (var cts = _ctsm.GetNew())
                {
                    resultData = Comm.RegisterReceiptAsync<DepositReceiptDTO>(cashData, null, null, cts.Token).GetAwaiter().GetResult().Response;
                    cts.Cancel();
                }
                if (resultData?.IsSuccessful == true)
                { 
                    if ((resultData?.Request?.Data?.ReceiptNumber ?? 0)> 0)
                    {
                        result.DocumentNo = (int)(resultData?.Request?.Data?.ReceiptNumber ?? 0);
                        result.DocumentDate = (resultData?.Request?.Data?.IssueDate).ToDateTime(DateTime.Now);
                        result.EKasaData = new EKasaData(EKasaSaleMode.ParagonFolled, null, resultData?.Response?.Data?.Id, resultData?.Request?.Data?.OKP);
                        return result;
                    }
                }
                throw ThrowEx(string.Format(PortosResources.PortosEKasaError, resultData?.Error?.Message ?? PortosResources.PortosCashInFailed, resultData?.Error?.Code ?? -999));
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ThrowEx(PortosResources.PortosCashInFailed, ex);
            }
        }
        /// <summary>
        /// Mirror of CashIn for a withdrawal, with the same success rule and error wrapping.
        /// </summary>
        public CommandReturnInfo CashOut(decimal val, string text, MediumOfPayment? mop)
        {
            CommandReturnInfo result = new CommandReturnInfo();
            try
            {
                WithdrawReceiptDTO cashData = new WithdrawReceiptDTO()
                {
                    CashRegisterCode = Config.EKasaRegisterCode,
                    Amount = val,
                    HeaderText = $"{Environment.NewLine}{FormatToPortos(text, new FontAttribute() { DoubleHeight = true, Bold = true })}{Environment.NewLine}"
                };
                RegisterReceiptResultDTO? resultData = null;
                using (var cts = _ctsm.GetNew())
                {
                    resultData = Comm.RegisterReceiptAsync<WithdrawReceiptDTO>(cashData, null, null, cts.Token).GetAwaiter().GetResult().Response;
                    cts.Cancel();
                }
                if (resultData?.IsSuccessful == true)
                {
                    if ((resultData?.Request?.Data?.ReceiptNumber ?? 0) > 0)
                    {
                        result.DocumentNo = (int)(resultData?.Request?.Data?.ReceiptNumber ?? 0);
                        result.DocumentDate = (resultData?.Request?.Data?.IssueDate).ToDateTime(DateTime.Now);
                        result.EKasaData = new EKasaData(EKasaSaleMode.ParagonFolled, null, resultData?.Response?.Data?.Id, resultData?.Request?.Data?.OKP);
                        return result;
                    }
                }
                throw ThrowEx(string.Format(PortosResources.PortosEKasaError, resultData?.Error?.Message ?? PortosResources.PortosCashOutFailed, resultData?.Error?.Code ?? -999));
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ThrowEx(PortosResources.PortosCashOutFailed, ex);
            }
        }
         /// <summary>
         /// Unlike TestDevice, this truncates to a whole percentage, so 2.50 % free is reported as
         /// 2. The text memory is always reported as 100, and no startup wait is done here.
         /// </summary>
         public JournalStateInfo GetJournalMemoryState()
        {
            JournalStateInfo result = new JournalStateInfo();
            var storage = LowGetStorageInfo();
            int fiscMemoryUnused = (int)(((decimal)(storage.Capacity.Total - storage.Capacity.Used) / (decimal)storage.Capacity.Total) * 100);
            result.TextMemoryState = 100;
            result.BinaryMemoryState = fiscMemoryUnused;
            result.Message = string.Format(PortosResources.PortosChduFreeMemory, fiscMemoryUnused);
            return result;
        }

        /// <summary>
        /// An ApiException passes through unchanged. Any other failure is replaced by a generic
        /// read error without the original attached; details are logged only in debug mode.
        /// </summary>
        StorageInfoDTO LowGetStorageInfo()
        {
            try
            {
                return LowGetStorageInfoCore();
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (GlobalSarah.IsDebugMode)
                {
                    GlobalSarah.HandleException(ex, false);
                }
                throw ThrowEx(PortosResources.PortosChduReadFailed);
            }
        }

        StorageInfoDTO LowGetStorageInfoCore()
        {
            using (var cts = _ctsm.GetNew())
            {
                var result = Comm.GetStorageInfoAsync(cts.Token).GetAwaiter().GetResult();
                cts.Cancel();
                return result.Response;
            }
        }

        /// <summary>
        /// Without a configured value, the wait lasts up to 120 s with a 5 s pause between probes.
        /// </summary>
        TimeSpan ServiceStartupMaxWait => TimeSpan.FromSeconds(Config?.StartupWaitMaxSeconds ?? 120);
        TimeSpan ServiceStartupProbeInterval => TimeSpan.FromSeconds(Config?.StartupProbeIntervalSeconds ?? 5);

        /// <summary>
        /// Like LowGetStorageInfo, but tolerates the service still starting up: while it reports
        /// that license verification is in progress or cannot be reached yet, it keeps polling up
        /// to <see cref="ServiceStartupMaxWait"/>. Only failures that persist past the timeout
        /// (or other, non-retriable ones) are surfaced.
        /// </summary>
        StorageInfoDTO LowGetStorageInfoWaitForStartup()
        {
            var sw = Stopwatch.StartNew();
            bool waitLogged = false;

            while (true)
            {
                // The deadline is checked before each attempt, and only attempts started within it
                // have their startup errors caught. With the defaults, probes run at about 0, 5,
                // 10 s and so on. The first attempt started after 120 s has its failure surfaced:
                // an ApiException as is, anything else as the generic read error.
                bool withinDeadline = sw.Elapsed < ServiceStartupMaxWait;
                StorageInfoDTO? result = null;
                try
                {
                    result = LowGetStorageInfoCore();
                }
                catch (ApiException ex) when (withinDeadline && ex.IsLicenseVerificationInProgress)
                {
                    // Service is still verifying its license.
                    LogStartupWait(ref waitLogged, $"{ex.Problem?.Title ?? ex.Message} (code={ex.CodeNumber})");
                }
                catch (HttpRequestException ex) when (withinDeadline && !ex.StatusCode.HasValue)
                {
                    // Couldn't even reach the local service → it is most likely still booting.
                    LogStartupWait(ref waitLogged, PortosResources.PortosStartupWaitNoConnection);
                }
                catch (ApiException)
                {
                    // Service answered but the issue isn't the expected startup one.
                    throw;
                }
                catch (Exception ex)
                {
                    if (GlobalSarah.IsDebugMode)
                    {
                        GlobalSarah.HandleException(ex, false);
                    }
                    throw ThrowEx(PortosResources.PortosChduReadFailed);
                }

                // The ready message is logged only if a wait notice was logged earlier, so a quick
                // start leaves no trace.
                if (result != null)
                {
                    if (waitLogged)
                    {
                        GlobalSarah.ServerManager.LogAction(string.Format(PortosResources.PortosStartupReady, sw.Elapsed.TotalSeconds));
                    }
                    return result;
                }

                if (!withinDeadline)
                {
                    // Waited for the whole grace period and the service still wasn't ready.
                    throw ThrowEx(PortosResources.PortosChduReadFailed);
                }

                // A null response within the deadline is treated like a startup error: it is noted
                // once and probed again after the pause.
                LogStartupWait(ref waitLogged, PortosResources.PortosStartupWaitNoResponse);

                using var cts = _ctsm.GetNew();
                Task.Delay(ServiceStartupProbeInterval, cts.Token).GetAwaiter().GetResult();
                cts.Cancel();
            }
        }

        /// <summary>
        /// Logs the "service not ready yet" notice only once per startup wait, so the journal
        /// isn't flooded by repeated probe attempts (one line now, one line once it's ready).
        /// </summary>
        void LogStartupWait(ref bool waitLogged, string reason)
        {
            if (waitLogged)
            {
                return;
            }

            // The flag belongs to the caller's local variable, so the once-only rule holds per
            // call of LowGetStorageInfoWaitForStartup, and only the first reason is ever written.
            waitLogged = true;
            GlobalSarah.ServerManager.LogAction(string.Format(
                PortosResources.PortosStartupWaiting, reason,
                ServiceStartupProbeInterval.TotalSeconds, ServiceStartupMaxWait.TotalSeconds));
        }

        /// <summary>
        /// Returns null on any failure other than an ApiException and logs the id with the error
        /// text, so SendBill keeps its own outcome. An ApiException still propagates.
        /// </summary>
        RegisterReceiptResultDTO? LowGetDocumentInfo(string externalID)
        {
            try
            {
                using (var cts = _ctsm.GetNew())
                {
                    var result = Comm.GetReceiptDetailsByExternalIdAsync(Config.EKasaRegisterCode, externalID, cts.Token).GetAwaiter().GetResult();
                    cts.Cancel();
                    return result.Response;
                }
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (GlobalSarah.IsDebugMode)
                {
                    GlobalSarah.HandleException(ex, false);
                }
                GlobalSarah.ServerManager.LogAction("Nenasiel sa doklad podla ID " + externalID + ": " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// A null response leads TestDevice to its not-found error; a failure other than an
        /// ApiException becomes the certificate read error.
        /// </summary>
        CertificateInfoDTO? LowGetCertificateInfo()
        {
            try
            {              
                using (var cts = _ctsm.GetNew())
                {
                    var result = Comm.GetLatestCertificateAsync(Config.EKasaRegisterCode, cts.Token).GetAwaiter().GetResult();
                    cts.Cancel();
                    return result.Response;
                }
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (GlobalSarah.IsDebugMode)
                {
                    GlobalSarah.HandleException(ex, false);
                }
                throw ThrowEx(PortosResources.PortosCertReadFailed);
            }
        }

        /// <summary>
        /// Failures other than an ApiException become the unknown printer state error, and the
        /// details are logged only in debug mode.
        /// </summary>
        PrinterStatusDTO LowGetPrinterStatus()
        {
            try
            {

                using (var cts = _ctsm.GetNew())
                {
                    var result = Comm.GetPrinterStatusAsync(cts.Token).GetAwaiter().GetResult();
                    cts.Cancel();
                    return result.Response;
                }
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (GlobalSarah.IsDebugMode)
                {
                    GlobalSarah.HandleException(ex, false);
                }
                throw ThrowEx(PortosResources.PortosPrinterUnknownState);
            }
        }
        public void ExportJournalToExternDevice()
        {
            throw ThrowEx(PortosResources.PortosNotSupportExport);
        }
        public void PrintIntervalReport(IntervalReport report)
        {
            throw ThrowEx(PortosResources.PortosNotSupportMonthReport);
        }
        public void AffirmCurrentInspectionRequest()
        {
            throw ThrowEx(PortosResources.PortosNotSupportInspection);
        }
        #endregion

        /// <summary>
        /// Rounds half away from zero: 2.345 becomes 2.35 and −2.345 becomes −2.35, where banker's
        /// rounding would give 2.34.
        /// </summary>
        decimal Round(decimal number, int decimals)
        {
            return RoundNumber(number, decimals);
        }

        decimal RoundNumber(decimal number, int decimals)
        {
            return Math.Round(number, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The display methods only forward to the external devices listed in
        /// Config.ExternDisplayCodes; nothing is sent to the register itself.
        /// </summary>
        public void DisplayRunDemo()
        {
            GlobalSarah.DoOnExternalDevice(c => c.DisplayRunDemo(), Config.ExternDisplayCodes);
        }

        public void DisplayText(int position, string text)
        {
            GlobalSarah.DoOnExternalDevice(c => c.DisplayText(position,text), Config.ExternDisplayCodes);
        }

        public void DisplayClear()
        {
            GlobalSarah.DoOnExternalDevice(c=>c.DisplayClear(), Config.ExternDisplayCodes);
        }

        public void DisplayData(DisplayData data)
        {
            if (data == null) return;
            GlobalSarah.DoOnExternalDevice(c => c.DisplayData(data), Config.ExternDisplayCodes);
        }

        /// <summary>
        /// Counts the queued receipt requests for the register code. Any failure gives 0, so 0 can
        /// mean an empty queue or a failed request.
        /// </summary>
        public int GetUnprocessedRequestsCount()
        {
            try
            {
                using (var cts = _ctsm.GetNew())
                {
                    var result = Comm.GetUnprocessedQueueItemsCountAsync(RegistrationType.Receipt, null, null, Config.EKasaRegisterCode, null, null, null, null, null, cts.Token).GetAwaiter().GetResult();
                    cts.Cancel();
                    return result.Response;
                }
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Builds a GPS, street or other location; missing text fields become empty strings, and
        /// the registration number is converted to a long. Success needs IsSuccessful to be true or
        /// absent and a process date. DocumentNo is always 1, and an unknown type throws and is
        /// then wrapped again.
        /// </summary>
        public CommandReturnInfo EKasaRegisterLocation(EKasaLocation ekasaLocation)
        {
            CommandReturnInfo result = new CommandReturnInfo();
            try
            {
                CashRegisterLocationBaseDTO location;
                switch (ekasaLocation.Type)
                {
                    case EKasaLocationType.GpsLocation:
                        {
                            GeoCoordinatesDTO a = new() { Longitude = ekasaLocation.Longitude, Latitude = ekasaLocation.Latitude };
                            location = new CashRegisterGpsLocationDTO() { Location = a };
                        }
                        break;
                    case EKasaLocationType.StreetLocation:
                        {
                            PhysicalAddressDTO a = new() { StreetName = ekasaLocation.StreetName ?? "", Municipality = ekasaLocation.Municipality ?? "", BuildingNumber = ekasaLocation.BuildingNumber ?? "", PostalCode = ekasaLocation.PostalCode ?? "", PropertyRegistrationNumber = ekasaLocation?.PropertyRegNumber?.ToLong() };
                            location = new CashRegisterPhysicalAddressLocationDTO() { Location = a };
                        }
                        break;
                    case EKasaLocationType.OtherLocation:
                        {
                            OtherLocationDTO a = new() { Value = ekasaLocation.Description ?? "" };
                            location = new CashRegisterOtherLocationDTO() { Location = a };
                        }
                        break;
                    default:
                        throw ThrowEx(string.Format(PortosResources.PortosUnknownLocationType, ekasaLocation.Type));
                }
                location.CashRegisterCode = Config.EKasaRegisterCode;
                RegisterLocationResultDTO? resultData = null;
                using (var cts = _ctsm.GetNew())
                {
                    string externalId = Guid.NewGuid().ToString();
                    resultData = Comm.RegisterLocationAsync(location, externalId, cts.Token).GetAwaiter().GetResult().Response;
                    cts.Cancel();
                }
                if ((resultData?.IsSuccessful ?? true) && resultData?.Response?.ProcessDate != null)
                {
                    result.DocumentDate = resultData?.Response?.ProcessDate.ToDateTime(DateTime.Now);
                    result.DocumentNo = 1;
                    GlobalSarah.ServerManager.LogAction(string.Format(PortosResources.PortosLocationRegistered, ekasaLocation));
                    return result;
                }
                throw ThrowEx(string.Format(PortosResources.PortosEKasaError, resultData?.Error?.Message ?? PortosResources.PortosLocationFailed, resultData?.Error?.Code ?? -999));

            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw ThrowEx(PortosResources.PortosLocationFailed, ex);
            }
        }

        /// <summary>
        /// Always false: test mode is never reported.
        /// </summary>
        public bool GetTestModeState()
        {
            return false;
        }

        public void DisplayBill(Bill? data, DisplayOperation operation)
        {
            GlobalSarah.DoOnExternalDevice(c => c.DisplayBill(data, operation), Config.ExternDisplayCodes);
        }

        public void DisplayHtml(string htmlData)
        {
            GlobalSarah.DoOnExternalDevice(c => c.DisplayHtml(htmlData), Config.ExternDisplayCodes);
        }
    }
}
