/*
 * Drives arch adjustments through MethodInvoker and the shared IODataBuffer singleton, then checks
 * the results by refitting or measuring again. Each test fills the buffer's inputs, invokes a
 * method by name with type 1, and expects TransList to be the only changed property. It then
 * applies the returned transformations to its teeth. AdjustAndRefit does this for a whole arch and
 * returns the arc refitted from the moved teeth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Method;
using Xunit;

namespace cyleLio.Tests.MethodAlgorithm
{
    /// <summary>Arch adjustment as cyleLio's DentureEditorViewModel runs it: ToothList, GetArc, step at InputDoubleList[0], then TransList.</summary>
    public class FunctionTests
    {
        private static Arc AdjustAndRefit(string method, double step, bool upper)
        {
            // A fresh full arch; GetArc fits both arcs before the step, so the method starts from
            // them.
            var teeth = Teeth.FullArch();
            Measurement.GetArc();
            var buffer = IODataBuffer.Instance;
            // The step goes in front of the list, where the methods read it.
            buffer.InputDoubleList.Insert(0, step);
            MethodInvoker.Instance.InvokeMethod(method, 1);
            Assert.Equal("TransList", buffer.ChangedPropertyNames);
            Assert.False(Function.Instance.IsCalculatingOvertime);
            var trans = buffer.TransList;
            // Slots 0..15 belong to the upper jaw and 16..31 to the lower.
            for (int i = 0; i < 32; i++)
            {
                // Only the adjusted jaw moves; each transformation names its tooth.
                Assert.Equal(upper == i < 16, trans[i] != null);
                if (trans[i] == null) continue;
                Assert.Equal(teeth[i].number, trans[i].ToothNumber);
                teeth[i].TransformBy(trans[i].TransValue);
            }
            Measurement.GetArc();
            // Arc 0 is the upper jaw's arc and arc 1 the lower's.
            return buffer.ArcList[upper ? 0 : 1];
        }

        [Fact]
        public void ExpandUpperWidth_WidensTheFittedArcByTheStep()
        {
            Arc arc = AdjustAndRefit("AdjustUpperArcWidth", 0.2, true);
            Assert.Equal(Teeth.W + 0.2, arc.width, 9);
            // The fitted depth of this arch is D * 224 / 225 rather than D. The lower-depth test
            // starts from the same value, which shows that widening leaves the depth alone.
            Assert.Equal(Teeth.D * 224 / 225, arc.depth, 9);
        }

        [Fact]
        public void ContractLowerDepth_FlattensTheFittedArcByTheStep()
        {
            Arc arc = AdjustAndRefit("AdjustLowerArcDepth", -0.2, false);
            Assert.Equal(Teeth.D * 224 / 225 - 0.2, arc.depth, 9);
            // The depth step, in turn, leaves the width at W.
            Assert.Equal(Teeth.W, arc.width, 9);
        }

        // IPRSpaceManager.CloseSingleIPROrSpace: the pair and the target gap in, the teeth moved so the
        // gap measured again is the target (-0.1: 0.1 mm reduction between two teeth 1 mm apart).
        [Fact]
        public void AdjustToothPosition_BringsTheGapToTheTarget()
        {
            Teeth.FreshBuffer();
            var t1 = Teeth.Box(7, new Point3D(-1.5, -30, 0), 1, 1, 1);
            var t2 = Teeth.Box(8, new Point3D(1.5, -30, 0), 1, 1, 1);
            var buffer = IODataBuffer.Instance;
            buffer.PlaneList = new List<Plane> { Plane.XY, Plane.XY, Plane.XY };
            buffer.InputToothIndexs.Clear();
            buffer.InputToothIndexs.Add(7);
            buffer.InputToothIndexs.Add(8);
            buffer.InputDoubleList.Clear();
            buffer.InputDoubleList.Add(-0.1);
            // The method is looked up by this exact name string; teeth 7 and 8 are the pair, and
            // -0.1 is the target gap.
            MethodInvoker.Instance.InvokeMethod("調整牙坯位置", 1);
            Assert.Equal("TransList", buffer.ChangedPropertyNames);
            // Only the two named teeth get transformations.
            Assert.Equal(2, buffer.TransList.Count(t => t != null));
            t1.TransformBy(buffer.TransList[7].TransValue);
            t2.TransformBy(buffer.TransList[8].TransValue);
            Measurement.Instance.GetDiastema();
            // GetDiastema writes the measured gap into DoubleList[0].
            Assert.Equal(-0.1, buffer.DoubleList[0], 6);
        }

        [Fact]
        public void InvokeMethod_RejectsAnUnknownTypeOrName()
        {
            // Method type 2 is out of range, and an unknown name fails with
            // NullReferenceException.
            Assert.Throws<ArgumentOutOfRangeException>(() => MethodInvoker.Instance.InvokeMethod("AdjustUpperArcWidth", 2));
            Assert.Throws<NullReferenceException>(() => MethodInvoker.Instance.InvokeMethod("NoSuchMethod", 1));
            // An arch that would shrink to nothing is refused.
            Teeth.FullArch();
            Measurement.GetArc();
            // A step of -W would bring the lower width to zero.
            IODataBuffer.Instance.InputDoubleList.Insert(0, -Teeth.W);
            var e = Assert.Throws<TargetInvocationException>(() => MethodInvoker.Instance.InvokeMethod("AdjustLowerArcWidth", 1));
            // The call goes through reflection, so the method's ArgumentException arrives wrapped
            // as the inner exception.
            Assert.IsType<ArgumentException>(e.InnerException);
        }
    }
}
