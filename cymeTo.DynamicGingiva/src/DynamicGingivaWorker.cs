/*
 * Builds a repaired gingiva mesh around a set of tooth meshes shown in an Eyeshot viewport.
 * LoadDynamicGingiva must run first: it creates a TeethModel from the gingiva mesh and fills its
 * tooth list from the ToothBase inputs, adding each tooth's boundary points. It then sets each
 * tooth's repair bound from its neighbours' centers, repairs every tooth, generates the gum and
 * clears the boundaries. The TeethModel property holds the state that later calls read, so
 * GetRepairedToothMesh, UpdateGingivaByTransformation and Test throw a NullReferenceException if
 * called before any load.
 */
using System.Collections.Generic;
using cyleLio.Core.Model;
using Eyeshot = devDept.Eyeshot;
using Geom = devDept.Geometry;

namespace cymeTo.DynamicGingiva {
    public class DynamicGingivaWorker {

        #region Public Properties
        //TeethModel 类有一个 Geometry 类 Point3D 和 Mesh 类 Triangle 的解析，用于拉线和拓展
        public TeethModel TeethModel { get; set; }

        //显示3Dpanel
        public Eyeshot.ViewportLayout Eyeshot { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the viewport is stored here, so TeethModel stays null until LoadDynamicGingiva
        /// runs.
        /// </summary>
        public DynamicGingivaWorker(Eyeshot.ViewportLayout viewportLayout) {
            Eyeshot = viewportLayout;
        }

        #endregion

        /// <summary>
        /// 传入牙齿和牙龈模型，返回修复后的牙龈模型
        /// </summary>
        /// <param name="toothMeshs">平滑后的牙齿模型</param>
        /// <param name="gingivaMesh">手动挖洞后的牙龈模型</param>
        /// <returns>修复后的牙龈模型</returns>
        public Eyeshot.Entities.Mesh LoadDynamicGingiva(List<ToothBase> toothMeshs, Eyeshot.Entities.Mesh gingivaMesh) {
            // Order matters: PrepareTeethModel writes into the TeethModel created here, and
            // GenerationGingiva reads the teeth and boundaries that both steps set up.
            PrepareGingivaModel(gingivaMesh);

            PrepareTeethModel(toothMeshs);

            return this.GenerationGingiva();
        }

        /// <summary>
        /// 根据牙模要求，返回牙模打磨后的网格
        /// </summary>
        /// <returns></returns>
        public List<Eyeshot.Entities.Mesh> GetRepairedToothMesh() {
            // Meshes are returned in tooth-list order, which is the order of the ToothBase list
            // given to LoadDynamicGingiva.
            List<ToothModel> teethModels = this.TeethModel.GetTeethList();
            List<Eyeshot.Entities.Mesh> models = new List<Eyeshot.Entities.Mesh>();
            for (int i = 0; i < teethModels.Count; i++) {
                Eyeshot.Entities.Mesh mesh = teethModels[i].OriginMesh;
                models.Add(mesh);
            }
            return models;
        }

        /// <summary>
        /// 用户调整后，得到调整后的牙齿，重新生成牙龈
        /// </summary>
        public Eyeshot.Entities.Mesh UpdateGingivaByTransformation(int index, Eyeshot.Entities.Mesh mesh, Geom.Transformation transformation) {
            // index addresses the tooth list in input order, so 0 is the first ToothBase passed to
            // LoadDynamicGingiva; an index outside the list throws.
            List<ToothModel> teethModels = this.TeethModel.GetTeethList();
            //使用mesh中的顶点位置重新构建的mesh
            Eyeshot.Entities.Mesh newmesh = new Eyeshot.Entities.Mesh(mesh.Vertices, mesh.Triangles);
            teethModels[index].OriginMesh = newmesh;
            // The tooth's origin mesh is replaced before Follow runs, and boundaries are cleared
            // afterwards, matching the cleanup at the end of GenerationGingiva.
            this.TeethModel.Follow(transformation, index);
            this.TeethModel.ResetBoundaries();

            return this.TeethModel.GetMesh();
        }

        #region Private Member

        /// <summary>
        /// 传入牙龈，返回牙龈模型，牙龈模型的拉线所有牙齿
        /// </summary>
        /// <param name="gingivaMesh"></param>
        private void PrepareGingivaModel(Eyeshot.Entities.Mesh gingivaMesh) {
            // Each call replaces any earlier TeethModel, so teeth loaded before are dropped.
            this.TeethModel = new TeethModel(Eyeshot, gingivaMesh);
        }
        /// <summary>
        /// 将bases分析后存放到TeethModel模型中得到TeethList和OriginMesh，bases中牙是按
        /// upper-left-1,
        /// upper-left-2,
        /// upper-left-3,
        /// upper-left-4,
        /// upper-left-5,
        /// upper-left-6,
        /// upper-left-7,
        /// upper-right-1,
        /// upper-right-2,
        /// upper-right-3,
        /// upper-right-4,
        /// upper-right-5,
        /// upper-right-6,
        /// upper-right-7,
        /// down-left-1,
        /// down-left-2,
        /// down-left-3,
        /// down-left-4,
        /// down-left-5,
        /// down-left-6,
        /// down-left-7,
        /// down-right-1,
        /// down-right-2,
        /// down-right-3,
        /// down-right-4,
        /// down-right-5,
        /// down-right-6,
        /// down-right-7
        /// 排序的
        /// </summary>
        /// <param name="toothMeshs"></param>
        private void PrepareTeethModel(List<ToothBase> toothMeshs) {
            try {
                ToothModel[] teeth = new ToothModel[toothMeshs.Count];
                //只改TeethModel，既TeethList和OriginMesh
                for (int i = 0; i < toothMeshs.Count; i++) {
                    Geom.Point3D[] points = toothMeshs[i].Vertices;
                    Geom.IndexTriangle[] triangles = toothMeshs[i].Triangles;

                    // If Num is not an integer, TryParse still assigns its out value, so toothNum
                    // becomes 0 rather than -1; for example, Num "12" gives 12 and "A1" gives 0.
                    int toothNum = -1;
                    int.TryParse(toothMeshs[i].Num, out toothNum);

                    Eyeshot.Entities.Mesh mesh = new Eyeshot.Entities.Mesh(points, triangles);
                    teeth[i] = new ToothModel(Eyeshot, mesh);
                    teeth[i].ToothNum = toothNum;
                }

                List<ToothModel> teethModels = TeethModel.GetTeethList();
                // The list returned by GetTeethList is cleared and refilled in place, so it then
                // holds exactly the new teeth in input order.
                teethModels.Clear();
                for (int i = 0; i < teeth.Length; i++) {
                    teethModels.Add(teeth[i]);
                }

                for (int i = 0; i < teethModels.Count; i++) {
                    // Boundary points are added in the same order as the teeth.
                    TeethModel.AddBoundary(teethModels[i].GetBoundaryPoints());
                }

            }
            catch (System.Exception) {
                // This pauses only when a debugger is attached. The exception is then passed on
                // to the caller.
                if (System.Diagnostics.Debugger.IsAttached) {
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
                throw;
            }
        }

        private Eyeshot.Entities.Mesh GenerationGingiva() {
            // gum stays null unless GenerateGingiva finishes, so the catch returns null for
            // earlier failures.
            Eyeshot.Entities.Mesh gum = null;
            try {
                if (this.TeethModel == null) {
                    return null;
                }

                List<ToothModel> teethModels = TeethModel.GetTeethList();

                // This part need three points.(前、当前、后)
                for (int i = 0; i < teethModels.Count; i++) {
                    if (i == 0) {
                        teethModels[i].CalcRepairBound(null, teethModels[i + 1].center);
                    }
                    else if (i == teethModels.Count - 1) {
                        teethModels[i].CalcRepairBound(teethModels[i - 1].center, null);
                    }
                    else {
                        teethModels[i].CalcRepairBound(teethModels[i - 1].center, teethModels[i + 1].center);
                    }
                }


                // Repair runs in its own pass, only after every tooth has its bound.
                for (int i = 0; i < teethModels.Count; i++) {
                    teethModels[i].Repair();
                }

                gum = TeethModel.GenerateGingiva();

                teethModels = TeethModel.GetTeethList();
                for (int i = 0; i < teethModels.Count; i++) {
                    // Per-tooth boundaries and then the model's boundaries are reset after the gum
                    // is built.
                    teethModels[i].ResetBoundary();
                }

                //清除掉模型的boundaries
                TeethModel.ResetBoundaries();

                return gum;
            }
            catch (System.Exception ex) {
                // Any exception is shown in a message box with its message and stack trace instead
                // of being rethrown.
                System.Windows.MessageBox.Show(ex.Message + "\r\n\r\n" + ex.StackTrace.ToString());
                return gum;
            }
        }

        /// <summary>
        /// Clears boundaries, moves the tooth at index 1 down by one unit along Z with Follow, then
        /// shows all models; at least two teeth must be loaded.
        /// </summary>
        public void Test() {

            TeethModel.ResetBoundaries();
            List<ToothModel> teethModels = TeethModel.GetTeethList();


            Geom.Transformation transformation = new Geom.Transformation();
            transformation.Translation(new Geom.Vector3D(0, 0, -1));
            TeethModel.Follow(transformation, 1);

            TeethModel.ShowAllModels();
        }

        /// <summary>
        /// 比较两个牙齿编号的大小关系
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        private int Compare(string str1, string str2) {
            // Both strings are parsed as integers, so ordering is numeric: "9" against "10" gives
            // -1 and "7" against "7" gives 0. A null or non-integer string throws FormatException.
            int res1;
            if (!int.TryParse(str1, out res1)) {
                throw new System.FormatException();
            }

            int res2;
            if (!int.TryParse(str2, out res2)) {
                throw new System.FormatException();
            }

            if (res1 == res2) {
                return 0;
            }
            else if (res1 <= res2) {
                // Equality is handled above, so this branch is reached only when res1 is less than
                // res2.
                return -1;
            }
            else {
                return 1;
            }
        }

        #endregion
    }
}
