/*
 * Declares result callbacks: a run-success flag, a returned string, and code-plus-message reports
 * for raised exceptions and print outcomes.
 */
using Android.OS;
using Android.Runtime;
using System;
using System.Runtime.CompilerServices;

namespace Woyou.Aidlservice.Jiuiv5
{
	public interface ICallback : IInterface, IJavaObject, IDisposable
	{
		void OnRunResult(bool isSuccess);

		void OnReturnString(string result);

		void OnRaiseException(int code, string msg);

		void OnPrintResult(int code, string msg);
	}
}
