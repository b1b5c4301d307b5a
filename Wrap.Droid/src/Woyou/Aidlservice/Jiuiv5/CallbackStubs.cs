/*
 * Binder stub and proxy pairs for three callback interfaces: ICallback, ILcdCallback and ITax.
 * Each stub's constructor registers the object under its descriptor string. AsInterface then hands
 * back the local object when the binder is in the same process, and wraps any other binder in a
 * Proxy. A proxy call writes the interface token and its arguments into a pooled Parcel, sends it
 * with a transaction code and recycles both parcels. The stub's OnTransact checks that token,
 * reads the arguments in the same order and dispatches to the abstract method a subclass
 * implements.
 */
using Android.OS;
using Android.Runtime;
using Java.Lang;
using System;

namespace Woyou.Aidlservice.Jiuiv5
{
	public abstract class ICallbackStub : Binder, IInterface, IJavaObject, IDisposable, ICallback
	{
		/// <summary>
		/// Written as the interface token by every proxy call and checked by EnforceInterface in
		/// OnTransact, so it has to match the string the other process uses for this interface.
		/// </summary>
		private const string descriptor = "woyou.aidlservice.jiuiv5.ICallback";
		/// <summary>
		/// Codes are offsets from FirstCallTransaction and are shared by Proxy and OnTransact, so
		/// this numbering has to stay in step with the other process's order of methods.
		/// </summary>
		internal const int TransactionOnRunResult = IBinder.FirstCallTransaction + 0;
		internal const int TransactionOnReturnString = IBinder.FirstCallTransaction + 1;
		internal const int TransactionOnRaiseException = IBinder.FirstCallTransaction + 2;
		internal const int TransactionOnPrintResult = IBinder.FirstCallTransaction + 3;

	    /// <summary>
	    /// AttachInterface links this object to the descriptor, which is what lets
	    /// QueryLocalInterface in AsInterface find it without any parceling.
	    /// </summary>
	    public ICallbackStub ()
        {
            this.AttachInterface (this, descriptor);
        }
        /// <summary>
        /// Gives null for a null binder. For a binder already attached in this process it gives
        /// that same object, so calls are direct. Any other binder is wrapped in a Proxy that sends
        /// each call across the binder.
        /// </summary>
        public static ICallback AsInterface (IBinder obj)
        {
            if (obj == null)
                return null;
            var iin = obj.QueryLocalInterface (descriptor);
            if (iin is ICallback callback)
                return callback;
            return new ICallbackStub.Proxy (obj);
        }
		public IBinder AsBinder()		{
			return this;
		}
		/// <summary>
		/// The interface query is answered with the descriptor alone. Known codes check the token
		/// and then read arguments in the exact order the proxy wrote them. Unknown codes fall
		/// through to the base Binder handling.
		/// </summary>
		protected override bool OnTransact (int code, Parcel data, Parcel reply, int flags)
		{ 
			switch (code) {
			case IBinder.InterfaceTransaction: {
				reply.WriteString (descriptor);
				return true;
			}

			case TransactionOnRunResult: {
				data.EnforceInterface (descriptor);
				// Booleans travel as ints and any nonzero value counts as true; the proxy writes 1
				// or 0, so 1 becomes true.
				bool isSuccess = (data.ReadInt () != 0);
				this.OnRunResult (isSuccess);
				data.WriteInt ((isSuccess) ? (1) : (0));
				return true;
			}

			case TransactionOnReturnString: {
				data.EnforceInterface (descriptor);
				string result = data.ReadString ();
				this.OnReturnString (result);
				data.WriteString (result);
				return true;
			}
			
			case TransactionOnRaiseException: {
				data.EnforceInterface (descriptor);
				// Reading code before msg mirrors the proxy's write order; swapping them would
				// misread the parcel.
				int resultCode = data.ReadInt ();
				string msg = data.ReadString ();
				this.OnRaiseException (resultCode, msg);
				data.WriteInt (resultCode);
				data.WriteString (msg);
				return true;
			}
			
			case TransactionOnPrintResult: {
				data.EnforceInterface (descriptor);
				int resultCode = data.ReadInt ();
				string msg = data.ReadString ();
				this.OnPrintResult (resultCode, msg);
				data.WriteInt (resultCode);
				data.WriteString (msg);
				return true;
			}

			}
			return base.OnTransact (code, data, reply, flags);
		}
		
		/// <summary>
		/// Client side for a binder in another process. Each method is a synchronous transaction
		/// (flags 0) whose reply is checked for a reported exception.
		/// </summary>
		public class Proxy : Java.Lang.Object, ICallback
		{

			private IBinder remote;
			public Proxy(IBinder remote)
			{
				this.remote = remote;
			}

			public IBinder AsBinder()
			{
				return remote;
			}

			public string GetInterfaceDescriptor()
			{
				return descriptor;
			}
			
			public void OnRunResult (bool isSuccess)
			{
				// Both parcels come from the shared pool and are recycled in the finally block,
				// even when Transact or ReadException throws.
				Parcel _data = Parcel.Obtain ();
				Parcel _reply = Parcel.Obtain ();
				try {
					// The token must come first because the receiving stub's EnforceInterface
					// reads it before any argument.
					_data.WriteInterfaceToken (descriptor);
					_data.WriteInt ((isSuccess) ? (1) : (0));
					remote.Transact (ICallbackStub.TransactionOnRunResult, _data, _reply, 0);
					// Rethrows here any exception that the remote side recorded in the reply.
					_reply.ReadException ();
				} finally {
					_reply.Recycle ();
					_data.Recycle ();
				}
			}
			
			public void OnReturnString (string result)
			{
				Parcel _data = Parcel.Obtain ();
				Parcel _reply = Parcel.Obtain ();
				try {
					_data.WriteInterfaceToken (descriptor);
					_data.WriteString (result);
					remote.Transact (ICallbackStub.TransactionOnReturnString, _data, _reply, 0);
					_reply.ReadException ();
				} finally {
					_reply.Recycle ();
					_data.Recycle ();
				}
			}
			
			public void OnRaiseException (int code, string msg)
			{
				Parcel _data = Parcel.Obtain ();
				Parcel _reply = Parcel.Obtain ();
				try {
					_data.WriteInterfaceToken (descriptor);
					_data.WriteInt (code);
					_data.WriteString (msg);
					remote.Transact (ICallbackStub.TransactionOnRaiseException, _data, _reply, 0);
					_reply.ReadException ();
				} finally {
					_reply.Recycle ();
					_data.Recycle ();
				}
			}
			
			public void OnPrintResult (int code, string msg)
			{
				Parcel _data = Parcel.Obtain ();
				Parcel _reply = Parcel.Obtain ();
				try {
					_data.WriteInterfaceToken (descriptor);
					_data.WriteInt (code);
					_data.WriteString (msg);
					remote.Transact (ICallbackStub.TransactionOnPrintResult, _data, _reply, 0);
					_reply.ReadException ();
				} finally {
					_reply.Recycle ();
					_data.Recycle ();
				}
			}
            
		}

		/// <summary>
		/// The subclass implements these four methods. They run directly for in-process callers and
		/// from OnTransact for calls arriving over the binder.
		/// </summary>
		public abstract void OnRunResult(bool isSuccess);
		
		public abstract void OnReturnString(string result);
		
		public abstract void OnRaiseException(int code, string msg);
		
		public abstract void OnPrintResult(int code, string msg);

	}
}

namespace Woyou.Aidlservice.Jiuiv5
{

	/// <summary>
	/// Same stub and proxy pattern with a single transaction that carries one boolean encoded as an
	/// int.
	/// </summary>
	public abstract class ILcdCallbackStub : Binder, IInterface, IJavaObject, IDisposable, ILcdCallback
	{
		private const string descriptor = "woyou.aidlservice.jiuiv5.ILcdCallback";
		internal const int TransactionOnRunResult = IBinder.FirstCallTransaction + 0;

	    public ILcdCallbackStub ()
        {
            this.AttachInterface (this, descriptor);
        }
        public static ILcdCallback AsInterface (IBinder obj)
        {
            if (obj == null)
                return null;
            var iin = obj.QueryLocalInterface (descriptor);
            if (iin is ILcdCallback callback)
                return callback;
            return new ILcdCallbackStub.Proxy (obj);
        }
		public IBinder AsBinder()		{
			return this;
		}
		protected override bool OnTransact (int code, Parcel data, Parcel reply, int flags)
		{ 
			switch (code) {
			case IBinder.InterfaceTransaction: {
				reply.WriteString (descriptor);
				return true;
			}

			case TransactionOnRunResult: {
				data.EnforceInterface (descriptor);
				// A nonzero int means true, matching the 1 or 0 the proxy writes.
				bool show = (data.ReadInt () != 0);
				this.OnRunResult (show);
				data.WriteInt ((show) ? (1) : (0));
				return true;
			}

			}
			return base.OnTransact (code, data, reply, flags);
		}
		
		public class Proxy : Java.Lang.Object, ILcdCallback
		{

			private IBinder remote;
			public Proxy(IBinder remote)
			{
				this.remote = remote;
			}

			public IBinder AsBinder()
			{
				return remote;
			}

			public string GetInterfaceDescriptor()
			{
				return descriptor;
			}
			
			/// <summary>
			/// Sends the flag as 1 or 0 after the interface token and then checks the reply for a
			/// reported exception.
			/// </summary>
			public void OnRunResult (bool show)
			{
				Parcel _data = Parcel.Obtain ();
				Parcel _reply = Parcel.Obtain ();
				try {
					_data.WriteInterfaceToken (descriptor);
					_data.WriteInt ((show) ? (1) : (0));
					remote.Transact (ILcdCallbackStub.TransactionOnRunResult, _data, _reply, 0);
					_reply.ReadException ();
				} finally {
					_reply.Recycle ();
					_data.Recycle ();
				}
			}
            
		}

		public abstract void OnRunResult(bool show);

	}
}

namespace Woyou.Aidlservice.Jiuiv5
{
	/// <summary>
	/// Same stub and proxy pattern with a single transaction that carries a byte array.
	/// </summary>
	public abstract class ITaxStub : Binder, IInterface, IJavaObject, IDisposable, ITax
	{
		private const string descriptor = "woyou.aidlservice.jiuiv5.ITax";
		internal const int TransactionOnDataResult = IBinder.FirstCallTransaction + 0;

	    public ITaxStub ()
        {
            this.AttachInterface (this, descriptor);
        }
        public static ITax AsInterface (IBinder obj)
        {
            if (obj == null)
                return null;
            var iin = obj.QueryLocalInterface (descriptor);
            if (iin is ITax callback)
                return callback;
            return new ITaxStub.Proxy (obj);
        }
		public IBinder AsBinder()		{
			return this;
		}
		protected override bool OnTransact (int code, Parcel data, Parcel reply, int flags)
		{ 
			switch (code) {
			case IBinder.InterfaceTransaction: {
				reply.WriteString (descriptor);
				return true;
			}

			case TransactionOnDataResult: {
				data.EnforceInterface (descriptor);
				// CreateByteArray reads the length prefix written by WriteByteArray and then that
				// many bytes. A null array is sent as length -1 and arrives as null.
				byte[] taxData = data.CreateByteArray ();
				this.OnDataResult (taxData);
				return true;
			}

			}
			return base.OnTransact (code, data, reply, flags);
		}

		public class Proxy : Java.Lang.Object, ITax
		{

			private IBinder remote;
			public Proxy(IBinder remote)
			{
				this.remote = remote;
			}

			public IBinder AsBinder()
			{
				return remote;
			}

			public string GetInterfaceDescriptor()
			{
				return descriptor;
			}
			
			/// <summary>
			/// Writes the array after the interface token, then sends it with the single
			/// transaction code and checks the reply for a reported exception.
			/// </summary>
			public void OnDataResult (byte[] data)
			{
				Parcel _data = Parcel.Obtain ();
				Parcel _reply = Parcel.Obtain ();
				try {
					_data.WriteInterfaceToken (descriptor);
					_data.WriteByteArray (data);
					remote.Transact (ITaxStub.TransactionOnDataResult, _data, _reply, 0);
					_reply.ReadException ();
				} finally {
					_reply.Recycle ();
					_data.Recycle ();
				}
			}
            
		}

		public abstract void OnDataResult(byte[] data);
	}

}
