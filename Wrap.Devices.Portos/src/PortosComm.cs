using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Wrap.Devices.Portos.Models;

namespace Wrap.Devices.Portos;

/// <summary>
/// Komunikacijska komponenta za delo z Portos računalniško blagajno.
/// Omogoča fiskalizacijo računov, upravljanje blagajne, tisk, servisne operacije in upravljanje s QR plačili.
/// Vse operacije se posredujejo na <see cref="PortosApi"/>.
/// </summary>
#pragma warning disable CS0618 // Type or member is obsolete
internal class PortosComm : IDisposable
{
    private readonly PortosApi _api;

    /// <summary>
    /// Inicializira nov PortosComm z navedeno konfiguracijo.
    /// </summary>
    /// <param name="config">Konfiguracija za povezavo s Portos API.</param>
    /// <param name="retryPolicy">Opcijska začetna strategija ponovnih poskusov. Lahko se spremeni prek <see cref="RetryPolicy"/>.</param>
    public PortosComm(ConfigPortos config, RetryPolicy? retryPolicy = null)
    {
        // The config and the optional retry policy are passed through unchanged, including a null
        // retryPolicy. Whatever default applies then is decided inside PortosApi. Nothing here
        // opens the connection, so construction and Open are separate steps.
        _api = new PortosApi(config, retryPolicy);
    }

    /// <summary>
    /// Pridobi osnovni API objekt.
    /// </summary>
    internal PortosApi Api => _api;

    /// <summary>
    /// Pridobi ali nastavi strategijo ponovnih poskusov API klicev.
    /// </summary>
    public RetryPolicy? RetryPolicy
    {
        // This class keeps no copy of the policy, so the value read here always reflects the
        // current setting on the shared instance, including changes made through Api.
        get => _api.RetryPolicy;
        // The new policy, or null, is stored on the shared PortosApi, so it applies to later calls
        // made through this wrapper and through Api alike.
        set => _api.RetryPolicy = value;
    }

    /// <summary>
    /// Pridobi indikacijo, ali je komponenta trenutno povezana s Portos API.
    /// </summary>
    public bool IsConnected => _api.IsConnected;

    /// <summary>
    /// Pridobi čas zadnje uspešne povezave s Portos API.
    /// </summary>
    public DateTime? LastSuccessfulConnection => _api.LastSuccessfulConnection;

    /// <summary>
    /// Asinhrono registrira račun na Portos fiskalni blagajni.
    /// </summary>
    /// <typeparam name="T">Tip zahtevka za registracijo računa.</typeparam>
    /// <param name="dataRequest">DTO objekt s podatki za registracijo računa.</param>
    /// <param name="externalId">Opcijski zunanji ID zahtevka.</param>
    /// <param name="printContext">Opcijski kontekst za tisk računa.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>PortosData container z rezultatom registracije.</returns>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterReceiptAsync<T>(T dataRequest, string? externalId = null, RegisterReceiptPrintContextDTO? printContext = null, CancellationToken cancellationToken = default)
        => _api.RegisterReceiptAsync(dataRequest, externalId, printContext, cancellationToken);

    /// <summary>
    /// Registrira gotovinski račun z opcijami za tisk.
    /// </summary>
    /// <param name="dataRequest">Podatki za registracijo gotovinskega računa</param>
    /// <param name="externalId">Zunanji ID zahtevka (opcijsko)</param>
    /// <param name="printerName">Tip tiskalnika za tisk (opcijsko)</param>
    /// <param name="printOptions">Dodatne nastavitve tiska (opcijsko)</param>
    /// <param name="cancellationToken">Token za preklic</param>
    /// <returns>Rezultat registracije</returns>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterCashRegisterReceiptAsync(CashRegisterReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterCashRegisterReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Registrira paragonski račun z opcijami za tisk.
    /// </summary>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterParagonReceiptAsync(ParagonReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterParagonReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Registrira račun za plačilo fakture z opcijami za tisk.
    /// </summary>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterInvoiceReceiptAsync(InvoiceReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterInvoiceReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Registrira paragon za plačilo fakture z opcijami za tisk.
    /// </summary>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterInvoiceParagonReceiptAsync(InvoiceParagonReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterInvoiceParagonReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Registrira neveljaven račun z opcijami za tisk.
    /// </summary>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterInvalidReceiptAsync(InvalidReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterInvalidReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Registrira polog gotovine z opcijami za tisk.
    /// </summary>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterDepositReceiptAsync(DepositReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterDepositReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Registrira dvig gotovine z opcijami za tisk.
    /// </summary>
    internal Task<PortosData<RegisterReceiptResultDTO>> RegisterWithdrawReceiptAsync(WithdrawReceiptDTO dataRequest, string? externalId = null, PrinterType? printerName = null, PrintOptionsBaseDTO? printOptions = null, CancellationToken cancellationToken = default)
        => _api.RegisterWithdrawReceiptAsync(dataRequest, externalId, printerName, printOptions, cancellationToken);

    /// <summary>
    /// Natisne kopijo fiskalnega računa na tiskalnik blagajne.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne.</param>
    /// <param name="year">Leto računa.</param>
    /// <param name="month">Mesec računa.</param>
    /// <param name="receiptNumber">Številka računa.</param>
    /// <param name="externalId">Zunanji ID zahtevka.</param>
    /// <param name="id">GUID zahtevka.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom tiska.
    /// </returns>
    internal Task<PortosData<PrintCopyResultDTO>> PrintReceiptCopyAsync(string cashRegisterCode, int? year = null, int? month = null, int? receiptNumber = null, string? externalId = null, Guid? id = null, CancellationToken cancellationToken = default)
        => _api.PrintReceiptCopyAsync(cashRegisterCode, year, month, receiptNumber, externalId, id, cancellationToken);

    /// <summary>
    /// Pridobi naslednjo zaporedno številko računa.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z naslednjo številko računa.
    /// </returns>
    internal Task<PortosData<NextReceiptNumberDTO>> GetNextReceiptNumberAsync(string cashRegisterCode, CancellationToken cancellationToken = default)
        => _api.GetNextReceiptNumberAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Pridobi podrobne informacije o računu po ID-ju.
    /// </summary>
    /// <param name="receiptId">ID računa.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s podrobnostmi računa.
    /// </returns>
    internal Task<PortosData<RequestDetailsDTO>> GetReceiptDetailsAsync(string receiptId, CancellationToken cancellationToken = default)
        => _api.GetReceiptDetailsAsync(receiptId, cancellationToken);

    /// <summary>
    /// Pridobi račun po kodi blagajne in zunanjem ID-ju.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne.</param>
    /// <param name="externalId">Zunanji ID računa.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s podrobnostmi računa.
    /// </returns>
    internal Task<PortosData<RegisterReceiptResultDTO>> GetReceiptDetailsByExternalIdAsync(string cashRegisterCode, string externalId, CancellationToken cancellationToken = default)
        => _api.GetReceiptDetailsByExternalIdAsync(cashRegisterCode, externalId, cancellationToken);

    /// <summary>
    /// Natisne prosto besedilo na tiskalniku blagajne.
    /// </summary>
    /// <param name="dataRequest">DTO objekt z besedilom in možnostmi tiska.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom tiska.
    /// </returns>
    internal Task<PortosData<PrintResultDTO>> PrintTextAsync(TextPrintContextDTO dataRequest, CancellationToken cancellationToken = default)
        => _api.PrintTextAsync(dataRequest, cancellationToken);

    /// <summary>
    /// Pridobi trenutno registrirano lokacijo blagajne.
    /// </summary>
    /// <param name="cashRegisterCode">Opcijska koda blagajne.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s seznamom registracij lokacije.
    /// </returns>
    internal Task<PortosData<List<RegisterLocationResultDTO>>> GetCurrentLocationAsync(string? cashRegisterCode = null, CancellationToken cancellationToken = default)
        => _api.GetCurrentLocationAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Registrira novo lokacijo blagajne.
    /// </summary>
    /// <param name="location">Podatki o lokaciji.</param>
    /// <param name="externalId">Opcijski zunanji ID zahtevka.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom registracije.
    /// </returns>
    internal Task<PortosData<RegisterLocationResultDTO>> RegisterLocationAsync(CashRegisterLocationBaseDTO location, string? externalId = null, CancellationToken cancellationToken = default)
        => _api.RegisterLocationAsync(location, externalId, cancellationToken);

    /// <summary>
    /// Nastavi GPS koordinate kot trenutno lokacijo.
    /// </summary>
    /// <param name="dataRequest">Podatki o GPS koordinatah.</param>
    /// <param name="externalId">Opcijski zunanji ID zahtevka.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom registracije.
    /// </returns>
    internal Task<PortosData<RegisterLocationResultDTO>> SetGpsLocationAsync(CashRegisterGpsLocationDTO dataRequest, string? externalId = null, CancellationToken cancellationToken = default)
        => _api.SetGpsLocationAsync(dataRequest, externalId, cancellationToken);

    /// <summary>
    /// Nastavi fizični naslov kot trenutno lokacijo.
    /// </summary>
    /// <param name="dataRequest">Podatki o fizičnem naslovu.</param>
    /// <param name="externalId">Opcijski zunanji ID zahtevka.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom registracije.
    /// </returns>
    internal Task<PortosData<RegisterLocationResultDTO>> SetPhysicalAddressLocationAsync(CashRegisterPhysicalAddressLocationDTO dataRequest, string? externalId = null, CancellationToken cancellationToken = default)
        => _api.SetPhysicalAddressLocationAsync(dataRequest, externalId, cancellationToken);

    /// <summary>
    /// Nastavi drugačen opis lokacije kot trenutno lokacijo.
    /// </summary>
    /// <param name="dataRequest">Podatki o lokaciji.</param>
    /// <param name="externalId">Opcijski zunanji ID zahtevka.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom registracije.
    /// </returns>
    internal Task<PortosData<RegisterLocationResultDTO>> SetOtherLocationAsync(CashRegisterOtherLocationDTO dataRequest, string? externalId = null, CancellationToken cancellationToken = default)
        => _api.SetOtherLocationAsync(dataRequest, externalId, cancellationToken);

    /// <summary>
    /// Pridobi vse identitete blagajn.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s seznamom identitet.
    /// </returns>
    internal Task<PortosData<List<IdentityDTO>>> GetIdentitiesAsync(CancellationToken cancellationToken = default)
        => _api.GetIdentitiesAsync(cancellationToken);

    /// <summary>
    /// Pridobi identiteto za navedeno kodo blagajne.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z identiteto.
    /// </returns>
    internal Task<PortosData<IdentityDTO>> GetIdentityAsync(string cashRegisterCode, CancellationToken cancellationToken = default)
        => _api.GetIdentityAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Ustvari novo identiteto blagajne.
    /// </summary>
    /// <param name="identity">Nova identiteta.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z ustvarjeno identiteto.
    /// </returns>
    internal Task<PortosData<IdentityDTO>> CreateIdentityAsync(IdentityDTO identity, CancellationToken cancellationToken = default)
        => _api.CreateIdentityAsync(identity, cancellationToken);

    /// <summary>
    /// Pridobi trenutno stanje tiskalnika blagajne.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s statusom tiskalnika.
    /// </returns>
    internal Task<PortosData<PrinterStatusDTO>> GetPrinterStatusAsync(CancellationToken cancellationToken = default)
        => _api.GetPrinterStatusAsync(cancellationToken);

    /// <summary>
    /// Odpre predal blagajne.
    /// </summary>
    /// <param name="dataRequest">Zahteva za odpiranje predala.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom odpiranja predala.
    /// </returns>
    internal Task<PortosData<OpenDrawerResultDTO>> OpenDrawerAsync(OpenDrawerRequestDTO dataRequest, CancellationToken cancellationToken = default)
        => _api.OpenDrawerAsync(dataRequest, cancellationToken);

    /// <summary>
    /// Pridobi PDF kopijo računa.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne.</param>
    /// <param name="year">Leto računa.</param>
    /// <param name="month">Mesec računa.</param>
    /// <param name="receiptNumber">Številka računa.</param>
    /// <param name="externalId">Zunanji ID zahtevka.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s PDF podatki računa.
    /// </returns>
    internal Task<PortosData<byte[]>> GetPdfReceiptAsync(string cashRegisterCode, int? year = null, int? month = null, int? receiptNumber = null, string? externalId = null, CancellationToken cancellationToken = default)
        => _api.GetPdfReceiptAsync(cashRegisterCode, year, month, receiptNumber, externalId, cancellationToken);

    /// <summary>
    /// Pridobi seznam certifikatov.
    /// </summary>
    /// <param name="cashRegisterCode">Opcijski filter za blagajno.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s certifikati.
    /// </returns>
    internal Task<PortosData<List<CertificateInfoDTO>>> GetCertificatesAsync(string? cashRegisterCode = null, CancellationToken cancellationToken = default)
        => _api.GetCertificatesAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Naloži nov certifikat.
    /// </summary>
    /// <param name="certificate">Certifikat in metapodatki.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z informacijami o certifikatu.
    /// </returns>
    internal Task<PortosData<CertificateInfoDTO>> UploadCertificateAsync(CertificateDTO certificate, CancellationToken cancellationToken = default)
        => _api.UploadCertificateAsync(certificate, cancellationToken);

    /// <summary>
    /// Pridobi zadnji certifikat za blagajno.
    /// </summary>
    /// <param name="cashRegisterCode">Opcijski filter za blagajno.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z informacijami o certifikatu.
    /// </returns>
    internal Task<PortosData<CertificateInfoDTO>> GetLatestCertificateAsync(string? cashRegisterCode = null, CancellationToken cancellationToken = default)
        => _api.GetLatestCertificateAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Pridobi zadnji veljavni certifikat za blagajno.
    /// </summary>
    /// <param name="cashRegisterCode">Opcijski filter za blagajno.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z informacijami o certifikatu.
    /// </returns>
    internal Task<PortosData<CertificateInfoDTO>> GetLatestValidCertificateAsync(string? cashRegisterCode = null, CancellationToken cancellationToken = default)
        => _api.GetLatestValidCertificateAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Ustvari novo QR plačilo.
    /// </summary>
    /// <param name="dataRequest">Podatki za QR plačilo.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z informacijami o QR plačilu.
    /// </returns>
    internal Task<PortosData<QrPaymentDTO>> CreateQrPaymentAsync(QrPaymentRequestDTO dataRequest, CancellationToken cancellationToken = default)
        => _api.CreateQrPaymentAsync(dataRequest, cancellationToken);

    /// <summary>
    /// Pridobi status QR plačila.
    /// </summary>
    /// <param name="paymentId">ID plačila.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container s statusom plačila.
    /// </returns>
    internal Task<PortosData<QrPaymentDTO>> GetQrPaymentStatusAsync(string paymentId, CancellationToken cancellationToken = default)
        => _api.GetQrPaymentStatusAsync(paymentId, cancellationToken);

    /// <summary>
    /// Izriše QR kodo plačila.
    /// </summary>
    /// <param name="paymentId">ID plačila.</param>
    /// <param name="request">Zahteva za izris QR kode.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom operacije.
    /// </returns>
    internal Task<PortosData<bool>> RenderQrCodeAsync(string paymentId, QrPaymentRenderRequestDTO request, CancellationToken cancellationToken = default)
        => _api.RenderQrCodeAsync(paymentId, request, cancellationToken);

    /// <summary>
    /// Natisne obvestilo o neprejetem plačilu.
    /// </summary>
    /// <param name="paymentId">ID plačila.</param>
    /// <param name="cancellationToken">Token za preklic operacije.</param>
    /// <returns>
    /// PortosData container z rezultatom tiska.
    /// </returns>
    internal Task<PortosData<PrintNonDeliveryNoticeResultDTO>> PrintNonDeliveryNoticeAsync(string paymentId, CancellationToken cancellationToken = default)
        => _api.PrintNonDeliveryNoticeAsync(paymentId, cancellationToken);

    /// <summary>
    /// Pridobi število neobdelanih elementov v vrsti.
    /// </summary>
    /// <param name="type">Filter po tipu registracije</param>
    /// <param name="id">Filter po GUID zahtevka</param>
    /// <param name="externalId">Filter po zunanjem ID-ju</param>
    /// <param name="cashRegisterCode">Filter po kodi blagajne</param>
    /// <param name="receiptNumberFrom">Filter od številke računa</param>
    /// <param name="receiptNumberTo">Filter do številke računa</param>
    /// <param name="dateFrom">Filter od datuma</param>
    /// <param name="dateTo">Filter do datuma</param>
    /// <param name="state">Filter po stanju</param>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s številom elementov.
    /// </returns>
    internal Task<PortosData<int>> GetUnprocessedQueueItemsCountAsync(
        RegistrationType? type = null,
        Guid? id = null,
        string? externalId = null,
        string? cashRegisterCode = null,
        int? receiptNumberFrom = null,
        int? receiptNumberTo = null,
        DateTime? dateFrom = null,
        DateTime? dateTo = null,
        RegisterTokenFilterState? state = null,
        CancellationToken cancellationToken = default)
        => _api.GetUnprocessedQueueItemsCountAsync(type, id, externalId, cashRegisterCode,
            receiptNumberFrom, receiptNumberTo, dateFrom, dateTo, state, cancellationToken);

    /// <summary>
    /// Pridobi seznam neobdelanih elementov v vrsti.
    /// </summary>
    internal Task<PortosData<List<RegisterTokenDTO>>> GetUnprocessedQueueItemsAsync(
        RegistrationType? type = null,
        Guid? id = null,
        string? externalId = null,
        string? cashRegisterCode = null,
        int? receiptNumberFrom = null,
        int? receiptNumberTo = null,
        DateTime? dateFrom = null,
        DateTime? dateTo = null,
        RegisterTokenFilterState? state = null,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default)
        => _api.GetUnprocessedQueueItemsAsync(type, id, externalId, cashRegisterCode,
            receiptNumberFrom, receiptNumberTo, dateFrom, dateTo, state, skip, take, cancellationToken);

    /// <summary>
    /// Išče registracije računov.
    /// </summary>
    internal Task<PortosData<List<RegisterReceiptResultDTO>>> SearchReceiptRegistrationsAsync(
        Guid? id = null,
        string? externalId = null,
        string? cashRegisterCode = null,
        int? receiptNumberFrom = null,
        int? receiptNumberTo = null,
        DateTime? dateFrom = null,
        DateTime? dateTo = null,
        RegistrationRecordProcessStatus? status = null,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default)
        => _api.SearchReceiptRegistrationsAsync(id, externalId, cashRegisterCode,
            receiptNumberFrom, receiptNumberTo, dateFrom, dateTo,
            status, skip, take, cancellationToken);

    /// <summary>
    /// Sproži obdelavo neobdelanih zahtevkov v vrsti.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne.</param>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s statusom obdelave.
    /// </returns>
    internal Task<PortosData<bool>> ProcessUnprocessedRequestsAsync(string cashRegisterCode, CancellationToken cancellationToken = default)
        => _api.ProcessUnprocessedRequestsAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Pridobi zahtevke po filtru.
    /// </summary>
    /// <param name="filter">Filter za iskanje zahtevkov</param>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s strani razdeljenim seznamom zahtevkov.
    /// </returns>
    internal Task<PortosData<PagedRequestsDTO>> GetRequestsAsync(RequestsFilterDTO filter, CancellationToken cancellationToken = default)
        => _api.GetRequestsAsync(filter, cancellationToken);

    /// <summary>
    /// Pridobi dnevnike sistema.
    /// </summary>
    /// <param name="format">Format dnevnika</param>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container z dnevniki.
    /// </returns>
    internal Task<PortosData<LogsResponseDTO>> GetLogsAsync(LogFormat format = LogFormat.Text, CancellationToken cancellationToken = default)
        => _api.GetLogsAsync(format, cancellationToken);

    /// <summary>
    /// Pridobi informacije o produktu eKasa.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s podrobnostmi produkta eKasa.
    /// </returns>
    internal Task<PortosData<EKasaProductInfoDTO>> GetProductInfoAsync(CancellationToken cancellationToken = default)
        => _api.GetProductInfoAsync(cancellationToken);

    /// <summary>
    /// Pridobi informacije o produktu PPEK-K.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container z informacijami o produktu.
    /// </returns>
    internal Task<PortosData<ProductIdDTO>> GetPpekKProductInfoAsync(CancellationToken cancellationToken = default)
        => _api.GetPpekKProductInfoAsync(cancellationToken);

    /// <summary>
    /// Pridobi stanje nadzora povezljivosti.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container z informacijami o nadzoru povezljivosti.
    /// </returns>
    internal Task<PortosData<ConnectivityMonitorStatusDTO>> GetConnectivityMonitorStatusAsync(CancellationToken cancellationToken = default)
        => _api.GetConnectivityMonitorStatusAsync(cancellationToken);

    /// <summary>
    /// Pridobi status indeksne tabele.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s statusom indeksne tabele.
    /// </returns>
    internal Task<PortosData<IndexTableStatusDTO>> GetIndexTableStatusAsync(CancellationToken cancellationToken = default)
        => _api.GetIndexTableStatusAsync(cancellationToken);

    /// <summary>
    /// Obnovi indeksno tabelo.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container z rezultatom obnovitve.
    /// </returns>
    internal Task<PortosData<IndexTableRestoreResultDTO>> RestoreIndexTableAsync(CancellationToken cancellationToken = default)
        => _api.RestoreIndexTableAsync(cancellationToken);

    /// <summary>
    /// Preveri licenco sistema.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container z rezultatom preverjanja licence.
    /// </returns>
    internal Task<PortosData<LicenseVerificationResultDTO>> VerifyLicenseAsync(CancellationToken cancellationToken = default)
        => _api.VerifyLicenseAsync(cancellationToken);

    /// <summary>
    /// Pridobi informacije o shrambi.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s podrobnostmi shrambe.
    /// </returns>
    internal Task<PortosData<StorageInfoDTO>> GetStorageInfoAsync(CancellationToken cancellationToken = default)
        => _api.GetStorageInfoAsync(cancellationToken);

    /// <summary>
    /// Pridobi seznam naprav za shranjevanje.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s seznamom naprav za shranjevanje.
    /// </returns>
    internal Task<PortosData<StorageDevicesDTO>> GetStorageDevicesAsync(CancellationToken cancellationToken = default)
        => _api.GetStorageDevicesAsync(cancellationToken);

    /// <summary>
    /// Pridobi zadnjo številko računa iz shrambe.
    /// </summary>
    /// <param name="cashRegisterCode">Koda blagajne</param>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container z zadnjo številko računa.
    /// </returns>
    internal Task<PortosData<ReceiptIdDTO>> GetLastReceiptNumberFromStorageAsync(string cashRegisterCode, CancellationToken cancellationToken = default)
        => _api.GetLastReceiptNumberFromStorageAsync(cashRegisterCode, cancellationToken);

    /// <summary>
    /// Sproži ponovni zagon sistema.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// PortosData container s statusom ponovnega zagona.
    /// </returns>
    internal Task<PortosData<SystemRestartResultDTO>> RestartSystemAsync(CancellationToken cancellationToken = default)
        => _api.RestartSystemAsync(cancellationToken);

    /// <summary>
    /// Preveri zdravje sistema.
    /// </summary>
    /// <param name="cancellationToken">Token za preklic operacije</param>
    /// <returns>
    /// <c>true</c>, če je sistem zdrav.
    /// </returns>
    internal Task<bool> CheckHealthAsync(CancellationToken cancellationToken = default)
        => _api.CheckHealthAsync(cancellationToken);

    /// <summary>
    /// Odpre povezavo s Portos API.
    /// </summary>
    public void Open()
    {
        // None of the typed operation methods in this class call Open themselves. Whether an
        // operation needs Open first is decided by PortosApi, and IsConnected reports its state.
        _api.Open();
    }

    /// <summary>
    /// Zapre povezavo s Portos API.
    /// </summary>
    public void Close()
    {
        // Close only forwards to the API and does not dispose it. The PortosApi instance stays
        // referenced by this wrapper, and Dispose is still needed to release it.
        _api.Close();
    }

    /// <summary>
    /// Sprosti vire API objekta.
    /// </summary>
    public void Dispose()
    {
        // Dispose forwards straight to the API without calling Close first. Any closing done on
        // dispose happens inside PortosApi. Each call forwards again, so calling Dispose twice
        // relies on PortosApi handling a repeated dispose. Because Api returns this same instance,
        // it is disposed along with this wrapper.
        _api?.Dispose();
    }
}
#pragma warning restore CS0618 // Type or member is obsolete
