// Stand-in for Android's Binder IPC (Android.OS): IInterface, IBinder, Binder and the remote
// binder that a binder becomes when it is handed to another process, so that the project's AIDL
// Proxy and OnTransact code runs both ways.
using System.Security;

namespace Android.OS
{
    public interface IInterface : Android.Runtime.IJavaObject
    {
        IBinder AsBinder();
    }

    public interface IBinder : Android.Runtime.IJavaObject
    {
        const int FirstCallTransaction = 0x00000001;
        const int InterfaceTransaction = 0x5F4E5446; // '_NTF'

        IInterface? QueryLocalInterface(string descriptor);

        bool Transact(int code, Parcel data, Parcel? reply, int flags);
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        private IInterface? owner;
        private string? descriptor;

        public void AttachInterface(IInterface owner, string descriptor)
        {
            this.owner = owner;
            this.descriptor = descriptor;
        }

        public IInterface? QueryLocalInterface(string descriptor) => descriptor == this.descriptor ? owner : null;

        public bool Transact(int code, Parcel data, Parcel? reply, int flags)
        {
            data.SetDataPosition(0);
            var handled = OnTransact(code, data, reply!, flags);
            reply?.SetDataPosition(0);
            return handled;
        }

        protected virtual bool OnTransact(int code, Parcel data, Parcel reply, int flags)
        {
            if (code == IBinder.InterfaceTransaction)
            {
                reply.WriteString(descriptor);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A binder of another process: it has no local interface, and a transaction copies the parcel
    /// across, runs on the other side, and brings an exception back in the reply as the binder
    /// driver does.
    /// </summary>
    public sealed class RemoteBinder : Java.Lang.Object, IBinder
    {
        private readonly Binder target;

        public RemoteBinder(Binder target)
        {
            this.target = target;
        }

        public IInterface? QueryLocalInterface(string descriptor) => null;

        public bool Transact(int code, Parcel data, Parcel? reply, int flags)
        {
            var remoteData = data.CopyAcross();
            var remoteReply = Parcel.Obtain();
            bool handled;
            try
            {
                handled = target.Transact(code, remoteData, remoteReply, flags);
            }
            catch (Exception ex)
            {
                remoteReply = Parcel.Obtain();
                remoteReply.WriteException(ex);
                handled = true;
            }
            reply?.TakeFrom(remoteReply.CopyAcross());
            return handled;
        }

        /// <summary>How a binder reaches the other side of a process boundary.</summary>
        public static IBinder? Across(IBinder? binder) => binder is Binder local ? new RemoteBinder(local) : binder;
    }

    /// <summary>
    /// The flat buffer that a transaction carries: values are read back in the order written, and
    /// binders travel in a table beside the bytes.
    /// </summary>
    public sealed class Parcel
    {
        private const int ExceptionSecurity = -1;
        private const int ExceptionIllegalState = -5;

        private MemoryStream buffer = new();
        private List<IBinder?> binders = new();

        public static Parcel Obtain() => new();

        public void Recycle()
        {
            buffer = new MemoryStream();
            binders = new List<IBinder?>();
        }

        public int DataPosition() => (int)buffer.Position;

        public void SetDataPosition(int position) => buffer.Position = position;

        public void WriteInt(int value) => buffer.Write(BitConverter.GetBytes(value));

        public int ReadInt()
        {
            Span<byte> bytes = stackalloc byte[4];
            return buffer.Read(bytes) == 4 ? BitConverter.ToInt32(bytes) : 0;
        }

        public void WriteFloat(float value) => WriteInt(BitConverter.SingleToInt32Bits(value));

        public float ReadFloat() => BitConverter.Int32BitsToSingle(ReadInt());

        public void WriteString(string? value)
        {
            if (value == null)
            {
                WriteInt(-1);
                return;
            }
            WriteInt(value.Length);
            buffer.Write(System.Text.Encoding.Unicode.GetBytes(value));
        }

        public string? ReadString()
        {
            var length = ReadInt();
            if (length < 0)
                return null;
            var bytes = new byte[length * 2];
            buffer.ReadExactly(bytes);
            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        public void WriteByteArray(byte[]? value)
        {
            WriteInt(value?.Length ?? -1);
            if (value != null)
                buffer.Write(value);
        }

        public byte[]? CreateByteArray()
        {
            var length = ReadInt();
            if (length < 0)
                return null;
            var value = new byte[length];
            buffer.ReadExactly(value);
            return value;
        }

        public void WriteIntArray(int[]? value) => WriteArray(value, WriteInt);

        public int[]? CreateIntArray() => CreateArray(ReadInt);

        public void WriteStringArray(string[]? value) => WriteArray(value, WriteString);

        public string[]? CreateStringArray() => CreateArray(() => ReadString()!);

        public void WriteInterfaceToken(string descriptor) => WriteString(descriptor);

        /// <summary>Refuses a parcel whose token names another interface.</summary>
        public void EnforceInterface(string descriptor)
        {
            var token = ReadString();
            if (token != descriptor)
                throw new SecurityException($"Binder invocation to an incorrect interface: expected {descriptor}, got {token}");
        }

        public void WriteStrongBinder(IBinder? binder)
        {
            binders.Add(binder);
            WriteInt(binders.Count - 1);
        }

        public IBinder? ReadStrongBinder()
        {
            var index = ReadInt();
            return index >= 0 && index < binders.Count ? binders[index] : null;
        }

        public void WriteNoException() => WriteInt(0);

        public void WriteException(Exception ex)
        {
            WriteInt(ex is SecurityException ? ExceptionSecurity : ExceptionIllegalState);
            WriteString(ex.Message);
        }

        /// <summary>Throws the exception that the other side wrote into this reply.</summary>
        public void ReadException()
        {
            var code = ReadInt();
            if (code == 0)
                return;
            var message = ReadString();
            if (code == ExceptionSecurity)
                throw new SecurityException(message);
            throw new InvalidOperationException(message);
        }

        /// <summary>A copy as the other process sees it: same bytes, binders made remote, read from the start.</summary>
        internal Parcel CopyAcross()
        {
            var copy = new Parcel();
            copy.buffer.Write(buffer.ToArray());
            copy.buffer.Position = 0;
            copy.binders = binders.Select(RemoteBinder.Across).ToList();
            return copy;
        }

        internal void TakeFrom(Parcel other)
        {
            buffer = other.buffer;
            binders = other.binders;
        }

        private void WriteArray<T>(T[]? value, Action<T> write)
        {
            WriteInt(value?.Length ?? -1);
            foreach (var item in value ?? Array.Empty<T>())
                write(item);
        }

        private T[]? CreateArray<T>(Func<T> read)
        {
            var length = ReadInt();
            if (length < 0)
                return null;
            var value = new T[length];
            for (var i = 0; i < length; i++)
                value[i] = read();
            return value;
        }
    }
}
