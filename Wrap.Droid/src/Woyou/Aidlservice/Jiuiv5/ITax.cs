/*
 * Declares the callback that receives raw bytes back from the Tax call.
 */
using Android.OS;
using Android.Runtime;
using System;
using System.Runtime.CompilerServices;

namespace Woyou.Aidlservice.Jiuiv5
{
	public interface ITax : IInterface, IJavaObject, IDisposable
	{
		void OnDataResult(byte[] data);
	}
}
