using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace cymeTo.Core.ExtException
{
    /// <summary>
    /// A failure of a known kind, with the tooth (as "1.8") and the boundary points concerned
    /// when the thrower knows them.
    /// </summary>
    public class KnownException : Exception
    {
        public KnownExceptionType ExceptionType { get; private set; }

        public string ToothNum { get; private set; }

        public Dictionary<Point3D, int> ErrorPoints { get; private set; }

        public KnownException(KnownExceptionType type) : this(type, null, null) { }

        public KnownException(KnownExceptionType type, string toothNum) : this(type, toothNum, null) { }

        public KnownException(KnownExceptionType type, string toothNum, Dictionary<Point3D, int> errorPoints)
            : base(string.IsNullOrEmpty(toothNum) ? type.ToString() : string.Format("{0}: tooth {1}", type, toothNum))
        {
            ExceptionType = type;
            ToothNum = toothNum;
            ErrorPoints = errorPoints;
        }
    }
}
