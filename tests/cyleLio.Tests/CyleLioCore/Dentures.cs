using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using devDept.Geometry;
using cyleLio.Core.Model;

namespace cyleLio.Tests.CyleLioCore
{
    /// <summary>Small teeth and dentures for the tests; pins the invariant culture for the test classes built on it.</summary>
    public abstract class CoreTestBase : IDisposable
    {
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        protected CoreTestBase()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>A 1 mm cube tooth with its corner at (x, y, z) and its frame on the cube's centre.</summary>
        internal static Tooth CubeTooth(string num, double x, double y = 0, double z = 0)
        {
            var tooth = new Tooth { Num = num };
            var box = Algorithm3D.Meshes.Box(x, y, z, x + 1, y + 1, z + 1);
            tooth.Vertices = box.Vertices;
            tooth.Triangles = box.Triangles;
            tooth.Position = new Point3D(x + 0.5, y + 0.5, z + 0.5);
            tooth.BuccalVector = new Vector3D(0, -1, 0);
            tooth.DistalVector = new Vector3D(1, 0, 0);
            tooth.ExtrusionVector = new Vector3D(0, 0, 1);
            return tooth;
        }

        /// <summary>Upper arch: 1.8 ("01") and 1.7 ("02"); lower arch: an empty slot, then 3.7 ("18").</summary>
        internal static Dent SmallDenture()
        {
            var dent = new Dent { Name = "D" };
            dent.UpperMandible = new Arch();
            dent.UpperMandible.Teeth.Add(CubeTooth("01", 0));
            dent.UpperMandible.Teeth.Add(CubeTooth("02", 2));
            dent.LowerMandible = new Arch();
            dent.LowerMandible.Teeth.Add(null);
            dent.LowerMandible.Teeth.Add(CubeTooth("18", 2, 0, -3));
            return dent;
        }

        /// <summary>The object as XmlSerializer writes it (a case file's text).</summary>
        internal static string Xml(object o)
        {
            var writer = new StringWriter();
            new XmlSerializer(o.GetType()).Serialize(writer, o);
            return writer.ToString();
        }

        /// <summary>A step with one ToothTreatInfo per slot of both arches (upper first).</summary>
        internal static DentalTreatmentStep StepWith32Infos()
        {
            var step = new DentalTreatmentStep();
            step.TreatInfos = new System.Collections.ObjectModel.ObservableCollection<ToothTreatInfo>();
            for (int i = 1; i <= 32; i++)
                step.TreatInfos.Add(new ToothTreatInfo { ToothNum = i.ToString("00") });
            return step;
        }
    }
}
