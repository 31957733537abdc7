/*
 * Computes the IPR or space values between neighbouring teeth and keeps them in a shared,
 * observable list of tooth pairs. GenerationIprSiteInfos pairs each tooth with the next present
 * tooth in its arch. RebuildNewIprInfo replaces IPRSiteInfos with those pairs, carries ProValue
 * over, and fills the values through GetAllIPRSpaceValueWithDentalKind. Each value comes from
 * GetSingleIPRSpaceValue, which resolves the two meshes and a direction in the arch plane, and
 * GetDiastema, which measures the signed gap along that direction. Instance creates one object on
 * first use, so the threshold and the lists persist between callers until Reset.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core.Model;using cyleLio.Model;
using cymeTo.Algorithm3D;
using cymeTo.Core.Extensions;
using cymeTo.MethodAlgorithm;
using Tooth = cymeTo.MethodAlgorithm.Tooth;
using System;
using static cymeTo.Core.Extensions.StringExtensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Cursor = System.Windows.Input.Cursor;

namespace cyleLio.Core.Utilities
{
    public class IPRSpaceManager : INotifyPropertyChanged
    {
        private static IPRSpaceManager instance;
        public static IPRSpaceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IPRSpaceManager();
                }
                return instance;
            }
        }

        public double MaxIprValue { get; set; } = 0.5;

        private ObservableCollection<IPRSiteInfo> iprSiteInfos;
        /// <summary>
        /// The setter raises PropertyChanged only when a different collection reference is
        /// assigned; item changes notify only through the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<IPRSiteInfo> IPRSiteInfos
        {
            get
            {
                return iprSiteInfos;
            }
            set
            {
                if (iprSiteInfos!=value)
                {
                    iprSiteInfos = value;
                    OnPropertyChanged("IPRSiteInfos");
                }
            }
        }


        private List<IPRSiteInfo> firstIprSiteInfos;
        /// <summary>
        /// The setter stores a copy: each entry gets a new IPRSiteInfo with the same ToothOne and
        /// ToothTwo references and a new IPR carrying the tooth numbers and value, so later edits
        /// to the source IPR objects do not reach this list.
        /// </summary>
        public List<IPRSiteInfo> FirstIprSiteInfos
        {
            get
            {
                return firstIprSiteInfos;
            }
            set
            {
                if (firstIprSiteInfos!=value)
                {
                    firstIprSiteInfos = new List<IPRSiteInfo>();
                    for (int i = 0; i < value.Count; i++)
                    {
                        // An entry whose copy throws is left out and the loop continues, so the
                        // stored list can be shorter than the input.
                        try
                        {
                            IPRSiteInfo iRSiteInfo = new IPRSiteInfo()
                            {
                                ToothOne = value[i].ToothOne,
                                ToothTwo = value[i].ToothTwo,
                                IPR = value[i].IPR==null?null:new IPR(value[i].IPR.Tooth1Num, value[i].IPR.Tooth2Num, 0)
                                {
                                    Value=value[i].IPR.Value
                                }
                            };
                            firstIprSiteInfos.Add(iRSiteInfo);
                        }
                        catch (Exception e)
                        {
                            if (Debugger.IsAttached) Debugger.Break();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A computed value whose absolute size is below this threshold clears the pair's IPR in
        /// GetAllIPRSpaceValueWithDentalKind.
        /// </summary>
        public double IPROrSpaceMinAbsValue
        {
            get;set;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// IPROrSpaceMinAbsValue and FirstIprSiteInfos keep their values. RebuildNewIprInfo cannot
        /// run right after Reset, because it copies IPRSiteInfos, which is then null.
        /// </summary>
        public void Reset()
        {
            IPRSiteInfos = null;
            MaxIprValue = 0.5;
        }


        /// <summary>
        /// Numbers 1–16 form one arch and 17–32 the other, and a pair never crosses between them.
        /// Each present tooth pairs with the next present number, skipping gaps: with 3 and 5
        /// present and 4 absent, the pair is 3–5. SingleOrDefault throws when two teeth share a
        /// number.
        /// </summary>
        public List<IPRSiteInfo> GenerationIprSiteInfos(List<ToothBase> toothbaseBrList)
        {
            var temp = new List<ToothBase>(toothbaseBrList);

            temp.RemoveAll(item=> item is Vacuoles);

            var result = new List<IPRSiteInfo>();
            for (int index = 1; index < 32; index++)
            {
                // 16 ends the first arch, so it cannot start a pair, but it can still be the
                // partner of 15.
                if (index == 16) continue;
                var pickedTeeth1 = temp.SingleOrDefault(br => br.Num.ToInt32() == index);
                ToothBase pickedTeeth2 = null;
                if (pickedTeeth1 == null)
                    continue;
                while (true)
                {
                    index += 1;
                    pickedTeeth2 = temp.SingleOrDefault(br => br.Num.ToInt32() == index);
                    if (pickedTeeth2 != null) break;
                    if (pickedTeeth1.Num.ToInt32() < 16 && index == 16) break;
                    if (pickedTeeth1.Num.ToInt32() > 16 && index == 32) break;
                }
                // No partner before the arch end: index stays at 16 or 32, so the outer loop
                // resumes at 17 or finishes.
                if (pickedTeeth2 == null) continue;

                IPRSiteInfo iprSiteInfo = new IPRSiteInfo()
                {
                    ToothOne = new ToothBaseBlockReference(pickedTeeth1),
                    ToothTwo = new ToothBaseBlockReference(pickedTeeth2),
                    Visible = pickedTeeth1.Visible && pickedTeeth2.Visible
                };
                result.Add(iprSiteInfo);
                // Steps back so the loop increment lands on the partner, which then starts the
                // next pair. For pair 3–5, index goes 5 → 4 → 5.
                index -= 1;
            }

            return result;
        }

        /// <summary>
        /// Unlike GenerationIprSiteInfos, this method removes Vacuoles entries from targetList
        /// itself. A pair that falls below the threshold but has a nonzero ProValue still gets an
        /// IPR, holding the raw value, and NaN is stored as 0.
        /// </summary>
        public void RebuildNewIprInfo(List<ToothBase> targetList)
        {
            try
            {
                targetList.RemoveAll(item=> item is Vacuoles);
                // The old items are kept so their ProValue can be carried over; throws when
                // IPRSiteInfos is null.
                var tempIprSiteInfoList = new List<IPRSiteInfo>(IPRSiteInfos);
                IPRSiteInfos.Clear();
                IPRSiteInfos = new ObservableCollection<IPRSiteInfo>(GenerationIprSiteInfos(targetList));
                tempIprSiteInfoList.ForEach(item =>
                {
                    IPRSiteInfos.ToList().ForEach(tempItem =>
                    {
                        // Matching uses ToothOne only. If tooth 4 is removed, the new pair 3–5
                        // still inherits the ProValue of the old pair 3–4.
                        if (tempItem.ToothOne.FDINum.Equals(item.ToothOne.FDINum))
                        {
                            tempItem.ProValue = item.ProValue;
                        }
                    });
                });
                GetAllIPRSpaceValueWithDentalKind(IPRSiteInfos, DentalUpperLowerKind.Both);
                IPRSiteInfos.ToList().ForEach(item =>
                {
                    if (item.IPR == null && item.ProValue != 0)
                    {
                        item.IPR = new IPR();
                        double singIPRSpaceValue = GetSingleIPRSpaceValue(item);
                        // NaN comes from GetDiastema when no facing vertex pairs are found.
                        if (singIPRSpaceValue.ToString().Equals(double.NaN.ToString()))
                        {
                            singIPRSpaceValue = 0;
                        }
                        item.IPR.Value = singIPRSpaceValue;
                    }
                });
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        /// <summary>
        /// Pairs are processed in parallel, and each body writes only its own item's IPR. With
        /// Upper or Lower, pairs whose IsUpper does not match are skipped; Both and any other kind
        /// process all pairs. NaN always clears IPR, because Math.Abs(NaN) &gt;= x is false.
        /// </summary>
        public void GetAllIPRSpaceValueWithDentalKind(ObservableCollection<IPRSiteInfo> iprSiteInfos, DentalUpperLowerKind dentalKind)
        {

            // Cancels after 20,000 ms. Pairs finished before that keep their new values, and the
            // cancellation is rethrown as a plain Exception.
            var source = new CancellationTokenSource(2000*10);
            var token = source.Token;
            ParallelOptions options = new ParallelOptions();
            options.CancellationToken = token;
            try
            {
                Parallel.ForEach(iprSiteInfos, options, item =>
                {
                    switch (dentalKind)
                    {
                        case DentalUpperLowerKind.Upper:
                            if (item.IsUpper == false) return;
                            break;
                        case DentalUpperLowerKind.Lower:
                            if (item.IsUpper == true) return;
                            break;
                        case DentalUpperLowerKind.Both:
                            break;
                        default:
                            break;
                    }


                    #region 计算值
                    double value = GetSingleIPRSpaceValue(item);
                    if (Math.Abs(value) >= IPROrSpaceMinAbsValue)
                    {
                        if (item.IPR == null)
                            item.IPR = new IPR();
                        item.IPR.Value = value;
                    }
                    else
                    {
                        item.IPR = null;
                    }
                    #endregion
                });
            }
            catch (OperationCanceledException e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw new Exception("OperationCanceledException");
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }


        /// <summary>
        /// 获取当前两牙之间的IPR，单位（mm）
        /// </summary>
        /// <param name="iprSiteInfo"></param>
        /// <returns></returns>
        public double GetSingleIPRSpaceValue(IPRSiteInfo iprSiteInfo)
        {
            // EntityRefed is passed through; if either entity is null, the overload below falls
            // back to IODataBuffer.
            var toothBaseBR1 = iprSiteInfo.ToothOne;
            var toothBaseBR2 = iprSiteInfo.ToothTwo;
            if (toothBaseBR1==null|| toothBaseBR2 == null)
                 throw new ArgumentNullException();
            return GetSingleIPRSpaceValue(toothBaseBR1.Num, toothBaseBR2.Num,toothBaseBR1.EntityRefed,toothBaseBR2.EntityRefed);
        }


        /// <summary>
        /// Tooth numbers are 1-based; subtracting 1 gives the ToothList index, and indices below 16
        /// (teeth 1–16) select the first PlaneList entry. When both ToothBase objects are given,
        /// fresh Tooth copies are built from them instead.
        /// </summary>
        public double GetSingleIPRSpaceValue(string toothNum1, string toothNum2, ToothBase t1 = null, ToothBase t2 = null)
        {

            int tI1 = toothNum1.ToInt32() - 1;
            int tI2 = toothNum2.ToInt32() - 1;


            Tooth tooth1;Tooth tooth2;
            if (t1==null || t2 == null)
            {
                tooth1 = IODataBuffer.Instance.ToothList[tI1];
                tooth2 = IODataBuffer.Instance.ToothList[tI2];
            }
            else
            {
                GetTargetToothsByToothBase(t1, t2,out tooth1,out tooth2);
            }


            if (tooth1 == null || tooth2 == null)
            {
                throw new ArgumentNullException("Target tooth is null");
            }


            Plane axisPlane = tI1 < 16 ? IODataBuffer.Instance.PlaneList[0] : IODataBuffer.Instance.PlaneList[1];
            if (axisPlane == null)
            {
                throw new ArgumentNullException("The arch plane is null");
            }

            Point3D pCenter1 = new Point3D();
            Point3D pCenter2 = new Point3D();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                pCenter1 += tooth1.Vertices[i];
            }
            pCenter1 = pCenter1 / tooth1.Vertices.Length;
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                pCenter2 += tooth2.Vertices[i];
            }
            pCenter2 = pCenter2 / tooth2.Vertices.Length;

            // Both vertex centroids are projected onto the arch plane, so vec lies in that plane
            // and runs from tooth1 toward tooth2.
            Vector3D vec = new Vector3D(axisPlane.PointAt(axisPlane.Project(pCenter1)), axisPlane.PointAt(axisPlane.Project(pCenter2)));
            vec.Normalize();

            return GetDiastema(tooth1, tooth2, vec);
        }


        /// <summary>
        /// 获取两牙之间的散点值（mm）
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <param name="vec"></param>
        /// <returns></returns>
        public double GetDiastema(Tooth tooth1, Tooth tooth2, Vector3D vec)
        {
            // This is the cell size of the 2D grid used to match vertices that lie opposite each
            // other. The method returns the smallest signed gap along vec: positive means space,
            // negative means overlap, and NaN means no pair was found.
            double valueX = 0.2;

            if (tooth1 == null)
            {
                throw new ArgumentException("牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("牙齿2为空");
            }

            if (vec == null||vec==Point3D.Origin)
            {
                throw new ArgumentException("方向为空");
            }



            Point3D pCenter1 = new Point3D();
            Point3D pCenter2 = new Point3D();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                pCenter1 += tooth1.Vertices[i];
            }
            pCenter1 = pCenter1 / tooth1.Vertices.Length;
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                pCenter2 += tooth2.Vertices[i];
            }
            pCenter2 = pCenter2 / tooth2.Vertices.Length;

            // plane1 faces tooth2 and plane2 faces tooth1, so the positive-distance filters below
            // keep the halves of each mesh that face the other tooth.
            Plane plane1 = new Plane(pCenter1, vec);
            Plane plane2 = new Plane(pCenter2, vec * -1);

            List<int> index1 = new List<int>();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                if (tooth1.Vertices[i].DistanceTo(plane1) > 0)
                    index1.Add(i);
            }

            List<int> index2 = new List<int>();

            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                if (tooth2.Vertices[i].DistanceTo(plane2) > 0)
                    index2.Add(i);
            }

            Dictionary<Point2D, List<List<int>>> dic = new Dictionary<Point2D, List<List<int>>>();
            for (int i = 0; i < index1.Count; i++)
            {
                Point2D key = plane1.Project(tooth1.Vertices[index1[i]]);
                key = NormalizePointDouble(key, valueX);
                if (!dic.ContainsKey(key))
                    dic.Add(key, new List<List<int>>() { new List<int>(), new List<int>()});
                dic[key][0].Add(index1[i]);
            }
            for (int i = 0; i < index2.Count; i++)
            {
                // tooth2 is also projected onto plane1 so both teeth share one 2D frame; its
                // vertices are kept only in cells tooth1 already occupies.
                Point2D key = plane1.Project(tooth2.Vertices[index2[i]]);
                key = NormalizePointDouble(key, valueX);
                if (dic.ContainsKey(key))
                    dic[key][1].Add(index2[i]);
            }

            List<double> distList = new List<double>();
            foreach (var item in dic.Keys)
            {
                List<int> tooth1Indices = dic[item][0];
                List<int> tooth2Indices = dic[item][1];
                for (int i = 0; i < tooth1Indices.Count; i++)
                {
                    // Angles above π/2 are folded, so a tooth2 vertex behind the tooth1 vertex
                    // competes equally with one ahead of it.
                    double lastAngle = double.MaxValue;
                    double lastDist = double.NaN;
                    for (int j = 0; j < tooth2Indices.Count; j++)
                    {
                        Vector3D vecTemp = new Vector3D(tooth1.Vertices[tooth1Indices[i]], tooth2.Vertices[tooth2Indices[j]]);
                        double dist = vecTemp.Length;
                        vecTemp.Normalize();
                        double angle = Vector3D.AngleBetween(vec, vecTemp);
                        if (angle > Math.PI - angle)
                        {
                            angle = Math.PI - angle;
                        }

                        if (angle < lastAngle)
                        {
                            lastAngle = angle;
                            // This is the signed projection onto vec. With vec (1,0,0) and the
                            // tooth1 vertex at the origin, a tooth2 vertex at (0.3,0.1,0) gives
                            // 0.316·cos ≈ 0.3 of space, while one at (-0.2,0,0) gives -0.2, an
                            // overlap.
                            lastDist = dist * Math.Cos(Vector3D.AngleBetween(vecTemp, vec));
                        }
                    }

                    // lastDist stays NaN only when the cell holds no tooth2 vertices.
                    if (!double.IsNaN(lastDist))
                    {
                        distList.Add(lastDist);
                    }
                }
            }

            if (distList.Count == 0)
                return double.NaN;
            // After an ascending sort, the first element is the largest overlap, or else the
            // narrowest space.
            distList.Sort();
            return distList[0];
        }

        /// <summary>
        /// Snaps a point by truncating toward zero: with 0.2, 0.45 maps to 0.4 and -0.45 to -0.4.
        /// The cell at 0 therefore spans (-0.2, 0.2) and is twice as wide as the others.
        /// </summary>
        private Point2D NormalizePointDouble(Point2D p, double value)
        {
            Point2D result = new Point2D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value
            };
            return result;
        }





        /// <summary>
        /// Ipr最值同步至步骤中
        /// </summary>
        /// <param name="steps"></param>
        /// <param name="maxIPRSiteValueInfo"></param>
        public void SynchronousMaxIPRSiteValuesToSteps(List<StepBase> steps, List<MaxIPRSiteValueInfo> maxIPRSiteValueInfo)
        {
            // Every step first gets a new empty list, which drops earlier entries. Each info is
            // then appended to steps[StepIndex] in input order, and an index outside steps throws.
            foreach (var item in steps)
            {
                item.MaxIPRSiteValueInfoSet = new List<MaxIPRSiteValueInfo>();
            }
            foreach (var item in maxIPRSiteValueInfo)
            {
                int index = item.StepIndex;
                steps[index].MaxIPRSiteValueInfoSet.Add(item);
            }
        }



        /// <summary>
        /// Each Tooth gets a new array filled from the ToothBase's vertices, so replacing entries
        /// in it leaves the ToothBase array unchanged.
        /// </summary>
        private void GetTargetToothsByToothBase(ToothBase t1,ToothBase t2,out Tooth tooth1,out Tooth tooth2)
        {
            tooth1 = new Tooth(t1.Num, t1, t1.Position, t1.BuccalVector, t1.DistalVector, t1.ExtrusionVector, "Normal");
            tooth2 = new Tooth(t2.Num, t2, t2.Position, t2.BuccalVector, t2.DistalVector, t2.ExtrusionVector, "Normal");
            tooth1.Vertices = new Point3D[t1.Vertices.Length];
            tooth2.Vertices = new Point3D[t2.Vertices.Length];
            t1.Vertices.CopyTo(tooth1.Vertices, 0);
            t2.Vertices.CopyTo(tooth2.Vertices, 0);
        }
    }
}
