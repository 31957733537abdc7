/*
 * Produces a fresh step of the same concrete kind as an existing one and fills it with copies of
 * that step's per-tooth treatment data. CreateStep maps a type to a new instance, and
 * CreateStepBaseOnStep uses it, then copies the order type, the key flag and each ToothTreatInfo
 * in index order.
 */
using cymeTo.Core.Extensions;
using System;
using System.Collections.ObjectModel;

namespace cyleLio.Core.Model
{
    public class StepFactory
    {
        public static StepBase CreateStep(Type type)
        {
            StepBase step = null;
            // Types must match exactly: only DentalTreatmentStep and InsertCompareStep are
            // recognised, and any other type, including a subclass of either, yields null.
            if (type==typeof(DentalTreatmentStep))
            {
                step = new DentalTreatmentStep();
            }
            if (type==typeof(InsertCompareStep))
            {
                step = new InsertCompareStep();
            }
            return step;
        }

        public static StepBase CreateStepBaseOnStep(StepBase source,bool isKey=false)
        {
            try
            {

                StepBase step = null;
                // An unsupported source type gives null, which is returned as is with nothing
                // copied; a null source throws when GetType is called.
                step = CreateStep(source.GetType());
                if (step != null)
                {
                    step.TreatInfos = new ObservableCollection<ToothTreatInfo>();
                    // Only turns the flag on; with isKey false the new step keeps whatever IsKey
                    // its constructor gave it.
                    if (isKey)
                    {
                        step.IsKey = isKey;
                    }
                    //Must let keystep has the same StepOrderType
                    step.StepOrderType = source.StepOrderType;
                    for (int i = 0; i < source.TreatInfos.Count; i++)
                    {
                        ToothTreatInfo info = new ToothTreatInfo();

                        info.Translation = source.TreatInfos[i].Translation.DeepClone();
                        info.Rotation = source.TreatInfos[i].Rotation.DeepClone();
                        // The two flags are copied only when set, so a false source flag leaves
                        // the new ToothTreatInfo's default.
                        if (source.TreatInfos[i].IsMissing)
                        {
                            info.IsMissing = true;
                        }
                        if (source.TreatInfos[i].IsExelcymosis)
                        {
                            info.IsExelcymosis = true;
                        }
                        // The as cast gives null if Clone returns something other than a
                        // Transformation; members not assigned here keep the new instance's
                        // defaults.
                        info.RealTrans = source.TreatInfos[i].RealTrans.Clone() as devDept.Geometry.Transformation;
                        info.RealTransformation = source.TreatInfos[i].RealTransformation.Clone() as devDept.Geometry.Transformation;
                        // Appended in source order, so index i in both steps refers to the same
                        // entry.
                        step.TreatInfos.Add(info);
                    }

                }
                return step;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }

    }

}
