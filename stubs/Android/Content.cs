// Stand-in for Android.Content: the context that starts and binds services, and the intent that
// names one. A binder that BindService hands over comes from the service's process.
namespace Android.Content
{
    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    /// <summary>
    /// This stub Intent keeps only a package and an action. Android's Intent also carries a
    /// component, data, categories and extras.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public string? Package { get; private set; }

        public string? Action { get; private set; }

        public Intent SetPackage(string? packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetAction(string? action)
        {
            Action = action;
            return this;
        }
    }

    public interface IServiceConnection : Android.Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, Android.OS.IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    public abstract class Context : Java.Lang.Object
    {
        public abstract ComponentName? StartService(Intent service);

        public abstract bool BindService(Intent service, IServiceConnection conn, Bind flags);

        public abstract void UnbindService(IServiceConnection conn);
    }
}
