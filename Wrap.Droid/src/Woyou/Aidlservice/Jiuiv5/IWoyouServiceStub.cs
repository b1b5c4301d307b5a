/*
 * Lets callers reach a printer service across process boundaries over the Android Binder
 * transport, and serves that interface on the other side. On the service side, a subclass
 * implements the abstract operations. OnTransact decodes each incoming Parcel by its transaction
 * code, calls the matching operation and writes a reply. On the caller side, the nested Proxy
 * encodes arguments into a Parcel, sends it through the remote IBinder and decodes the reply. Both
 * sides share the descriptor string and the Transaction codes, and each pair must write and read
 * fields in the same order, because a Parcel carries no field names. AsInterface chooses between
 * the two: it returns a local implementation found under the descriptor directly, and otherwise
 * wraps the Binder in a Proxy.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Woyou.Aidlservice.Jiuiv5
{
    /// <summary>
    /// Abstract base for the service-side implementation: a subclass supplies the operations and
    /// inherits the Binder dispatch that feeds them. Because the class is also an IInterface whose
    /// AsBinder returns itself, one object serves both as the Binder handed to clients and as the
    /// local interface that QueryLocalInterface finds.
    /// </summary>
    public abstract class IWoyouServiceStub : Binder, IInterface, IWoyouService
    {
		/// <summary>
		/// Interface token that every Proxy request writes first and every OnTransact case except
		/// the interface query checks with EnforceInterface. It is also the key under which the
		/// constructor registers this object, so the same value must be used on both ends of the
		/// connection.
		/// </summary>
		private const string descriptor = "woyou.aidlservice.jiuiv5.IWoyouService";

		public IWoyouServiceStub()
		{
			// Registering this object under descriptor makes QueryLocalInterface on this Binder
			// return it, which lets AsInterface skip the Proxy when caller and service live in the
			// same process.
			AttachInterface(this, descriptor);
		}

		/// <summary>
		/// Turns a Binder received from a service connection into a usable IWoyouService. A null
		/// Binder gives null. If the Binder has a local interface registered under descriptor that
		/// implements IWoyouService, that object is returned and calls stay plain method calls.
		/// Otherwise a Proxy wraps the Binder and each call is marshalled into a transaction.
		/// </summary>
		public static IWoyouService AsInterface(IBinder obj)
		{
			if (obj == null)
			{
				return null;
			}
			IInterface iin = obj.QueryLocalInterface(descriptor);
			// The type pattern also covers a local interface registered under the same descriptor
			// that does not implement IWoyouService; such an object is not returned, and the call
			// falls through to the Proxy.
			if (iin is IWoyouService service)
			{
				return service;
			}
			// A new Proxy is created on every call that reaches this line; it holds nothing but
			// the Binder reference.
			return new Proxy(obj);
		}

		/// <summary>
		/// Returns this object, since the stub is itself the Binder that remote callers transact
		/// against.
		/// </summary>
		public IBinder AsBinder()
		{
			return this;
		}

		/// <summary>
		/// Transaction codes are numbered one after another from FirstCallTransaction. The Proxy
		/// sends them and OnTransact switches on them, so each value must match the numbering used
		/// by the service on the other end. Inserting or reordering a constant shifts every code
		/// after it: for example, one inserted before TransactionCutPaper moves it from
		/// FirstCallTransaction + 22 to + 23 and routes calls to the wrong operation.
		/// </summary>
		internal const int TransactionPostPrintData = (global::Android.OS.IBinder.FirstCallTransaction + 0);
		internal const int TransactionGetFirmwareStatus = (global::Android.OS.IBinder.FirstCallTransaction + 1);
		internal const int TransactionGetServiceVersion = (global::Android.OS.IBinder.FirstCallTransaction + 2);
		internal const int TransactionPrinterInit = (global::Android.OS.IBinder.FirstCallTransaction + 3);
		internal const int TransactionPrinterSelfChecking = (global::Android.OS.IBinder.FirstCallTransaction + 4);
		internal const int TransactionGetPrinterSerialNo = (global::Android.OS.IBinder.FirstCallTransaction + 5);
		internal const int TransactionGetPrinterVersion = (global::Android.OS.IBinder.FirstCallTransaction + 6);
		internal const int TransactionGetPrinterModal = (global::Android.OS.IBinder.FirstCallTransaction + 7);
		internal const int TransactionGetPrintedLength = (global::Android.OS.IBinder.FirstCallTransaction + 8);
		internal const int TransactionLineWrap = (global::Android.OS.IBinder.FirstCallTransaction + 9);
		internal const int TransactionSendRAWData = (global::Android.OS.IBinder.FirstCallTransaction + 10);
		internal const int TransactionSetAlignment = (global::Android.OS.IBinder.FirstCallTransaction + 11);
		internal const int TransactionSetFontName = (global::Android.OS.IBinder.FirstCallTransaction + 12);
		internal const int TransactionSetFontSize = (global::Android.OS.IBinder.FirstCallTransaction + 13);
		internal const int TransactionPrintText = (global::Android.OS.IBinder.FirstCallTransaction + 14);
		internal const int TransactionPrintTextWithFont = (global::Android.OS.IBinder.FirstCallTransaction + 15);
		internal const int TransactionPrintColumnsText = (global::Android.OS.IBinder.FirstCallTransaction + 16);
		internal const int TransactionPrintBitmap = (global::Android.OS.IBinder.FirstCallTransaction + 17);
		internal const int TransactionPrintBarCode = (global::Android.OS.IBinder.FirstCallTransaction + 18);
		internal const int TransactionPrintQRCode = (global::Android.OS.IBinder.FirstCallTransaction + 19);
		internal const int TransactionPrintOriginalText = (global::Android.OS.IBinder.FirstCallTransaction + 20);
		internal const int TransactionCommitPrinterBuffer = (global::Android.OS.IBinder.FirstCallTransaction + 21);
		internal const int TransactionCutPaper = (global::Android.OS.IBinder.FirstCallTransaction + 22);
		internal const int TransactionGetCutPaperTimes = (global::Android.OS.IBinder.FirstCallTransaction + 23);
		internal const int TransactionOpenDrawer = (global::Android.OS.IBinder.FirstCallTransaction + 24);
		internal const int TransactionGetOpenDrawerTimes = (global::Android.OS.IBinder.FirstCallTransaction + 25);
		internal const int TransactionEnterPrinterBuffer = (global::Android.OS.IBinder.FirstCallTransaction + 26);
		internal const int TransactionExitPrinterBuffer = (global::Android.OS.IBinder.FirstCallTransaction + 27);
		internal const int TransactionTax = (global::Android.OS.IBinder.FirstCallTransaction + 28);
		internal const int TransactionGetPrinterMode = (global::Android.OS.IBinder.FirstCallTransaction + 29);
		internal const int TransactionGetPrinterBBMDistance = (global::Android.OS.IBinder.FirstCallTransaction + 30);
		internal const int TransactionPrintColumnsString = (global::Android.OS.IBinder.FirstCallTransaction + 31);
		internal const int TransactionUpdatePrinterState = (global::Android.OS.IBinder.FirstCallTransaction + 32);
		internal const int TransactionSendLCDCommand = (global::Android.OS.IBinder.FirstCallTransaction + 33);
		internal const int TransactionSendLCDString = (global::Android.OS.IBinder.FirstCallTransaction + 34);
		internal const int TransactionSendLCDBitmap = (global::Android.OS.IBinder.FirstCallTransaction + 35);
		internal const int TransactionCommitPrinterBufferWithCallback = (global::Android.OS.IBinder.FirstCallTransaction + 36);
		internal const int TransactionExitPrinterBufferWithCallback = (global::Android.OS.IBinder.FirstCallTransaction + 37);
		internal const int TransactionSendLCDDoubleString = (global::Android.OS.IBinder.FirstCallTransaction + 38);
		internal const int TransactionPrintBitmapCustom = (global::Android.OS.IBinder.FirstCallTransaction + 39);
		internal const int TransactionGetDrawerStatus = (global::Android.OS.IBinder.FirstCallTransaction + 40);
		internal const int TransactionSendLCDFillString = (global::Android.OS.IBinder.FirstCallTransaction + 41);
		internal const int TransactionSendLCDMultiString = (global::Android.OS.IBinder.FirstCallTransaction + 42);

		/// <summary>
		/// Operations a service subclass implements. OnTransact calls each one with arguments read
		/// from the request. Void operations reply with only the no-exception marker; those with a
		/// result write the result after that marker.
		/// </summary>
		public abstract bool PostPrintData(string packageName, byte[] data, int offset, int length);
		public abstract int GetFirmwareStatus();
		public abstract string GetServiceVersion();
		/// <summary>
		/// Operations with an ICallback receive whatever ICallbackStub.AsInterface builds from the
		/// Binder the caller sent. The Proxy writes a null Binder when no callback is given.
		/// </summary>
		public abstract void PrinterInit(ICallback callback);
		public abstract void PrinterSelfChecking(ICallback callback);
		public abstract string GetPrinterSerialNo();
		public abstract string GetPrinterVersion();
		public abstract string GetPrinterModal();
		public abstract int GetPrintedLength();
		public abstract void LineWrap(int n, ICallback callback);
		public abstract void SendRAWData(byte[] data, ICallback callback);
		public abstract void SetAlignment(int alignment, ICallback callback);
		public abstract void SetFontName(string typeface, ICallback callback);
		public abstract void SetFontSize(float fontsize, ICallback callback);
		public abstract void PrintText(string text, ICallback callback);
		public abstract void PrintTextWithFont(string text, string typeface, float fontsize, ICallback callback);
		public abstract void PrintColumnsText(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback);
		public abstract void PrintBitmap(byte[] databitmap, ICallback callback);
		public abstract void PrintBarCode(string data, int symbology, int height, int width, int textposition, ICallback callback);
		public abstract void PrintQRCode(string data, int modulesize, int errorlevel, ICallback callback);
		public abstract void PrintOriginalText(string text, ICallback callback);
		public abstract void CommitPrinterBuffer();
		public abstract void CutPaper(ICallback callback);
		public abstract int GetCutPaperTimes();
		public abstract void OpenDrawer(ICallback callback);
		public abstract int GetOpenDrawerTimes();
		/// <summary>
		/// The bool parameters of EnterPrinterBuffer and ExitPrinterBuffer travel as an int: the
		/// Proxy writes 1 or 0, and OnTransact treats any nonzero value as true.
		/// </summary>
		public abstract void EnterPrinterBuffer(bool clean);
		public abstract void ExitPrinterBuffer(bool commit);
		/// <summary>
		/// Tax is the one operation whose callback has the ITax type, so both sides handle it apart
		/// from the ICallback operations.
		/// </summary>
		public abstract void Tax(byte[] data, ITax callback);
		public abstract int GetPrinterMode();
		public abstract int GetPrinterBBMDistance();
		public abstract void PrintColumnsString(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback);
		public abstract int UpdatePrinterState();
		public abstract void SendLCDCommand(int flag);
		/// <summary>
		/// The LCD operations take an ILcdCallback, which OnTransact decodes through
		/// ILcdCallbackStub instead of ICallbackStub.
		/// </summary>
		public abstract void SendLCDString(string data, ILcdCallback callback);
		public abstract void SendLCDBitmap(byte[] databitmap, ILcdCallback callback);
		public abstract void CommitPrinterBufferWithCallback(ICallback callback);
		public abstract void ExitPrinterBufferWithCallback(bool commit, ICallback callback);
		public abstract void SendLCDDoubleString(string topText, string bottomText, ILcdCallback callback);
		public abstract void PrintBitmapCustom(byte[] databitmap, int type, ICallback callback);
		public abstract bool GetDrawerStatus();
		public abstract void SendLCDFillString(string data, int size, bool fill, ILcdCallback callback);
		public abstract void SendLCDMultiString(string[] text, int[] align, ILcdCallback callback);

		/// <summary>
		/// Service-side dispatcher that Binder calls for each incoming transaction. For a known
		/// code it checks the interface token, reads the arguments in exactly the order the
		/// matching Proxy method wrote them, and calls the abstract operation. It then writes the
		/// no-exception marker and any result into reply and returns true to report the transaction
		/// as handled.
		/// </summary>
		protected override bool OnTransact(int code, Parcel data, Parcel reply, [GeneratedEnum] int flags)
		{
			switch (code)
			{
				// Answers the interface query by writing descriptor into reply without reading
				// anything from data, so a caller can learn which interface this Binder serves.
				case global::Android.OS.IBinder.InterfaceTransaction:
				{
					reply.WriteString(descriptor);
					return true;
				}
				case TransactionPostPrintData:
				{
					// EnforceInterface consumes the token the Proxy wrote first and rejects the
					// call if it differs from descriptor. It must therefore run before any
					// argument is read, or every later read would be shifted.
					data.EnforceInterface(descriptor);
					string packageName = data.ReadString();
					// CreateByteArray reads a length prefix and then the bytes, pairing with
					// WriteByteArray in the Proxy. The offset and length read after it are passed
					// on as received, without any check against the array here.
					byte[] databytes = data.CreateByteArray();
					int offset = data.ReadInt();
					int length = data.ReadInt();
					bool _result = PostPrintData(packageName, databytes, offset, length);
					reply.WriteNoException();
					// A bool result is sent as an int, 1 for true and 0 for false; the Proxy turns
					// any nonzero value back into true.
					reply.WriteInt(_result ? 1 : 0);
					data.WriteString(packageName);
					data.WriteInt(offset);
					data.WriteInt(length);
					return true;
				}
				case TransactionGetFirmwareStatus:
				{
					data.EnforceInterface(descriptor);
					// Getter cases read no arguments. After the token check they write the
					// no-exception marker and then the value, in that order, because the Proxy
					// calls ReadException before it reads the result.
					int _result = GetFirmwareStatus();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionGetServiceVersion:
				{
					data.EnforceInterface(descriptor);
					string _result = GetServiceVersion();
					reply.WriteNoException();
					reply.WriteString(_result);
					return true;
				}
				case TransactionPrinterInit:
				{
					data.EnforceInterface(descriptor);
					// ReadStrongBinder returns the Binder the caller attached for its callback,
					// and ICallbackStub.AsInterface wraps it so the operation can report back into
					// the caller's process.
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrinterInit(callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionPrinterSelfChecking:
				{
					data.EnforceInterface(descriptor);
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrinterSelfChecking(callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionGetPrinterSerialNo:
				{
					data.EnforceInterface(descriptor);
					string _result = GetPrinterSerialNo();
					reply.WriteNoException();
					reply.WriteString(_result);
					return true;
				}
				case TransactionGetPrinterVersion:
				{
					data.EnforceInterface(descriptor);
					string _result = GetPrinterVersion();
					reply.WriteNoException();
					reply.WriteString(_result);
					return true;
				}
				case TransactionGetPrinterModal:
				{
					data.EnforceInterface(descriptor);
					string _result = GetPrinterModal();
					reply.WriteNoException();
					reply.WriteString(_result);
					return true;
				}
				case TransactionGetPrintedLength:
				{
					data.EnforceInterface(descriptor);
					int _result = GetPrintedLength();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionLineWrap:
				{
					data.EnforceInterface(descriptor);
					// The count is read before the callback Binder because the Proxy's LineWrap
					// writes n first; swapping the two reads would misread both fields.
					int n = data.ReadInt();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					LineWrap(n, callback);
					reply.WriteNoException();
					data.WriteInt(n);
					return true;
				}
				case TransactionSendRAWData:
				{
					data.EnforceInterface(descriptor);
					// The raw bytes come as one length-prefixed array, followed by the callback
					// Binder.
					byte[] rawData = data.CreateByteArray();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					SendRAWData(rawData, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionSetAlignment:
				{
					data.EnforceInterface(descriptor);
					// Alignment is a plain int whose meaning is left to the implementation; it is
					// read before the callback Binder, matching SetAlignment in the Proxy.
					int alignment = data.ReadInt();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					SetAlignment(alignment, callback);
					reply.WriteNoException();
					data.WriteInt(alignment);
					return true;
				}
				case TransactionSetFontName:
				{
					data.EnforceInterface(descriptor);
					// ReadString pairs with WriteString in the Proxy; a null typeface sent by the
					// caller arrives as null.
					string typeface = data.ReadString();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					SetFontName(typeface, callback);
					reply.WriteNoException();
					data.WriteString(typeface);
					return true;
				}
				case TransactionSetFontSize:
				{
					data.EnforceInterface(descriptor);
					// The size travels as a float, so both sides must use the float read and
					// write. An int read at this position would take the same bytes with a
					// different meaning.
					float fontsize = data.ReadFloat();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					SetFontSize(fontsize, callback);
					reply.WriteNoException();
					data.WriteFloat(fontsize);
					return true;
				}
				case TransactionPrintText:
				{
					data.EnforceInterface(descriptor);
					string text = data.ReadString();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintText(text, callback);
					reply.WriteNoException();
					data.WriteString(text);
					return true;
				}
				case TransactionPrintTextWithFont:
				{
					data.EnforceInterface(descriptor);
					// Two strings and then a float, in the same order as PrintTextWithFont in the
					// Proxy: text, typeface, fontsize.
					string text = data.ReadString();
					string typeface = data.ReadString();
					float fontsize = data.ReadFloat();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintTextWithFont(text, typeface, fontsize, callback);
					reply.WriteNoException();
					data.WriteString(text);
					data.WriteString(typeface);
					data.WriteFloat(fontsize);
					return true;
				}
				case TransactionPrintColumnsText:
				{
					data.EnforceInterface(descriptor);
					// The three arrays are read one after another, each with its own length
					// prefix. Nothing here checks that they have the same number of elements, so
					// keeping the column counts equal is left to the caller and the
					// implementation.
					string[] colsTextArr = data.CreateStringArray();
					int[] colsWidthArr = data.CreateIntArray();
					int[] colsAlign = data.CreateIntArray();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintColumnsText(colsTextArr, colsWidthArr, colsAlign, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionPrintBitmap:
				{
					data.EnforceInterface(descriptor);
					// The bitmap arrives as encoded bytes in one array; this case does not decode
					// them, and interpreting them is left to PrintBitmap.
					byte[] databitmap = data.CreateByteArray();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintBitmap(databitmap, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionPrintBarCode:
				{
					data.EnforceInterface(descriptor);
					// Four ints follow the data string in the fixed order symbology, height,
					// width, textposition, then the callback Binder. The Proxy's PrintBarCode
					// writes the same sequence.
					string barcodeData = data.ReadString();
					int symbology = data.ReadInt();
					int height = data.ReadInt();
					int width = data.ReadInt();
					int textposition = data.ReadInt();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintBarCode(barcodeData, symbology, height, width, textposition, callback);
					reply.WriteNoException();
					data.WriteString(barcodeData);
					data.WriteInt(symbology);
					data.WriteInt(height);
					data.WriteInt(width);
					data.WriteInt(textposition);
					return true;
				}
				case TransactionPrintQRCode:
				{
					data.EnforceInterface(descriptor);
					// QR arguments come in the order string, module size, error level, then the
					// callback Binder.
					string qrData = data.ReadString();
					int modulesize = data.ReadInt();
					int errorlevel = data.ReadInt();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintQRCode(qrData, modulesize, errorlevel, callback);
					reply.WriteNoException();
					data.WriteString(qrData);
					data.WriteInt(modulesize);
					data.WriteInt(errorlevel);
					return true;
				}
				case TransactionPrintOriginalText:
				{
					data.EnforceInterface(descriptor);
					// Same layout as TransactionPrintText, a string then a callback Binder, but it
					// is dispatched to PrintOriginalText.
					string text = data.ReadString();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintOriginalText(text, callback);
					reply.WriteNoException();
					data.WriteString(text);
					return true;
				}
				case TransactionCommitPrinterBuffer:
				{
					data.EnforceInterface(descriptor);
					// This code carries no callback argument, unlike
					// TransactionCommitPrinterBufferWithCallback, which reads one.
					CommitPrinterBuffer();
					reply.WriteNoException();
					return true;
				}
				case TransactionCutPaper:
				{
					data.EnforceInterface(descriptor);
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					CutPaper(callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionGetCutPaperTimes:
				{
					data.EnforceInterface(descriptor);
					// The count is written as a plain int after the no-exception marker.
					int _result = GetCutPaperTimes();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionOpenDrawer:
				{
					data.EnforceInterface(descriptor);
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					OpenDrawer(callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionGetOpenDrawerTimes:
				{
					data.EnforceInterface(descriptor);
					int _result = GetOpenDrawerTimes();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionEnterPrinterBuffer:
				{
					data.EnforceInterface(descriptor);
					// A boolean arrives as an int; any nonzero value, not only 1, is read as true.
					bool clean = (0 != data.ReadInt());
					EnterPrinterBuffer(clean);
					reply.WriteNoException();
					return true;
				}
				case TransactionExitPrinterBuffer:
				{
					data.EnforceInterface(descriptor);
					// Same int-to-bool decoding as EnterPrinterBuffer; this code reads no
					// callback, unlike TransactionExitPrinterBufferWithCallback.
					bool commit = (0 != data.ReadInt());
					ExitPrinterBuffer(commit);
					reply.WriteNoException();
					return true;
				}
				case TransactionTax:
				{
					data.EnforceInterface(descriptor);
					byte[] taxData = data.CreateByteArray();
					// The Tax callback is rebuilt through ITaxStub, because its type is ITax
					// rather than ICallback.
					ITax callback = ITaxStub.AsInterface(data.ReadStrongBinder());
					Tax(taxData, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionGetPrinterMode:
				{
					data.EnforceInterface(descriptor);
					int _result = GetPrinterMode();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionGetPrinterBBMDistance:
				{
					data.EnforceInterface(descriptor);
					int _result = GetPrinterBBMDistance();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionPrintColumnsString:
				{
					data.EnforceInterface(descriptor);
					// Same layout as TransactionPrintColumnsText, three arrays then a callback
					// Binder, but it is dispatched to PrintColumnsString.
					string[] colsTextArr = data.CreateStringArray();
					int[] colsWidthArr = data.CreateIntArray();
					int[] colsAlign = data.CreateIntArray();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintColumnsString(colsTextArr, colsWidthArr, colsAlign, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionUpdatePrinterState:
				{
					data.EnforceInterface(descriptor);
					// UpdatePrinterState takes no arguments but returns an int, which is written
					// after the no-exception marker like the other getters.
					int _result = UpdatePrinterState();
					reply.WriteNoException();
					reply.WriteInt(_result);
					return true;
				}
				case TransactionSendLCDCommand:
				{
					data.EnforceInterface(descriptor);
					// A single int flag with no callback; its meaning is left to the
					// implementation.
					int flag = data.ReadInt();
					SendLCDCommand(flag);
					reply.WriteNoException();
					return true;
				}
				case TransactionSendLCDString:
				{
					data.EnforceInterface(descriptor);
					string lcdText = data.ReadString();
					// LCD calls decode their callback through ILcdCallbackStub, since they take an
					// ILcdCallback.
					ILcdCallback callback = ILcdCallbackStub.AsInterface(data.ReadStrongBinder());
					SendLCDString(lcdText, callback);
					reply.WriteNoException();
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					return true;
				}
				case TransactionSendLCDBitmap:
				{
					data.EnforceInterface(descriptor);
					byte[] databitmap = data.CreateByteArray();
					ILcdCallback callback = ILcdCallbackStub.AsInterface(data.ReadStrongBinder());
					SendLCDBitmap(databitmap, callback);
					reply.WriteNoException();
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					return true;
				}
				case TransactionCommitPrinterBufferWithCallback:
				{
					data.EnforceInterface(descriptor);
					// This code takes only a callback Binder, so the implementation can report
					// through it.
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					CommitPrinterBufferWithCallback(callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionExitPrinterBufferWithCallback:
				{
					data.EnforceInterface(descriptor);
					// The bool comes before the callback Binder, matching
					// ExitPrinterBufferWithCallback in the Proxy.
					bool commit = (0 != data.ReadInt());
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					ExitPrinterBufferWithCallback(commit, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionSendLCDDoubleString:
				{
					data.EnforceInterface(descriptor);
					string topText = data.ReadString();
					// The top string is read before the bottom string, in the order the Proxy
					// writes them.
					string bottomText = data.ReadString();
					ILcdCallback callback = ILcdCallbackStub.AsInterface(data.ReadStrongBinder());
					SendLCDDoubleString(topText, bottomText, callback);
					reply.WriteNoException();
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					return true;
				}
				case TransactionPrintBitmapCustom:
				{
					data.EnforceInterface(descriptor);
					byte[] databitmap = data.CreateByteArray();
					// The type int follows the byte array and comes before the callback, matching
					// PrintBitmapCustom in the Proxy.
					int type = data.ReadInt();
					ICallback callback = ICallbackStub.AsInterface(data.ReadStrongBinder());
					PrintBitmapCustom(databitmap, type, callback);
					reply.WriteNoException();
					return true;
				}
				case TransactionGetDrawerStatus:
				{
					data.EnforceInterface(descriptor);
					bool _result = GetDrawerStatus();
					reply.WriteNoException();
					// The drawer status bool is sent as 1 or 0 and decoded in the Proxy as nonzero
					// means true.
					reply.WriteInt(_result ? 1 : 0);
					return true;
				}
				case TransactionSendLCDFillString:
				{
					data.EnforceInterface(descriptor);
					string lcdText = data.ReadString();
					int size = data.ReadInt();
					// The fill flag comes after size and is decoded as true for any nonzero value.
					bool fill = (0 != data.ReadInt());
					ILcdCallback callback = ILcdCallbackStub.AsInterface(data.ReadStrongBinder());
					SendLCDFillString(lcdText, size, fill, callback);
					reply.WriteNoException();
					data.WriteInt(size);
					data.WriteInt(fill ? 1 : 0);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					return true;
				}
				case TransactionSendLCDMultiString:
				{
					data.EnforceInterface(descriptor);
					// Two parallel arrays, texts then alignments, each with its own length prefix;
					// nothing here checks that their lengths match.
					string[] texts = data.CreateStringArray();
					int[] align = data.CreateIntArray();
					ILcdCallback callback = ILcdCallbackStub.AsInterface(data.ReadStrongBinder());
					SendLCDMultiString(texts, align, callback);
					reply.WriteNoException();
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					return true;
				}
			}
			// Codes not handled above go to the base Binder, which handles the platform's own
			// codes and returns false for codes it does not know.
			return base.OnTransact(code, data, reply, flags);
		}


		/// <summary>
		/// Caller-side implementation that turns each IWoyouService call into one synchronous
		/// transaction on remote. Each method obtains a request and a reply Parcel and writes the
		/// token and arguments in the order OnTransact reads them. It then transacts with flags 0,
		/// rethrows any exception the service reported through ReadException, and reads the result.
		/// The finally block recycles both Parcels whether the call returns or throws.
		/// </summary>
		public class Proxy : Java.Lang.Object, IWoyouService
		{
			/// <summary>
			/// The service's Binder; the Proxy keeps no other state, and every method transacts on
			/// it.
			/// </summary>
			private IBinder remote;

			public Proxy(IBinder remote)
			{
				this.remote = remote;
			}

			public IBinder AsBinder()
			{
				// Returns the wrapped remote Binder rather than the Proxy, so a receiver can build
				// its own connection from it through AsInterface.
				return remote;
			}

			public string GetInterfaceDescriptor()
			{
				// Reports the same descriptor the stub side registers, so both ends identify the
				// same interface.
				return descriptor;
			}

			/// <summary>
			/// The parameter is named data, so the request Parcel is named data_. The byte array is
			/// sent whole, with offset and length as separate ints that the service receives
			/// unchanged.
			/// </summary>
			public bool PostPrintData(string packageName, byte[] data, int offset, int length)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				// Starts as false so the method has a value to return after the finally block; if
				// any step throws, the exception propagates instead.
				bool _result = false;
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteString(packageName);
					data_.WriteByteArray(data);
					data_.WriteInt(offset);
					data_.WriteInt(length);
					// Flags 0 makes this a two-way call: Transact returns only after OnTransact on
					// the service side has filled reply.
					remote.Transact(IWoyouServiceStub.TransactionPostPrintData, data_, reply, 0);
					// ReadException must come before the result is read, because the service
					// writes its exception marker first. If the service reported an exception, it
					// is thrown here, and the finally block still recycles both Parcels.
					reply.ReadException();
					// Any nonzero int becomes true, mirroring the 1 or 0 that the stub writes.
					_result = reply.ReadInt() != 0;
				}
				finally
				{
					// Recycling returns both Parcels to the platform pool, so neither may be
					// touched after this point.
					reply.Recycle();
					data_.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// Getter pattern: only the token is sent, and the int result starts at 0 so the method
			/// has a value to return after the finally block.
			/// </summary>
			public int GetFirmwareStatus()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetFirmwareStatus, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// The string result is read only after ReadException; a null written by the service
			/// comes back as null.
			/// </summary>
			public string GetServiceVersion()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				string _result = null;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetServiceVersion, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadString();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// A null callback is written as a null Binder, so the service receives no callback
			/// object instead of the call failing here.
			/// </summary>
			public void PrinterInit(ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrinterInit, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Sends only the token and the callback Binder; the service-side case reads them in
			/// that order.
			/// </summary>
			public void PrinterSelfChecking(ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrinterSelfChecking, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Same string-getter pattern as GetServiceVersion, on its own transaction code.
			/// </summary>
			public string GetPrinterSerialNo()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				string _result = null;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetPrinterSerialNo, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadString();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			public string GetPrinterVersion()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				string _result = null;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetPrinterVersion, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadString();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			public string GetPrinterModal()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				string _result = null;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetPrinterModal, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadString();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			public int GetPrintedLength()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetPrintedLength, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// n is written before the callback Binder, the order in which the stub reads them.
			/// </summary>
			public void LineWrap(int n, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteInt(n);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionLineWrap, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The raw bytes go as one length-prefixed array. The parameter name data is taken, so
			/// the request Parcel is data_.
			/// </summary>
			public void SendRAWData(byte[] data, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteByteArray(data);
					data_.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSendRAWData, data_, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data_.Recycle();
				}
			}
			/// <summary>
			/// Writes the alignment int and then the callback Binder.
			/// </summary>
			public void SetAlignment(int alignment, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteInt(alignment);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSetAlignment, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			public void SetFontName(string typeface, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteString(typeface);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSetFontName, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The size is written with WriteFloat, and the stub reads it with ReadFloat.
			/// </summary>
			public void SetFontSize(float fontsize, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteFloat(fontsize);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSetFontSize, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			public void PrintText(string text, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteString(text);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintText, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Writes text, typeface and fontsize in that order before the callback; changing the
			/// order here without changing OnTransact would mix up the fields.
			/// </summary>
			public void PrintTextWithFont(string text, string typeface, float fontsize, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteString(text);
					data.WriteString(typeface);
					data.WriteFloat(fontsize);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintTextWithFont, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Three arrays are written one after the other, each with its own length prefix. For
			/// example, three columns send a string array of 3 followed by two int arrays of 3,
			/// then the callback Binder.
			/// </summary>
			public void PrintColumnsText(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStringArray(colsTextArr);
					data.WriteIntArray(colsWidthArr);
					data.WriteIntArray(colsAlign);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintColumnsText, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The bitmap bytes go as one array, followed by the callback Binder.
			/// </summary>
			public void PrintBitmap(byte[] databitmap, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteByteArray(databitmap);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintBitmap, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The barcode string goes first, then symbology, height, width and textposition as
			/// ints, then the callback Binder, matching the stub's read order exactly.
			/// </summary>
			public void PrintBarCode(string data, int symbology, int height, int width, int textposition, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteString(data);
					data_.WriteInt(symbology);
					data_.WriteInt(height);
					data_.WriteInt(width);
					data_.WriteInt(textposition);
					data_.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintBarCode, data_, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data_.Recycle();
				}
			}
			/// <summary>
			/// Writes the string, then modulesize, then errorlevel, then the callback Binder.
			/// </summary>
			public void PrintQRCode(string data, int modulesize, int errorlevel, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteString(data);
					data_.WriteInt(modulesize);
					data_.WriteInt(errorlevel);
					data_.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintQRCode, data_, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data_.Recycle();
				}
			}
			public void PrintOriginalText(string text, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteString(text);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintOriginalText, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Sends only the token; the result of the commit is not reported back through this
			/// call.
			/// </summary>
			public void CommitPrinterBuffer()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionCommitPrinterBuffer, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			public void CutPaper(ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionCutPaper, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Int getter; the result starts at 0 and is replaced by the service's value after
			/// ReadException.
			/// </summary>
			public int GetCutPaperTimes()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetCutPaperTimes, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// Sends only the token and the callback Binder on the OpenDrawer code.
			/// </summary>
			public void OpenDrawer(ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionOpenDrawer, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			public int GetOpenDrawerTimes()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetOpenDrawerTimes, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// clean is encoded as 1 or 0 because Parcel has no bool write used here.
			/// </summary>
			public void EnterPrinterBuffer(bool clean)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteInt(clean ? 1 : 0);
					remote.Transact(IWoyouServiceStub.TransactionEnterPrinterBuffer, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// commit is encoded as 1 or 0, the same way as clean in EnterPrinterBuffer.
			/// </summary>
			public void ExitPrinterBuffer(bool commit)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteInt(commit ? 1 : 0);
					remote.Transact(IWoyouServiceStub.TransactionExitPrinterBuffer, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The byte array goes first and then the ITax callback's Binder, which the stub
			/// decodes with ITaxStub.
			/// </summary>
			public void Tax(byte[] data, ITax callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteByteArray(data);
					data_.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionTax, data_, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data_.Recycle();
				}
			}
			/// <summary>
			/// Int getter with the same request and reply layout as GetFirmwareStatus.
			/// </summary>
			public int GetPrinterMode()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetPrinterMode, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			public int GetPrinterBBMDistance()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetPrinterBBMDistance, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// Same three-array layout as PrintColumnsText, sent under its own transaction code.
			/// </summary>
			public void PrintColumnsString(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStringArray(colsTextArr);
					data.WriteIntArray(colsWidthArr);
					data.WriteIntArray(colsAlign);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintColumnsString, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Sends only the token and returns the int the service writes after its no-exception
			/// marker.
			/// </summary>
			public int UpdatePrinterState()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				int _result = 0;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionUpdatePrinterState, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// Writes a single int flag and no callback.
			/// </summary>
			public void SendLCDCommand(int flag)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteInt(flag);
					remote.Transact(IWoyouServiceStub.TransactionSendLCDCommand, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Writes the string and then the ILcdCallback's Binder, or a null Binder when callback
			/// is null.
			/// </summary>
			public void SendLCDString(string data, ILcdCallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteString(data);
					data_.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSendLCDString, data_, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data_.Recycle();
				}
			}
			/// <summary>
			/// The bitmap bytes precede the LCD callback Binder.
			/// </summary>
			public void SendLCDBitmap(byte[] databitmap, ILcdCallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteByteArray(databitmap);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSendLCDBitmap, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Sends the callback Binder on a code separate from CommitPrinterBuffer, which sends
			/// none.
			/// </summary>
			public void CommitPrinterBufferWithCallback(ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionCommitPrinterBufferWithCallback, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// Writes commit as 1 or 0 and then the callback Binder, the order the stub reads them.
			/// </summary>
			public void ExitPrinterBufferWithCallback(bool commit, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteInt(commit ? 1 : 0);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionExitPrinterBufferWithCallback, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The top line is written before the bottom line, and the stub reads them in the same
			/// order.
			/// </summary>
			public void SendLCDDoubleString(string topText, string bottomText, ILcdCallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteString(topText);
					data.WriteString(bottomText);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSendLCDDoubleString, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The type int is written between the bitmap bytes and the callback Binder.
			/// </summary>
			public void PrintBitmapCustom(byte[] databitmap, int type, ICallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteByteArray(databitmap);
					data.WriteInt(type);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionPrintBitmapCustom, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
			/// <summary>
			/// The service's 1 or 0 is decoded with any nonzero value read as true; the result
			/// stays false only if nothing is read.
			/// </summary>
			public bool GetDrawerStatus()
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				bool _result = false;
				try
				{
					data.WriteInterfaceToken(descriptor);
					remote.Transact(IWoyouServiceStub.TransactionGetDrawerStatus, data, reply, 0);
					reply.ReadException();
					_result = reply.ReadInt() != 0;
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
				return _result;
			}
			/// <summary>
			/// Writes the string, the size int, fill as 1 or 0, and then the callback Binder, in
			/// the order the stub reads them.
			/// </summary>
			public void SendLCDFillString(string data, int size, bool fill, ILcdCallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data_ = Parcel.Obtain();
				try
				{
					data_.WriteInterfaceToken(descriptor);
					data_.WriteString(data);
					data_.WriteInt(size);
					data_.WriteInt(fill ? 1 : 0);
					data_.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSendLCDFillString, data_, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data_.Recycle();
				}
			}
			/// <summary>
			/// The text and align arrays are written as two separate length-prefixed arrays, and
			/// this side does not check that their lengths match.
			/// </summary>
			public void SendLCDMultiString(string[] text, int[] align, ILcdCallback callback)
			{
				Parcel reply = Parcel.Obtain();
				Parcel data = Parcel.Obtain();
				try
				{
					data.WriteInterfaceToken(descriptor);
					data.WriteStringArray(text);
					data.WriteIntArray(align);
					data.WriteStrongBinder(callback != null ? callback.AsBinder() : null);
					remote.Transact(IWoyouServiceStub.TransactionSendLCDMultiString, data, reply, 0);
					reply.ReadException();
				}
				finally
				{
					reply.Recycle();
					data.Recycle();
				}
			}
		}
	}
}
