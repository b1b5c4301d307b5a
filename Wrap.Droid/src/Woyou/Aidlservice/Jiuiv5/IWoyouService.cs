/*
 * Declares the remote printer and customer-display service as a binder interface. Queries return
 * firmware status, identifiers, versions and counters directly. Most print, LCD and drawer
 * operations return nothing and report through an ICallback or ILcdCallback passed in.
 * EnterPrinterBuffer takes a clean flag and ExitPrinterBuffer a commit flag, with
 * CommitPrinterBuffer and the WithCallback variants as further ways to end or flush that
 * buffering.
 */
using Android.OS;
using Android.Runtime;
using System;
using System.Runtime.CompilerServices;

namespace Woyou.Aidlservice.Jiuiv5
{
	public interface IWoyouService : IInterface, IJavaObject, IDisposable
	{
        /// <summary>
        /// Sends the bytes from offset for length, tagged with a package name, and returns a
        /// boolean instead of using a callback.
        /// </summary>
        bool PostPrintData(string packageName, byte[] data, int offset, int length);
    
		int GetFirmwareStatus();

		string GetServiceVersion();

		void PrinterInit(ICallback callback);

		void PrinterSelfChecking(ICallback callback);

		string GetPrinterSerialNo();

		string GetPrinterVersion();

		string GetPrinterModal();

		int GetPrintedLength();
		
		void LineWrap(int n, ICallback callback);  // n行，折行

		void SendRAWData(byte[] data, ICallback callback); // 发送数据到打印机

		void SetAlignment(int alignment, ICallback callback); // 设置对齐

		void SetFontName(string typeface, ICallback callback); // 字体名称
		
		void SetFontSize(float fontsize, ICallback callback); // 字体大小

		void PrintText(string text, ICallback callback); // 打印文本 

		void PrintTextWithFont(string text, string typeface, float fontsize, ICallback callback); // 打印文本字体

		void PrintColumnsText(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback); // 每列的值，每列的宽度，对齐

		void PrintBitmap(byte[] databitmap, ICallback callback); // 打印位图

		void PrintBarCode(string data, int symbology, int height, int width, int textposition, ICallback callback);

		void PrintQRCode(string data, int modulesize, int errorlevel, ICallback callback);

		void PrintOriginalText(string text, ICallback callback); // 打印原文

		void CommitPrinterBuffer(); // 提交打印机 

		void CutPaper(ICallback callback); // 打印切刀

		int GetCutPaperTimes(); // 得到切刀次数

		void OpenDrawer(ICallback callback); // 打开钱箱

		int GetOpenDrawerTimes(); // 打开抽屉次数

		/// <summary>
		/// The clean flag is passed through as is, and the call returns nothing, so it gives no
		/// result back.
		/// </summary>
		void EnterPrinterBuffer(bool clean);

		void ExitPrinterBuffer(bool commit); // 退出打印机缓冲区

		/// <summary>
		/// Results arrive as bytes through ITax, not through ICallback.
		/// </summary>
		void Tax(byte[] data, ITax callback);

		int GetPrinterMode(); // 得到打印机模式

		int GetPrinterBBMDistance();

		/// <summary>
		/// Takes the same three parallel arrays as PrintColumnsText.
		/// </summary>
		void PrintColumnsString(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback);

		int UpdatePrinterState();

		/// <summary>
		/// Takes only an int flag and no callback, so no result comes back.
		/// </summary>
		void SendLCDCommand(int flag);

		void SendLCDString(string data, ILcdCallback callback);

		void SendLCDBitmap(byte[] databitmap, ILcdCallback callback);

		/// <summary>
		/// Callback form of CommitPrinterBuffer, which itself takes no callback.
		/// </summary>
		void CommitPrinterBufferWithCallback(ICallback callback);

		/// <summary>
		/// Callback form of ExitPrinterBuffer with the same commit flag.
		/// </summary>
		void ExitPrinterBufferWithCallback(bool commit, ICallback callback);

		void SendLCDDoubleString(string topText, string bottomText, ILcdCallback callback);

		void PrintBitmapCustom(byte[] databitmap, int type, ICallback callback);

		bool GetDrawerStatus();

		void SendLCDFillString(string data, int size, bool fill, ILcdCallback callback);

		void SendLCDMultiString(string[] text, int[] align, ILcdCallback callback);
	}
}
