// Stand-in for the console's Microsoft.Xna.Framework.Storage: a small working replacement on
// this machine's file system. The one storage device is the folder "Storage" beside the
// program; a container is a folder inside it. Only the members the game calls.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Storage");

        // The folder is never pulled out, so the device never changes.
        public static event EventHandler<EventArgs> DeviceChanged { add { } remove { } }

        public bool IsConnected { get { return true; } }

        // The selector has one device to offer, so it picks it at once and calls back.
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((Task<object>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(new StorageContainer(this, Path.Combine(Root, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((Task<object>)result).Result;
        }

        static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<object> result = new TaskCompletionSource<object>(state);
            result.SetResult(value);
            if (callback != null)
                callback(result.Task);
            return result.Task;
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string folder;

        public StorageDevice StorageDevice { get; private set; }

        internal StorageContainer(StorageDevice device, string folder)
        {
            StorageDevice = device;
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(folder, file), mode, access);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public void Dispose() { }
    }
}
