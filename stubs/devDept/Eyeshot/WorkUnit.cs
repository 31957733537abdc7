// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
// Background work units; here they run synchronously when DoWork is called.
namespace devDept.Eyeshot
{
    public abstract class WorkUnit
    {
        public bool Result { get; protected set; }

        /// <summary>Licence key for the work unit; the stand-in checks nothing.</summary>
        public void Unlock(string serialNumber) { }

        public abstract void DoWork();
    }
}
