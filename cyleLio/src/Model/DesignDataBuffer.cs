/*
 * Copies tooth geometry and feature points from the design's tooth references into the shared
 * IODataBuffer store, through a single lazily created instance. Store slots are indexed by tooth
 * number minus one, so the reference with Num 1 fills slot 0. CreateIODataBufferToothList must run
 * first to fill the slots. The update methods then overwrite vertices or feature-point
 * dictionaries in slots that already exist. Plane and arc data are computed only when the store
 * lacks the expected counts. Each try-wrapped method breaks into an attached debugger, logs the
 * failure and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Properties;
using cymeTo.Core.Extensions;
using cymeTo.MethodAlgorithm;
using Brushes = System.Windows.Media.Brushes;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Plane = devDept.Geometry.Plane;
using Point3D = devDept.Geometry.Point3D;
using Method = cymeTo.MethodAlgorithm.Method;

namespace cyleLio.Model
{
    /// <summary>
    /// 临时存放一些设计数据
    /// </summary>
    public class DesignDataBuffer
    {
        #region singleton pattern
        private static DesignDataBuffer _instance;

        public ViewportLayout ViewportLayout
        {
            // Resolved on every read from the main window's viewer, so it follows whichever
            // viewport layout is currently active.
            get { return Helper.GetMainWindow().VM.DentureViewerVM.ActiveViewportLayout; }
        }


        public static DesignDataBuffer Instance
        {
            get {
                // The instance is created on first access; the setter can replace it or reset it
                // to null, and a null is rebuilt on the next read.
                if (_instance == null)
                {
                    _instance = new DesignDataBuffer();
                }
                return _instance;
            }

            set { _instance = value; }
        }


        private DesignDataBuffer()
        {
        }
        #endregion


        private List<ToothBlockReference> _toothBlockReferencelist;
        private List<Plane> _planelist;
        private List<double> _ResultDoubles;

        public List<ToothBlockReference> ToothBlockReferenceList
        {
            get { return _toothBlockReferencelist; }
            set
            {
                if (!ReferenceEquals(_toothBlockReferencelist, value))
                {
                    _toothBlockReferencelist = value;
                }
            }
        }


        public List<Plane> PlaneList
        {
            get { return _planelist; }
            set
            {
                if (!ReferenceEquals(_planelist, value))
                {
                    _planelist = value;
                }
            }
        }

        public List<double> ResultDoubles
        {
            // The getter never returns null: a missing list, including one set to null, is
            // replaced by a new empty list on read.
            get { if (_ResultDoubles == null) _ResultDoubles = new List<double>(); return _ResultDoubles; }
            set
            {
                if (!ReferenceEquals(_ResultDoubles, value))
                {
                    _ResultDoubles = value;
                }
            }
        }




        /// <summary>
        /// 创建tooth IO 数据缓存
        /// </summary>
        public void CreateIODataBufferToothList()
        {
            try
            {
                var al = IODataBuffer.Instance;

                // Walks the store's slots rather than the reference list, so slot i receives the
                // reference numbered i + 1. Slots with no matching reference are set to null.
                // SingleOrDefault throws if two references share a number, and the exception is
                // logged and rethrown.
                for (int i = 0; i < al.ToothList.Length; i++)
                {
                    var index = i + 1;
                    var tbr = ToothBlockReferenceList.SingleOrDefault(t => t.Num.ToInt32() == index);
                    if (tbr == null)
                    {
                        IODataBuffer.Instance.ToothList[i] = null;
                        continue;
                    }
                    var toothNum = tbr.Num.ToInt32();
                    // Vertices are copied point by point and triangles are array-cloned, so the
                    // stored tooth does not hold the displayed entity's arrays.
                    var vertices = GetOrgVertices(tbr.EntityRefed.Vertices);
                    var faces = tbr.EntityRefed.Triangles.Clone() as IndexTriangle[];

                    IODataBuffer.Instance.ToothList[i] = IODataBuffer.Instance.CreateSingleTooth(toothNum, vertices, faces, tbr.Position, tbr.ExtrusionVectorAxisZ, tbr.BuccalVectorAxisX, tbr.DistalVectorAxisY);
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(e.StackTrace, e.Message);
                throw e;
            }

        }

        /// <summary>
        /// 创建Plane IO 数据缓存
        /// 参考手册2.9和 doc 文档中的数据结构说明
        /// </summary>
        public void CreateIODataBufferToothPlane()
        {
            try
            {
                if (IODataBuffer.Instance.PlaneList.Count != 3)
                {
                    Method.Measurement.Instance.GetDenturePlane();
                }

                // When ArcList is null, ?.Count yields null, which is not equal to 2, so the arcs
                // are computed in that case as well.
                if (IODataBuffer.Instance.ArcList?.Count != 2)
                {
                    Method.Measurement.GetArc();
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(e.StackTrace, e.Message);
                throw e;
            }
        }




        /// <summary>
        /// 重新创建指定牙齿的数据缓存
        /// </summary>
        /// <param name="tbr"></param>
        public void UpdateSepecifiedToothDataForIODataBuffer(ToothBlockReference tbr)
        {
            try
            {
                // Slot toothNum - 1 is only valid when the store holds the full set of 32 teeth; other
                // lengths are rejected before any indexing.
                if (IODataBuffer.Instance.ToothList.Length != 32)
                {
                    throw new ArgumentException(Resources.Design_32toothIsNeccessary);
                }
                // The 32-slot check runs before this null check, so a null reference still throws
                // when the store has any other size.
                if (tbr == null)
                {
                    return;
                }

                var toothNum = tbr.Num.ToInt32();

                var vertices = GetOrgVertices(tbr.EntityRefed.Vertices);
                var faces = tbr.EntityRefed.Triangles.Clone() as IndexTriangle[];
                // Only the vertices of the existing slot are replaced; a null slot raises an
                // exception that is logged and rethrown.
                IODataBuffer.Instance.ToothList[toothNum - 1].Vertices = vertices;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(e.StackTrace, e.Message);
                throw e;
            }
        }

        public void UpdateSepecifiedToothFeaturePoints(ToothBlockReference tbr)
        {
            try
            {
                int index = tbr.Num.ToInt32() - 1;
                Tooth tooth = IODataBuffer.Instance.ToothList[index];
                // A tooth that was never placed in the store, such as one absent when the slots
                // were filled, is skipped without error.
                if (tooth == null)
                {
                    return;
                }
                Dictionary<string, int> featurePoints;

                // Each feature point is stored as the value Point2Index returns for it on the
                // stored tooth, keyed by feature-point name.
                featurePoints = new Dictionary<string, int>
                {
                    [FeaturePoints.FacialAxisPoint] = tooth.Point2Index(tbr.FacialAxisPoint),
                    [FeaturePoints.MesialPoint] = tooth.Point2Index(tbr.MesialPoint),
                    [FeaturePoints.DistalPoint] = tooth.Point2Index(tbr.DistalPoint),
                    [FeaturePoints.CutEdgeCenterPoint] = tooth.Point2Index(tbr.CutEdgeCenterPoint),
                    [FeaturePoints.RootResistanceCenter] = tooth.Point2Index(tbr.RootResistanceCenter)
                };

                // Only first and second molars get the two extra cusp entries; every other type
                // keeps the five base entries.
                if (tbr.Type == ToothType.FirstMolar || tbr.Type == ToothType.SecondMolar)
                {
                    featurePoints[FeaturePoints.MalorDistalCuspPoint] = tooth.Point2Index(tbr.MalorDistalCuspPoint);
                    featurePoints[FeaturePoints.MalorMesialCuspPoint] = tooth.Point2Index(tbr.MalorMesialCuspPoint);
                }

                // The whole dictionary is replaced, so entries from a previous call that are not
                // rebuilt here are dropped.
                tooth.featurePoints = featurePoints;  
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(e.StackTrace, e.Message);
                throw e;
            }
        }
        /// <summary>
        /// 更新全部牙齿信息到 IODataBuffer
        /// </summary>
        public void UpdateIODataBufferDentalInfo()
        {
            // Feature points are refreshed for every reference before the plane and arc step.
            // Vertices are not rebuilt here, so geometry changes need
            // UpdateSepecifiedToothDataForIODataBuffer.
            ToothBlockReferenceList.ForEach(a => UpdateSepecifiedToothFeaturePoints(a));
            CreateIODataBufferToothPlane();
        }



        private Point3D[] GetOrgVertices(Point3D[] vertices)
        {
            var tempList = new List<Point3D>();
            Point3D[] clone = vertices;
            Point3D point3D;
            // Builds a new Point3D with the same coordinates for each input vertex; an empty input
            // gives an empty array.
            for (int i = 0; i < clone.Length; i++)
            {
                var originalPoint = clone[i];
                point3D = new Point3D(originalPoint.X, originalPoint.Y, originalPoint.Z);
                tempList.Add(point3D);
            }

            return tempList.ToArray();
        }
    }
}
