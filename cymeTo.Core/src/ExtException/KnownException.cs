using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace cymeTo.Core.ExtException
{
    /// <summary>
    /// A failure of a known kind, with the tooth (as "1.8") concerned when the thrower knows it.
    /// </summary>
    public class KnownException : Exception
    {
        public KnownExceptionType ExceptionType { get; private set; }

        public string ToothNum { get; private set; }

        public KnownException(KnownExceptionType type) : this(type, null) { }

        // The boundary points the thrower gathers are read by nothing.
        public KnownException(KnownExceptionType type, string toothNum, Dictionary<Point3D, int> errorPoints) : this(type, toothNum) { }

        public KnownException(KnownExceptionType type, string toothNum)
            : base(string.IsNullOrEmpty(toothNum) ? type.ToString() : string.Format("{0}: tooth {1}", type, toothNum))
        {
            ExceptionType = type;
            ToothNum = toothNum;
        }
    }
}
