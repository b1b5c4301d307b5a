/*
 * Declares one callback, used by the LCD methods, that reports a boolean result.
 */
using Android.OS;
using Android.Runtime;
using System;
using System.Runtime.CompilerServices;

namespace Woyou.Aidlservice.Jiuiv5
{
	public interface ILcdCallback : IInterface, IJavaObject, IDisposable
	{
		void OnRunResult(bool show);
	}
}
