/*
 * Holds a treatment step's per-tooth entries in TreatInfos, which the constructor creates empty
 * and InitTransInfo fills with one entry per tooth number from 1 to 32. Clone copies those entries
 * into a new step along with its four flags, and the static factory builds a step marked as key.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    public class InsertCompareStep : StepBase
    {
        public InsertCompareStep()
            : base()
        {
            TreatInfos = new ObservableCollection<ToothTreatInfo>();

        }

        /// <summary>
        /// Copies the tooth entries deeply and the flags directly, as DentalTreatmentStep.Clone does.
        /// </summary>
        public override object Clone()
        {
            InsertCompareStep step = new InsertCompareStep();
            if (TreatInfos != null)
            {
                foreach (ToothTreatInfo info in TreatInfos)
                {
                    step.TreatInfos.Add((ToothTreatInfo)info.Clone());
                }
            }
            step.IsInitial = IsInitial;
            step.IsKey = IsKey;
            step.IsFinal = IsFinal;
            step.IsOver = IsOver;
            return step;
        }

        public static InsertCompareStep GenerateCompareKeyStep(StepBase step)
        {
            // The result has IsKey set and an empty TreatInfos, whatever step is passed in.
            var keyStep = new InsertCompareStep();
            keyStep.IsKey = true;
            return keyStep;
        }

        public void InitTransInfo(IList<ToothBase> toothList)
        {
            var sorttooth = from tooth in toothList orderby (tooth.Num) select tooth;
            toothList = sorttooth.ToList();
            // The entry at index i-1 describes tooth number i, so teeth numbered 1 to 31 without
            // 16 give a missing entry at index 15.
            for (int i = 1; i <= 32; i++)
            {
                ToothTreatInfo info = new ToothTreatInfo();
                // SingleOrDefault throws if two teeth share the same number.
                if (toothList.SingleOrDefault(item => item.Num.ToInt32() == i) == null)
                {
                    //缺失牙,pos为默认值
                    info.IsMissing = true;
                }
                else
                {
                    // Only present teeth get zero rotation and translation; missing entries keep
                    // their default values.
                    info.Rotation = new Vector3D(0, 0, 0);
                    info.Translation = new Vector3D(0, 0, 0);
                }
                // Entries are appended to what TreatInfos already holds, so a second call leaves
                // 64 entries.
                TreatInfos.Add(info);
            }
        }

        public override OrderType GetOrderTypeWithStep(DentalPlan plan)
        {
            // The plan is not read, so every step of this type reports NormalAligner.
            OrderType type = OrderType.NormalAligner;

            return type;
        }
    }
}
