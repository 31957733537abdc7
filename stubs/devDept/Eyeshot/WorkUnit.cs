// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
// Background work units; here they run synchronously when DoWork is called.
using System;

namespace devDept.Eyeshot
{
    public abstract class WorkUnit
    {
        public bool Result { get; protected set; }
        public bool Cancelled { get; protected set; }
        public Exception Error { get; protected set; }

        /// <summary>Licence key for the work unit; the stand-in checks nothing.</summary>
        public void Unlock(string serialNumber) { }

        public abstract void DoWork();
    }

    public class WorkCompletedEventArgs : EventArgs
    {
        public WorkCompletedEventArgs(WorkUnit workUnit) { WorkUnit = workUnit; }
        public WorkUnit WorkUnit { get; private set; }
    }

    public class WorkFailedEventArgs : EventArgs
    {
        public WorkFailedEventArgs(WorkUnit workUnit, Exception error) { WorkUnit = workUnit; Error = error; }
        public WorkUnit WorkUnit { get; private set; }
        public Exception Error { get; private set; }
    }

    public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);
    public delegate void WorkFailedEventHandler(object sender, WorkFailedEventArgs e);
}
