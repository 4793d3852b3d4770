// Stand-in for the control processor's SIMPL+ runtime (no registry serves it): the thread types
// the module's nested __CEvent__ and __CMutex__ build on.
namespace Crestron.SimplSharp
{
    /// <summary>The module creates one and never enters it.</summary>
    public class CCriticalSection { }

    public class CEvent
    {
        readonly AutoResetEvent handle = new(false);

        public void Close() => handle.Close();

        public bool Reset() => handle.Reset();

        public bool Set() => handle.Set();

        public bool Wait(int timeOutInMs) => handle.WaitOne(timeOutInMs);
    }

    public class CMutex
    {
        readonly Mutex mutex = new();

        public void Close() => mutex.Close();

        public void ReleaseMutex() => mutex.ReleaseMutex();

        public bool WaitForMutex() => mutex.WaitOne();
    }
}

// The module names this namespace only; a namespace is only seen from outside through a type in it.
namespace Amib.Threading
{
    internal static class NamespaceMarker { }
}
