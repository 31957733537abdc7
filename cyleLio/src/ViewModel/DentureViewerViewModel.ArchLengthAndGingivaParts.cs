/*
 * Fills arch-length measurements and builds per-step gingiva for a treatment plan.
 * SetArchLengthData fits a curve through one jaw's teeth. It then passes each same-position tooth
 * pair (canines, first premolars, second premolars, first molars) to
 * GetArchLengthDataWithToothList, which stores the pair's distance in a shared AOOData row.
 * CreatGingivaPart fills upperGingivaByStep and lowerGingivaByStep, keyed by step index, from a
 * saved gingiva file, a gingiva part directory, or fresh computation, in that order of preference.
 * Only steps that are multiples of gingivaStepInterval, plus the last step, are kept. Missing kept
 * steps are filled through FillLostGingiva and CalculateGingiva, but only after the gingiva planes
 * are set.
 */
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.View;
using cyleLio.View.DialogViews;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Point = devDept.Geometry.Point3D;
using cymeTo.Algorithm3D;
using cymeTo.MethodAlgorithm;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.CompilerServices;
using cymeTo.DynamicGingival;
using cymeTo.DynamicGingival.Model;
using cymeTo.DynamicGingiva.CloseTeeth;
using cymeTo.Core.Extensions;
using Tooth = cymeTo.MethodAlgorithm.Tooth;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region  3D测量
        /// <summary>
        /// Rebuilds the buffered Tooth for one block reference from clones of its referenced
        /// entity's mesh, position and axes, then overwrites that tooth's slot in
        /// IODataBuffer.Instance.ToothList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetToothDataToEditMap(ToothBlockReference tbr)
        {
            // The index is treated as 1-based below, so a result of 0 would address slot -1 and
            // throw.
            int toothIndex = GetIndexOfTooth(tbr.Num);
            Mesh meshRefed = tbr.EntityRefed.Clone() as Mesh;
            Point3D position = tbr.EntityRefed.Position.Clone() as Point3D;
            Vector3D zAxis = tbr.EntityRefed.BuccalVector.Clone() as Vector3D;
            Vector3D yAxis = tbr.EntityRefed.DistalVector.Clone() as Vector3D;
            Vector3D xAxis = tbr.EntityRefed.ExtrusionVector.Clone() as Vector3D;
            // The axes are passed in the order z = buccal, y = distal, x = extrusion, so swapping
            // arguments here changes the tooth's local frame.
            Tooth tooth = new Tooth(tbr.EntityRefed.Num, meshRefed, position, zAxis, yAxis, xAxis,
                     ClinicalType.Normal.ToString());
            // Refresh gets a clone of the facial axis point and the same mesh clone that the Tooth
            // was built with.
            tooth.Refresh(tbr.EntityRefed.FacialAxisPoint.Clone() as Point3D, meshRefed);
            IODataBuffer.Instance.ToothList[toothIndex - 1] = tooth;
        }

        //设置上下牙弓线测量值
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetArchLengthData(bool isUpper, List<ToothBlockReference> toothCollect, int mode)
        {
            // The curve and plane are rebuilt on every call. The four rows of the chosen jaw are
            // then overwritten in the field that mode selects.
            try
            {
                DentureEditBar _EditBar3D = cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D;

                // Only teeth of the requested jaw go into the curve and the pair lists.
                List<ToothBlockReference> correctTeeth = toothCollect.Where(e => e.IsUp == isUpper).ToList();
                // The plane is fitted to every non-external tooth in toothCollect, whichever jaw
                // it belongs to, unlike the curve points.
                Plane plane = _EditBar3D.GetPlaneByToothPoint(toothCollect.Where(e => e.IsExternal == false).ToList());
                List<Point3D> points = _EditBar3D.GetCurvePoints(correctTeeth, plane);
                Curve curve = _EditBar3D.CreateCurve(points);

                // Rows are created only once per jaw, while the list is still null. Later calls
                // reuse them, so values written with other modes survive.
                if (isUpper && WorkAreaVM.DentureEditorVM.UpperArchData == null)
                {
                    WorkAreaVM.DentureEditorVM.UpperArchData = new List<AOOData>();
                    // i runs over 3..6, so row 0 is the canines, row 1 the first premolars, row 2
                    // the second premolars and row 3 the first molars. This is the same order the
                    // assignments below rely on.
                    for (int i = 3; i <= 6; i++)
                    {
                        AOOData data = new AOOData();
                        // isUpper is true in this branch, so i = 3 gives the label "13 - 23".
                        data.ToothNum = string.Format("{0}{1} - {2}{3}", isUpper ? 1 : 3, i, isUpper ? 2 : 4, i);
                        WorkAreaVM.DentureEditorVM.UpperArchData.Add(data);
                    }
                }
                else if (!isUpper && WorkAreaVM.DentureEditorVM.LowerArchData == null)
                {
                    WorkAreaVM.DentureEditorVM.LowerArchData = new List<AOOData>();
                    for (int i = 3; i <= 6; i++)
                    {
                        AOOData data = new AOOData();
                        // isUpper is false in this branch, so i = 3 gives "33 - 43".
                        data.ToothNum = string.Format("{0}{1} - {2}{3}", isUpper ? 1 : 3, i, isUpper ? 2 : 4, i);
                        WorkAreaVM.DentureEditorVM.LowerArchData.Add(data);
                    }
                }

                // The last digit of a tooth's FDI number gives its position in the quadrant, so
                // %10 == 3 picks both canines.
                List<ToothBlockReference> cuspids = correctTeeth.Where(e => (e.FDINum.Replace(".", "").ToInt32() % 10) == 3).ToList();
                // Dots are removed before parsing, so an FDINum such as "1.4" becomes 14 and 14 %
                // 10 = 4 selects a first premolar.
                List<ToothBlockReference> firstPremolars = correctTeeth.Where(e => (e.FDINum.Replace(".", "").ToInt32() % 10) == 4).ToList();
                List<ToothBlockReference> secondPremolars = correctTeeth.Where(e => (e.FDINum.Replace(".", "").ToInt32() % 10) == 5).ToList();
                List<ToothBlockReference> firstMolars = correctTeeth.Where(e => (e.FDINum.Replace(".", "").ToInt32() % 10) == 6).ToList();

                // A group that does not hold exactly two teeth still gets written, with a length
                // of 0.0.
                if (isUpper)
                {
                    WorkAreaVM.DentureEditorVM.UpperArchData[0] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.UpperArchData[0], cuspids, curve, mode);
                    WorkAreaVM.DentureEditorVM.UpperArchData[1] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.UpperArchData[1], firstPremolars, curve, mode);
                    WorkAreaVM.DentureEditorVM.UpperArchData[2] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.UpperArchData[2], secondPremolars, curve, mode);
                    WorkAreaVM.DentureEditorVM.UpperArchData[3] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.UpperArchData[3], firstMolars, curve, mode);
                }
                else
                {
                    WorkAreaVM.DentureEditorVM.LowerArchData[0] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.LowerArchData[0], cuspids, curve, mode);
                    WorkAreaVM.DentureEditorVM.LowerArchData[1] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.LowerArchData[1], firstPremolars, curve, mode);
                    WorkAreaVM.DentureEditorVM.LowerArchData[2] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.LowerArchData[2], secondPremolars, curve, mode);
                    WorkAreaVM.DentureEditorVM.LowerArchData[3] = GetArchLengthDataWithToothList(WorkAreaVM.DentureEditorVM.LowerArchData[3], firstMolars, curve, mode);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Gets the straight-line distance between the two teeth after each facial axis point is
        /// moved to its nearest point on the curve. The result is a chord, not the length along the
        /// curve.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AOOData GetArchLengthDataWithToothList(AOOData data, List<ToothBlockReference> toothCollect, Curve curve, int mode)//mode：初始值、Smile值、医生值 
        {
            double archLength = 0.0;
            // Any count other than two, such as a missing or extra tooth, leaves archLength at
            // 0.0.
            if (toothCollect.Count == 2)
            {
                Point3D tooth1P = toothCollect[0].EntityRefed.FacialAxisPoint;
                Point3D tooth2P = toothCollect[1].EntityRefed.FacialAxisPoint;
                double dummy;
                // Project gives the curve parameter through the out argument. PointAt turns that
                // parameter back into the point on the curve.
                curve.Project(tooth1P, out dummy);
                tooth1P = curve.PointAt(dummy);

                curve.Project(tooth2P, out dummy);
                tooth2P = curve.PointAt(dummy);

                // For example, projected points (0,0,0) and (30,40,0) give 50.
                archLength = tooth1P.DistanceTo(tooth2P);
            }

            // Mode 1 writes both the smile and the doctor value. Any mode outside 0..2 leaves data
            // unchanged. The same object that was passed in is returned, so the caller's
            // assignment keeps the same row.
            switch (mode)
            {
                case 0: data.InitialValue = archLength; break;
                case 1:
                    data.SmileValue = archLength;
                    data.DoctorValue = archLength;
                    break;
                case 2: data.DoctorValue = archLength; break;
                default:
                    break;
            }

            return data;
        }

        #endregion

        #region 龈

        /// <summary>
        /// Rebuilds both per-step gingiva dictionaries and sets the UV and tooth materials first.
        /// It then loads or computes gingiva from the first source that exists: the saved gingiva
        /// file, the part directory, or the plan's teeth.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreatGingivaPart(List<ToothBlockReference> teethData)//创建牙龈
        {
            try
            {
                // Plans with five steps or fewer keep gingiva for every step. Otherwise gingivaStepInterval
                // keeps whatever value it already had, and it must not be zero, because it is used
                // as a divisor and modulus below.
                if (Plan.Steps.Count <= 5) gingivaStepInterval = 1;
                // Clearing first keeps the Add calls below from meeting keys left over from an
                // earlier call.
                upperGingivaByStep.Clear();
                lowerGingivaByStep.Clear();

                // The first step's UV string is used for all steps, and "1201" replaces an empty
                // or null value.
                if (String.IsNullOrEmpty(Plan.Steps.First().UpperGingivaUV))
                {
                    Dent.UpperGingivaUV = "1201";
                }
                else
                {
                    Dent.UpperGingivaUV = Plan.Steps.First().UpperGingivaUV;
                }
                if (String.IsNullOrEmpty(Plan.Steps.First().LowerGingivaUV))
                {
                    Dent.LowerGingivaUV = "1201";
                }
                else
                {
                    Dent.LowerGingivaUV = Plan.Steps.First().LowerGingivaUV;
                }
                // Tooth materials and surface bound points are set before any gingiva is loaded or
                // generated.
                GingivaWorkerManager.SetToothMaterial(teethData);//牙齿CME材质设置
                gingivaWorkerManager.SetSurfaceBoundPoint();

                if (File.Exists(WorkAreaVM.MainWindowVM.GingivaFileName))
                {

                    Dictionary<string, Tuple<Entity, Entity>> gingivaSurfaces = new Dictionary<string, Tuple<Entity, Entity>>();
                    // Keys are step NumStr values, and each value holds the upper surface first
                    // and the lower surface second.
                    gingivaSurfaces = GingivaTransporter.Instance.GingivaReaderFromLocalFile(WorkAreaVM.MainWindowVM.GingivaFileName);
                    foreach (var item in gingivaSurfaces)
                    {
                        // SingleOrDefault throws if two steps share a NumStr. A key that matches
                        // no step gives IndexOf(null), which is -1, and is skipped.
                        int suffixNum = Plan.Steps.IndexOf(Plan.Steps.Where(e => e.NumStr == item.Key).SingleOrDefault());
                        if (suffixNum < 0) continue;
                        // Only every gingivaStepInterval-th step and the last step keep a surface. Other
                        // saved steps are skipped, so the dictionaries stay keyed by step index
                        // and match what FillLostGingiva looks for.
                        if (suffixNum % gingivaStepInterval == 0 || suffixNum == Plan.Steps.IndexOf(Plan.Steps.Last()))
                        {
                            GingivaSurface upperSurface = item.Value.Item1 as GingivaSurface;
                            try
                            {
                                // The upper surface gets the upper material, the cover material
                                // and the upper UV string.
                                upperSurface.SetGingivaMaterialWithSurface(Helper.Gingival_Upper_DefaultMaterials, Helper.Gingival_Cover_DefaultMaterials, Dent.UpperGingivaUV);//设置上下牙龈
                            }
                            catch (Exception e)
                            {
                                if (Debugger.IsAttached) Debugger.Break();
                                throw e;
                            }

                            // The lower surface gets the lower material and the lower UV string,
                            // with the same cover material.
                            GingivaSurface lowerSurface = item.Value.Item2 as GingivaSurface;
                            (item.Value.Item2 as GingivaSurface).SetGingivaMaterialWithSurface(Helper.Gingival_Lower_DefaultMaterials, Helper.Gingival_Cover_DefaultMaterials, Dent.LowerGingivaUV);//设置下

                            upperGingivaByStep.Add(suffixNum, upperSurface);//添加
                            lowerGingivaByStep.Add(suffixNum, lowerSurface);//添加
                        }
                    }



                    // When the first step has no stored planes, they are rebuilt from a deep copy
                    // of gingivaBaseTeeth. Copying keeps the base teeth unchanged. This must run before
                    // FillLostGingiva, which reuses the plane state.
                    if (Plan.Steps.First().UpperPlane == null || Plan.Steps.First().LowerPlane == null)
                    {
                        // The deep copy goes to GenerationGingival without a step index.
                        List<ToothBase> teeth = null;
                        teeth = DeepCopyTeethArray(gingivaBaseTeeth);
                        GenerationGingival(teeth);
                    }
                    else
                    {
                        GingivaWorkerManager.SetUpperGingivaPlane(Plan.Steps.First().UpperPlane);
                        GingivaWorkerManager.SetLowerGingivaPlane(Plan.Steps.First().LowerPlane);
                    }


                    // A full set holds one surface per kept step plus the final step, estimated as
                    // Steps.Count / gingivaStepInterval + 1. For example, 12 steps with gingivaStepInterval = 3 give
                    // 5. When the final index is itself a multiple, this estimate can differ from
                    // the real count, and the fill pass then runs and recomputes only the keys
                    // that are absent.
                    if (upperGingivaByStep.Count != (Plan.Steps.Count / gingivaStepInterval) + 1)
                    {
                        FillLostGingiva(teethData, upperGingivaByStep.Keys.ToList(), DentalType.Maxillary);
                    }

                    if (lowerGingivaByStep.Count != (Plan.Steps.Count / gingivaStepInterval) + 1)
                    {
                        FillLostGingiva(teethData, lowerGingivaByStep.Keys.ToList(), DentalType.Mandibulary);
                    }
                }
                else if (Directory.Exists(GingivaPartDataPath))
                {
                    Dictionary<string, List<GingivaPart>> gingivaParts = new Dictionary<string, List<GingivaPart>>();

                    // The reader is given the plan steps, and results are keyed by step NumStr.
                    // Index 0 of each list is the upper part and index 1 the lower part.
                    gingivaParts = GingivaTransporter.Instance.GingivaPartReaderFromLocalFile(GingivaPartDataPath, Plan.Steps.ToList());//取得牙龈数据
                    foreach (var item in gingivaParts)
                    {
                        int suffixNum = Plan.Steps.IndexOf(Plan.Steps.Where(e => e.NumStr == item.Key).SingleOrDefault());
                        if (suffixNum < 0) continue;
                        if (suffixNum % gingivaStepInterval == 0 || suffixNum == Plan.Steps.IndexOf(Plan.Steps.Last()))
                        {
                            // Parts from the directory get no UV string, only the cover material.
                            GingivaPart upperGingivaPart = item.Value[0];
                            try
                            {
                                //改为Cover材质
                                upperGingivaPart.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                                // byLayer makes the part take its color from its layer rather than
                                // from the entity.
                                upperGingivaPart.ColorMethod = colorMethodType.byLayer;

                                //前后牙段一样，不需要YZ材质
                                upperGingivaPart.StepIndex = suffixNum;
                            }
                            catch (Exception e)
                            {
                                if (Debugger.IsAttached) Debugger.Break();
                                throw e;
                            }

                            GingivaPart lowerGingivaPart = item.Value[1];
                            lowerGingivaPart.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                            lowerGingivaPart.ColorMethod = colorMethodType.byLayer;
                            lowerGingivaPart.StepIndex = suffixNum; //前后牙段一样，不需要YZ材质
                            upperGingivaByStep.Add(suffixNum, upperGingivaPart);//添加
                            lowerGingivaByStep.Add(suffixNum, lowerGingivaPart);//添加
                        }
                    }

                    // The plane handling matches the file branch and also runs before the fill
                    // pass.
                    if (Plan.Steps.First().UpperPlane == null || Plan.Steps.First().LowerPlane == null)
                    {
                        List<ToothBase> teeth = null;
                        teeth = DeepCopyTeethArray(gingivaBaseTeeth);
                        GenerationGingival(teeth);
                    }
                    else
                    {
                        GingivaWorkerManager.SetUpperGingivaPlane(Plan.Steps.First().UpperPlane);
                        GingivaWorkerManager.SetLowerGingivaPlane(Plan.Steps.First().LowerPlane);
                    }

                    // The same expected-count check as in the file branch decides whether missing
                    // steps get computed.
                    if (upperGingivaByStep.Count != (Plan.Steps.Count / gingivaStepInterval) + 1)
                    {
                        FillLostGingiva(teethData, upperGingivaByStep.Keys.ToList(), DentalType.Maxillary);
                    }

                    if (lowerGingivaByStep.Count != (Plan.Steps.Count / gingivaStepInterval) + 1)
                    {
                        FillLostGingiva(teethData, lowerGingivaByStep.Keys.ToList(), DentalType.Mandibulary);
                    }
                }
                else
                {
                    // With no saved gingiva, every kept step is computed. Step 0 comes from a deep
                    // copy of the base teeth, and later steps come from CalculateGingiva, which
                    // applies that step's tooth transforms.
                    foreach (var item in Plan.Steps)
                    {
                        int suffixNum = Plan.Steps.IndexOf(item);
                        try
                        {
                            // The filter keeps the same steps as the loading branches: multiples
                            // of gingivaStepInterval plus the last step.
                            if (suffixNum < 0 || (suffixNum % gingivaStepInterval != 0 && suffixNum != Plan.Steps.IndexOf(Plan.Steps.Last()))) continue;

                            if (suffixNum == 0)
                            {
                                List<ToothBase> teeth = DeepCopyTeethArray(gingivaBaseTeeth);
                                GenerationGingival(teeth, suffixNum, DentalType.Anterior);
                            }
                            else
                            {
                                CalculateGingiva(teethData, suffixNum, DentalType.Anterior);
                            }

                        }
                        catch (Exception e)
                        {
                            if (Debugger.IsAttached) Debugger.Break();
                            throw e;
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                // The stack trace and message are logged before rethrowing, so the failure is
                // recorded even when the caller does not handle it.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Fills gaps for one jaw by recomputing each kept step whose index is not in existSuffixs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillLostGingiva(List<ToothBlockReference> teethData, List<int> existSuffixs, DentalType type)
        {
            // existSuffixs is a list taken before the loop and is not updated here. A missing kept
            // step therefore meets the Contains check once for each index that maps to it.
            for (int i = 0; i < Plan.Steps.Count; i++)
            {
                // Rounds the step index down to the nearest kept step, so with gingivaStepInterval = 3 the
                // indices 0..7 map to 0,0,0,3,3,3,6,6. The same kept step is checked once for each
                // index in its group, and the final step always keeps its own index.
                int suffixNum = (i == Plan.Steps.Count - 1) ? i : (i / gingivaStepInterval) * gingivaStepInterval;
                if (!existSuffixs.Contains(suffixNum))
                {
                    // type selects the jaw, Maxillary or Mandibulary, and is passed on to
                    // GenerationGingival.
                    CalculateGingiva(teethData, suffixNum, type);
                }
            }
        }

        /// <summary>
        /// Produces gingiva for one step by posing clones of the base teeth with that step's
        /// transforms and passing them to GenerationGingival.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateGingiva(List<ToothBlockReference> teethData, int suffixNum, DentalType type = DentalType.Anterior)//牙龈计算
        {
            try
            {
                try
                {

                    // Bound points are recomputed from the teeth of gingivaBaseTeeth on every call and
                    // written back onto them by index. GingivaInfor skips empty slots, so its
                    // BoundInfors line up with the non-null teeth, not with gingivaBaseTeeth itself.
                    List<ToothBase> baseTeeth = gingivaBaseTeeth.Where(t => t != null).ToList();
                    // The bound information is rebuilt from the base teeth on each call, not
                    // cached between steps.
                    GingivaInfor gi = new GingivaInfor(baseTeeth, 2.0, 0.4, 0, 3.0, 3.0, false, 0, null, 0);

                    // Bounds are joined in the order front, right, back, left. Null sides are
                    // skipped, so a tooth with no bounds gets an empty list.
                    for (int i = 0; i < gi.BoundInfors.Count; i++)
                    {
                        BoundInfor bi = gi.BoundInfors[i];
                        List<Point3D> bi_BoundPoints = new List<Point3D>();
                        if (bi.FrontBounds != null)
                        {
                            bi_BoundPoints.AddRange(bi.FrontBounds);
                        }
                        if (bi.RightBounds != null)
                        {
                            bi_BoundPoints.AddRange(bi.RightBounds);
                        }
                        if (bi.BackBounds != null)
                        {
                            bi_BoundPoints.AddRange(bi.BackBounds);
                        }
                        if (bi.LeftBounds != null)
                        {
                            bi_BoundPoints.AddRange(bi.LeftBounds);
                        }

                        // baseTeeth[i] assumes that BoundInfors has no more entries than there are
                        // non-null base teeth.
                        baseTeeth[i].BoundPoints = bi_BoundPoints;
                    }

                    // suffixNum must be a valid index into Plan.Steps, which FillLostGingiva and
                    // CreatGingivaPart both ensure.
                    StepBase stepData = Plan.Steps[suffixNum];
                    List<ToothBase> newTeeth = new List<ToothBase>();
                    // The step's transforms are keyed by block name and resolved against the
                    // plan's denture.
                    var toothTranssDictionary = stepData.GetTransInfoDictionaryWithDent(Plan.Denture);
                    foreach (var blockReference in teethData)
                    {
                        // Only teeth that have a transform in this step, and whose current
                        // TransformationEnhance is != that transform, are posed. Other teeth are
                        // left out of newTeeth altogether.
                        if (toothTranssDictionary.Keys.Contains(blockReference.BlockName) && blockReference.TransformationEnhance != toothTranssDictionary[blockReference.BlockName])
                        {
                            // A clone of the stored transformation is applied, not the stored
                            // object itself.
                            Transformation transform = toothTranssDictionary[blockReference.BlockName].Clone() as Transformation;
                            // This throws if gingivaBaseTeeth has no tooth with this Num, or has more
                            // than one.
                            var tb = baseTeeth.Where(m => m.Num == blockReference.EntityRefed.Num).SingleOrDefault().Clone() as ToothBase;
                            // The transform is applied to a clone, so gingivaBaseTeeth stays in its base
                            // pose for later steps.
                            tb.TransformBy(transform);
                            newTeeth.Add(tb);
                        }
                    }

                    // The step index and jaw type go to GenerationGingival together with only the
                    // posed teeth.
                    GenerationGingival(newTeeth, suffixNum, type);

                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    throw e;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        #endregion
    }
}
