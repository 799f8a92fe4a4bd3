// Stand-in for the control system's S+ runtime (Crestron.SimplSharp): an event and a mutex on
// System.Threading, for the module's __CEvent__ and __CMutex__ wrappers.
using System.Threading;

namespace Crestron.SimplSharp
{
    public class CEvent
    {
        private readonly AutoResetEvent handle = new AutoResetEvent(false);

        public bool Set() { return handle.Set(); }
        public bool Reset() { return handle.Reset(); }
        public bool Wait(int timeOutInMs) { return handle.WaitOne(timeOutInMs); }
    }

    public class CMutex
    {
        private readonly Mutex mutex = new Mutex();

        public bool WaitForMutex() { return mutex.WaitOne(); }
        public void ReleaseMutex() { mutex.ReleaseMutex(); }
        public void Close() { mutex.Close(); }
    }
}
