using System;
using System.Reflection;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Method;
using Xunit;

namespace cyleLio.Tests.MethodAlgorithm
{
    /// <summary>Arch adjustment as 012's DentureEditorViewModel runs it: ToothList, GetArc, step at InputDoubleList[0], then TransList.</summary>
    [Collection("IODataBuffer")]
    public class FunctionTests
    {
        private static Arc AdjustAndRefit(string method, double step, bool upper)
        {
            var teeth = Teeth.FullArch();
            Measurement.GetArc();
            var buffer = IODataBuffer.Instance;
            buffer.InputDoubleList.Insert(0, step);
            MethodInvoker.Instance.InvokeMethod(method, 1);
            Assert.Equal("TransList", buffer.ChangedPropertyNames);
            Assert.False(Function.Instance.IsCalculatingOvertime);
            var trans = buffer.TransList;
            for (int i = 0; i < 32; i++)
            {
                // Only the adjusted jaw moves; each transformation names its tooth.
                Assert.Equal(upper == i < 16, trans[i] != null);
                if (trans[i] == null) continue;
                Assert.Equal(teeth[i].number, trans[i].ToothNumber);
                teeth[i].TransformBy(trans[i].TransValue);
            }
            Measurement.GetArc();
            return buffer.ArcList[upper ? 0 : 1];
        }

        [Fact]
        public void ExpandUpperWidth_WidensTheFittedArcByTheStep()
        {
            Arc arc = AdjustAndRefit("AdjustUpperArcWidth", 0.2, true);
            Assert.Equal(Teeth.W + 0.2, arc.width, 9);
            Assert.Equal(Teeth.D * 224 / 225, arc.depth, 9);
        }

        [Fact]
        public void ContractLowerDepth_FlattensTheFittedArcByTheStep()
        {
            Arc arc = AdjustAndRefit("AdjustLowerArcDepth", -0.2, false);
            Assert.Equal(Teeth.D * 224 / 225 - 0.2, arc.depth, 9);
            Assert.Equal(Teeth.W, arc.width, 9);
        }

        [Fact]
        public void InvokeMethod_RejectsAnUnknownTypeOrName()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => MethodInvoker.Instance.InvokeMethod("AdjustUpperArcWidth", 2));
            Assert.Throws<NullReferenceException>(() => MethodInvoker.Instance.InvokeMethod("NoSuchMethod", 1));
            // An arch that would shrink to nothing is refused.
            Teeth.FullArch();
            Measurement.GetArc();
            IODataBuffer.Instance.InputDoubleList.Insert(0, -Teeth.W);
            var e = Assert.Throws<TargetInvocationException>(() => MethodInvoker.Instance.InvokeMethod("AdjustLowerArcWidth", 1));
            Assert.IsType<ArgumentException>(e.InnerException);
        }
    }
}
