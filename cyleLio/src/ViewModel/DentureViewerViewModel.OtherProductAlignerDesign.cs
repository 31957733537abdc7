/*
 * Rebuilds and analyses the upper and lower arch state shown in the viewers. UnitedReset restores
 * teeth, cutting points and space-regain items from their Temp snapshots and refills both viewers.
 * It then runs GetMaxLength, GetIPRValue, GetCollisionFace and AnalysisClincher in that order.
 * GetIPRValue picks one IPR pass from the cloth kind, the measure method and
 * IPRSiteInfo.HeytmanFlag; each pass clears and rewrites IPR on the shared static
 * IPRSiteInfo.IPRSiteList and drops sites under a threshold. Selection helpers keep block
 * references and viewer entities flagged alike, and OpenDataConfigWindow copies the matrix
 * parameters into a modal window and parses them back.
 */
using devDept.Eyeshot.Entities;
using cyleLio.Core;
using cyleLio.Core.Helper;
using cyleLio.Core.Model;
using cyleLio.Helper;
using cyleLio.Model;
using cyleLio.Service;
using cyleLio.View;
using cyleLio.View.Block;
using cymeTo.Core.Extensions;
using cymeTo.MethodAlgorithm;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MethodAlgorithm = cymeTo.MethodAlgorithm;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Pairs each upper tooth with the lower teeth whose numbers lie within one of 33 minus its
        /// number. It runs the collision test on each pair and publishes a map from each returned
        /// collision mesh to the number of the tooth it was attributed to.
        /// </summary>
        public void GetCollisionFace()
        {
            // The collision view model is created through the dispatcher, so it exists on the UI
            // thread before the result is stored on it at the end; an existing instance is kept.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ViewModelLocator.Instance.CollisionCircleControlViewModel == null)
                {
                    ViewModelLocator.Instance.CollisionCircleControlViewModel = new CollisionCircleControlViewModel();
                }
            }
          );
            // 寻找碰撞面
            var upperList = ViewModelLocator.Instance.UpperToothViewModel.ToothList;
            var lowerList = ViewModelLocator.Instance.LowerToothViewModel.ToothList;
            // Both lists wrap the viewer teeth into algorithm Tooth objects that carry the number,
            // mesh, position and the buccal, distal and extrusion vectors.
            var upperMeshList = new List<MethodAlgorithm.Tooth>();
            var lowerMeshList = new List<MethodAlgorithm.Tooth>();
            // Keyed by mesh instance. The indexer assignment below replaces an existing key
            // instead of throwing, so a repeated mesh keeps the last tooth number written.
            var collisionFace = new Dictionary<Mesh, string>();
            upperList.ForEach(bm =>
            {
                // The tooth reaches the Tooth constructor as a Mesh through as, which gives null
                // for an entry that is not a Mesh.
                upperMeshList.Add(new MethodAlgorithm.Tooth(bm.Num, bm as devDept.Eyeshot.Entities.Mesh, bm.Position, bm.BuccalVector, bm.DistalVector, bm.ExtrusionVector, ((object)Convert.ToChar(ToothTypeEnum.Upper)).ToString()));
            });
            lowerList.ForEach(bm =>
            {
                lowerMeshList.Add(new MethodAlgorithm.Tooth(bm.Num, bm as devDept.Eyeshot.Entities.Mesh, bm.Position, bm.BuccalVector, bm.DistalVector, bm.ExtrusionVector, ((object)Convert.ToChar(ToothTypeEnum.Upper)).ToString()));
            });
            foreach (var tb in upperMeshList)
            {
                // Example: upper tooth 8 gives t2 = 25, so only lower teeth 24, 25 and 26 pass the
                // two range checks and every other pair is skipped.
                int t1 = tb.number.ToInt32();
                int t2 = 33 - t1;
                foreach (var t3 in lowerMeshList)
                {
                    // Lower teeth are filtered by number only, not by position.
                    int t4 = t3.number.ToInt32();
                    if (t4 < t2 - 1)
                    {
                        continue;
                    }

                    if (t4 > t2 + 1)
                    {
                        continue;
                    }
                    // Uses the Z axis of the first plane in IODataBuffer, so PlaneList must hold
                    // at least one plane here.
                    cymeTo.Algorithm3D.Functional.CollisionDetectionAlgorithm.GetCollisionMesh(tb, t3, IODataBuffer.Instance.PlaneList[0].AxisZ, out var collMeshes);
                    // Only a two-element result is used: index 0 is attributed to the upper tooth
                    // and index 1 to the lower one. A null slot is skipped without affecting the
                    // other.
                    if (collMeshes != null && collMeshes.Length == 2)
                    {
                        if (collMeshes[0] != null)
                        {
                            collisionFace[collMeshes[0]] = tb.number;
                        }

                        if (collMeshes[1] != null)
                        {
                            collisionFace[collMeshes[1]] = t3.number;
                        }
                    }
                }
            }
            // Invoke blocks until the assignment has run at Send priority, so the collision view
            // model holds the new map when this method returns.
            Application.Current.Dispatcher.Invoke(() => 
            {
                ViewModelLocator.Instance.CollisionCircleControlViewModel.CollisionFace = collisionFace;
            },System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Stored as a delegate field initialised inline. A field initializer cannot use this, so
        /// every view model is reached through ViewModelLocator. It clears the sub-location and
        /// selection of all teeth, resets both tooth tables' colours and replaces the collision map
        /// with an empty one.
        /// </summary>
        public Action InterferenceResetAction = () =>
        {
            foreach (var v in ViewModelLocator.Instance.UpperToothViewModel.ToothList)
            {
                // SubLocation is reset for every entry, including entries that are not ToothBase
                // and so are never unselected.
                v.SubLocation = DentalUpperLowerSubKind.NONE;
                var base1 = v as ToothBase;
                if (base1 == null)
                {
                    continue;
                }
                // Skipped entirely when there is no current Application. Each iteration declares
                // its own base1, so each closure unselects the tooth of its own iteration.
                Application.Current?.Dispatcher.Invoke(() => (base1).UnSelect());
            }
            foreach (var v in ViewModelLocator.Instance.LowerToothViewModel.ToothList)
            {
                v.SubLocation = DentalUpperLowerSubKind.NONE;
                var base1 = v as ToothBase;
                if (base1 == null)
                {
                    continue;
                }
                Application.Current?.Dispatcher.Invoke(() => (base1).UnSelect());
            }
            ViewModelLocator.Instance.UpperToothViewModel.ResetTabelColor();
            ViewModelLocator.Instance.LowerToothViewModel.ResetTabelColor();
            // The view model is created here if needed, so the empty collision map always has an
            // owner.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ViewModelLocator.Instance.CollisionCircleControlViewModel == null)
                {
                    ViewModelLocator.Instance.CollisionCircleControlViewModel = new CollisionCircleControlViewModel();
                }
                ViewModelLocator.Instance.CollisionCircleControlViewModel.CollisionFace = new Dictionary<Mesh, string>();
            }
          );
        };
        //局部选中牙
        //local tbrnum: ToothBlockReference tooth number
        private void LocalSelect(int tbrNumber)
        {
            // Finds the block reference numbered tbrNumber among the ToothBlockReference entities
            // of the TeethOuterDrop1 block definition; ToList()[0] throws when none matches. Only
            // its Selected flag is used, because SelectLocalTbrs decides which tooth to change
            // from the centre-line state, not from tbrNumber.
            var loactionkind = ViewModelLocator.Instance.DentureViewerViewModel.UpperViewer.viewer.Blocks.Definitions["TeethOuterDrop1"].Entities.FindAll(t => t is ToothBlockReference).Where(tt => tt.EntityType == devDept.Eyeshot.Entities.EntityType.BlockReference && (tt as ToothBlockReference).Num.ToInt32() == tbrNumber).ToList()[0] as ToothBlockReference;
            ViewModelLocator.Instance.DentureViewerViewModel.SelectLocalTbrs(loactionkind.Selected);
        }

        //全局选中牙
        //local tbrnum: ToothBlockReference tooth number
        public void SelectLocalTbrs(bool flag)
        {
            // The arch is taken from the TeethOuterDrop1 block reference whose number equals that
            // of CenterLineDisplay.SelectTeethWithCutLine. The cast of that tooth to
            // ToothBlockReference and the [0] index both throw if the tooth or its block reference
            // is missing.
            var location = (this.UpperViewer.viewer.Blocks.Definitions["TeethOuterDrop1"].Entities.FindAll(t => t is ToothBlockReference).Where(tt => tt.EntityType == devDept.Eyeshot.Entities.EntityType.BlockReference && (tt as ToothBlockReference).Num.ToInt32() == (this.CenterLineDisplay.SelectTeethWithCutLine as ToothBlockReference).Num.ToInt32()).ToList()[0] as ToothBlockReference).Location;
            // The tooth to change is the centre-line display's upper or lower move selection,
            // chosen by that arch. Example: a LOWER location with lowerMoveSelect 5 targets the
            // viewer block reference with Location LOWER and number 5.
            var movenum = this.CenterLineDisplay.upperMoveSelect;
            if (location == DentalUpperLowerKind.LOWER)
            {
                movenum = this.CenterLineDisplay.lowerMoveSelect;
            }
            var infos = this.UpperViewer.viewer.Entities.OfType<ToothBlockReference>().Where(s => s.Location == location && Convert.ToInt32(s.Num) == movenum);
            // ToList()[0] throws when no viewer block reference has that arch and number.
            var infos1 = infos.ToList()[0];
            // The block reference is flagged first. The entity that the viewer maps to the same
            // number is then flagged on the UI thread at Render priority, so both carry the same
            // Selected value.
            infos1.IsNowSelect = true;
            infos1.Selected = flag;
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                // The viewer entity is fetched using the chosen block reference's Num as entity
                // data; a null result skips flagging and regeneration.
                var entity = UpperViewer.viewer.GetEntityByEntityData(infos.ToList()[0].Num);
                if (this.UpperViewer != null)
                {
                    if (entity != null)
                    {
                        entity.IsNowSelect = true;
                        entity.Selected = flag;
                        if (!flag)
                        {
                            // On deselection DoBack is called on the entity before the viewer
                            // regenerates.
                            this.UpperViewer.DoBack(entity);
                        }

                        this.UpperViewer.RegenOrNotRefresh();
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Render);

        }

        //牙序号选择
        //local mesh: current mesh
        private void ToothBlockReferenceNumSelect(object mesh)
        {
            // Every tooth in either arch list whose Num equals the clicked block reference's Num
            // goes through ToothSelectedCommand and ClinchercEntityPickedCommand. mesh must
            // therefore be a ToothBlockReference, or the cast in the predicate throws as soon as a
            // list is not empty.
            foreach (var item in ViewModelLocator.Instance.UpperToothViewModel.ToothList.FindAll(t => t.Num == ((ToothBlockReference)mesh).Num))
            {
                ToothSelectedCommand(item);
                this.ClinchercEntityPickedCommand((Mesh)item);
            }
            foreach (var item in ViewModelLocator.Instance.LowerToothViewModel.ToothList.FindAll(t => t.Num == ((ToothBlockReference)mesh).Num))
            {
                ToothSelectedCommand(item);
                this.ClinchercEntityPickedCommand((Mesh)item);
            }
            // BaseType gives only the immediate base class, so the check excludes only types
            // deriving directly from CuttingPoints or Teeth_Root. A null mesh returns here without
            // the final selection.
            bool legalMesh = mesh != null && mesh.GetType().BaseType != typeof(CuttingPoints) && mesh.GetType().BaseType != typeof(Teeth_Root);
            if (!legalMesh)
            {
                return;
            }
            ToothBase t = ((ToothBase)mesh);
            ToothSelectedCommand(t);
        }

        /// <summary>
        /// 上下牙统一重置，摄入相应参数置为空
        /// </summary>
        /// <param name="createNewObject"></param>
        /// <param name="switchClothKindEntities"></param>
        /// <param name="reCreateCustomize">是否重新创建矫治器</param>
        internal void UnitedReset(bool createNewObject = true, bool switchClothKindEntities = true, bool reCreateCustomize = false)
        {
            // Any open map-cutting view is closed before its data is rebuilt.
            if (ViewerChange.Instance.MapCuttingControlCurrentViewModel != null)
                ViewerChange.Instance.MapCuttingControlCurrentViewModel.Close();
            //重新写入
            List<ToothBase> ts = ViewModelLocator.Instance.DentureViewerViewModel.TempTeeth.ToList();
            // These two lists and ts above snapshot the Temp collections before the message is
            // sent and the viewers are cleared, so the restore below works from what the
            // collections held at this point.
            List<ToothBase> ts1 = ViewModelLocator.Instance.DentureViewerViewModel.TempCuttingPoints.ToList();
            List<ToothBase> ts6 = ViewModelLocator.Instance.DentureViewerViewModel.TempSpaceRegain.ToList();

            // Notifies REC_CUTTING_POINTS subscribers with the current cloth kind's name before
            // the viewers are rebuilt.
            CommonHelper.StrongReferenceMessenger.Default.Send(CommonHelper.ClothKind.ToString(), MessageToken.REC_CUTTING_POINTS);

            // Each viewer is emptied and refilled with its arch's tooth list in the default arch
            // colour. The cursor viewer gets back only TempCursor.
            UpperViewer.viewer.Clear();
            UpperViewer.viewer.Entities.AddRange(ViewModelLocator.Instance.UpperToothViewModel.ToothList, DefaultViewModel.DefaultViewModel.Instance.DefaultColor.UpperColor);
            LowerViewer.viewer.Clear();
            LowerViewer.viewer.Entities.AddRange(ViewModelLocator.Instance.LowerToothViewModel.ToothList, DefaultViewModel.DefaultViewModel.Instance.DefaultColor.LowerColor);
            EntityCursorViewer.viewer.Clear();
            EntityCursorViewer.viewer.Entities.Add(TempCursor);
            CenterLineDisplay.TeethWidthWithNum = TeethWidthWithNum;
            CenterLineDisplay.AllMaxTeethWidth = AllMaxTeethWidth;

            // These self-assignments run each property's setter again with its current value.
            CenterLineDisplay.SelectTeethWithCutLine = CenterLineDisplay.SelectTeethWithCutLine;
            CenterLineDisplay.OtherCenterline = CenterLineDisplay.OtherCenterline;
            CenterLineDisplay.IsShowOtherCenterLine = CenterLineDisplay.IsShowOtherCenterLine;

            // Teeth, CuttingPoints, SpaceRegain and Customize are replaced by new collections
            // rather than cleared, so any holder of the old instances keeps the old content.
            // Customize stays empty here.
            ToothCavity.ToothCavity_Base_Rim = null;
            Teeth = new List<ToothBase>();
            CuttingPoints = new ObservableCollection<ToothBase>();
            SpaceRegain = new ObservableCollection<ToothBase>();
            Customize = new List<ToothBase>();

            // Each restored item is the result of Copy on the snapshot item, not the snapshot
            // object itself.
            ts.ForEach(t => Teeth.Add(t.Copy<ToothBase>() as ToothBase));
            ts1.ForEach(d => CuttingPoints.Add(d.Copy<ToothBase>() as ToothBase));
            ts6.ForEach(s=> SpaceRegain.Add(s.Copy<ToothBase>() as ToothBase));
            // Cutting points are added to both viewers before GetMaxLength runs, and space-regain
            // items are added after it; both use the cut-line colour.
            UpperViewer.viewer.Entities.AddRange(CuttingPoints, DefaultViewModel.DefaultViewModel.Instance.DefaultColor.CutLineColor);
            LowerViewer.viewer.Entities.AddRange(CuttingPoints, DefaultViewModel.DefaultViewModel.Instance.DefaultColor.CutLineColor);
            //调用获取所有出槽口 获取最大长度
            GetMaxLength();
            UpperViewer.viewer.Entities.AddRange(SpaceRegain, DefaultViewModel.DefaultViewModel.Instance.DefaultColor.CutLineColor);
            LowerViewer.viewer.Entities.AddRange(SpaceRegain, DefaultViewModel.DefaultViewModel.Instance.DefaultColor.CutLineColor);
            // When a map-cutting view model exists, it becomes the locator's current one and
            // receives the new collections, including the empty Customize list.
            if (MapCuttingControlViewModel.Instance != null)
            {
                ViewModelLocator.Instance.MapCuttingControlCurrentViewModel = MapCuttingControlViewModel.Instance;
                MapCuttingControlViewModel.Instance.UpdateAllData(Teeth, CuttingPoints, ToothCavity, Customize, SpaceRegain);
            }
            // IPR values and collision faces are recomputed from the restored state before
            // AnalysisClincher receives the three flags unchanged.
            GetIPRValue();
            GetCollisionFace();
            AnalysisClincher(createNewObject, switchClothKindEntities, reCreateCustomize);
        }

        /// <summary>
        /// Chooses one IPR pass for IPRSiteInfo.IPRSiteList. Example: a cloth kind whose
        /// description upper-cases to A2 with the HOY measure type runs GetIPRValue_HY while
        /// isInitialIPRMethodOptions is false and GetIPRValue_Old after that. A2 with another
        /// measure type runs GetIPRValue_HY_Max through GetIPRValue_gt_new when HeytmanFlag is set,
        /// else GetIPRValue_gt. Any other cloth kind runs GetIPRValue_Old.
        /// </summary>
        public void GetIPRValue()
        {
            // With no sites the method returns before isInitialIPRMethodOptions is set.
            if (IPRSiteInfo.IPRSiteList.IsNullOrEmpty())
            {
                return;
            }            
            string clothType = CommonHelper.ClothKind.GetDescription().ToUpper();
            bool isHYMeasureMethod = ViewModelLocator.Instance.IPROptionsComponentViewModel.ToProcessIPRParams.IPRMeasureType == IPRMeasureMethodType.HOY;
            if (clothType.Equals("A2"))
            {
                if (isHYMeasureMethod)
                {
                    if (isInitialIPRMethodOptions)
                        GetIPRValue_Old();
                    else
                        GetIPRValue_HY();
                }
                else
                {
                    ///新算法接口
                    if (IPRSiteInfo.HeytmanFlag)
                    {
                        GetIPRValue_gt_new();
                    }
                    else{
                        GetIPRValue_gt();
                    }
                }
            }
            else
                GetIPRValue_Old();
            // Set after every pass, so within the HOY branch only a call made while the flag is
            // still false takes GetIPRValue_HY.
            isInitialIPRMethodOptions = true;
        }
        /// <summary>
        /// Each site's IPR is cleared, then recreated with the site value rounded to two places
        /// unless that rounded value is below 0.2. Example: 0.196 rounds to 0.2 and is stored as
        /// 0.2, while 0.194 rounds to 0.19 and leaves IPR null, as does any negative value.
        /// </summary>
        public void GetIPRValue_Old()
        {
            IPRSiteInfo.IPRSiteList.ForEach(item =>
            {
                item.IPR = null;
                double value = GetIPRSiteValue(item);
                if (Math.Round(value, 2) < 0.2)
                {
                    // return leaves only the lambda, so the loop goes on with the next site.
                    return;
                }
                if (item.IPR == null)
                {
                    item.IPR = new IPR();
                }
                item.IPR.Value = Math.Round(value, 2);

            });
        }
        /// <summary>
        /// Applies the same per-site clear, 0.2 threshold and two-place rounding as
        /// GetIPRValue_Old.
        /// </summary>
        private void GetIPRValue_HY()
        {
            IPRSiteInfo.IPRSiteList.ForEach(item =>
            {
                item.IPR = null;
                double value = GetIPRSiteValue(item);
                if (Math.Round(value, 2) < 0.2)
                {
                    return;
                }
                if (item.IPR == null)
                {
                    item.IPR = new IPR();
                }
                item.IPR.Value = Math.Round(value, 2);

            });
        }

        /// <summary>
        /// 获取IPR新算法值02版，最小IPR设置为0.2；
        /// </summary>
        private void GetIPRValue_gt_new()
        {
            //调用HY获取
            GetIPRValue_HY_Max();
        }

        /// <summary>
        /// Before each site's value is computed, the clincher list for the site's start, end and
        /// arch is looked up by name into the tempClincher field, falling back to every clincher
        /// when the lookup is empty. As a field, it still holds the last site's list after the
        /// loop. The threshold and rounding match GetIPRValue_Old.
        /// </summary>
        private void GetIPRValue_gt()
        {
            IPRSiteInfo.IPRSiteList.ForEach(item =>
            {
                item.IPR = null;
                string clincherName = IPRSiteInfo.GetClincherName(Convert.ToInt32(item.Start), Convert.ToInt32(item.End), item.UpperLowerType);
                tempClincher = DataBaseHelper.GetClincherInfo(clincherName);
                if (tempClincher.Count <= 0)
                    tempClincher = CommonHelper.GetAllClincher();
                double value = GetIPRSiteValue(item);
                if (Math.Round(value, 2) < 0.2)
                {
                    return;
                }
                if (item.IPR == null)
                {
                    item.IPR = new IPR();
                }
                item.IPR.Value = Math.Round(value, 2);

            });
        }

        /// <summary>
        /// Walks the sites in list order, treats a run of consecutive sites with the same Number
        /// and UpperLowerType as one group, and writes the group's largest value onto the sites
        /// tied to it. Example without HeytmanFlag, with numbers A, B, B, C and values 0.3, 0.5,
        /// 0.4 for the last three: B1 opens a group and gets 0.3, B2 raises the maximum to 0.5 and
        /// replaces B1 in the list, and C flushes 0.5 onto B2, while B1 keeps 0.3.
        /// </summary>
        private void GetIPRValue_HY_Max()
        {
            // A null or empty list returns before any site is cleared.
            if (IPRSiteInfo.IPRSiteList == null || IPRSiteInfo.IPRSiteList.Count == 0) {
                return;
            }
            // The first group starts from the first site's number and arch with a new IPR, and its
            // list holds that first site.
            IPRSiteInfo tempIPR = new IPRSiteInfo() {
                Number = IPRSiteInfo.IPRSiteList[0].Number,
                UpperLowerType = IPRSiteInfo.IPRSiteList[0].UpperLowerType,
                IPR = new IPR()
            };
            List <IPRSiteInfo> tempList = new List<IPRSiteInfo>();
            tempList.Add(IPRSiteInfo.IPRSiteList[0]);
            IPRSiteInfo.IPRSiteList.ForEach(item =>
            {
                // A site under 0.2 after rounding keeps a null IPR and neither opens nor joins a
                // group, so it cannot close or extend the current group.
                item.IPR = null;
                double value = GetIPRSiteValue(item);
                if (Math.Round(value, 2) < 0.2)
                {
                    return;
                }
                // Within a group only a strictly larger value changes anything. The maximum is
                // kept unrounded and the group list is replaced, so without HeytmanFlag a group
                // site other than the first gets a value only if it holds the maximum when the
                // group is flushed.
                if (tempIPR.Number == item.Number && item.UpperLowerType == tempIPR.UpperLowerType) {
                    //刷新数据重新计算
                    if (tempIPR.IPR.Value < value) {
                        //赋值Max
                        tempIPR.UpperLowerType = item.UpperLowerType;
                        tempIPR.IPR.Value = value;
                        tempIPR.Number = item.Number;
                        tempList = new List<IPRSiteInfo>();
                        // With HeytmanFlag the list holds what CommonHelper.GetStartEnd returns
                        // for the site's start and end, so the flush writes to those entries
                        // instead of to the site.
                        if (IPRSiteInfo.HeytmanFlag)
                        {
                            //设置新牙位邻接
                            tempList.Add(CommonHelper.GetStartEnd(item.Number, item.UpperLowerType,item.Start));
                            tempList.Add(CommonHelper.GetStartEnd(item.Number, item.UpperLowerType,item.End));
                        }
                        else {
                            tempList.Add(item);
                        }
                        
                    }
                } else {
                    // Flushes the finished group: every entry in its list gets the group maximum
                    // rounded to two places.
                    if(tempIPR.IPR != null)
                    {
                        foreach (IPRSiteInfo temp in tempList)
                        {
                            if (temp.IPR == null)
                                temp.IPR = new IPR();
                            temp.IPR.Value = Math.Round(tempIPR.IPR.Value, 2);
                        }
                    }
                    
                    //赋值成功 并且重置临时值，防止牙弓处理
                    // The new group's maximum starts at this site's value, as the first group's
                    // does, so its flush writes the group's maximum and never 0 over this site.
                    tempIPR = new IPRSiteInfo() {
                        Number = item.Number,
                        UpperLowerType = item.UpperLowerType,
                        IPR = new IPR() { Value = value }
                    };
                    //重置数据
                    tempList = new List<IPRSiteInfo>();
                    // The site opening a group gets its own rounded value at once, so it keeps a
                    // value even when a later site in the group takes over the list.
                    if (item.IPR == null)
                        item.IPR = new IPR();
                    item.IPR.Value = Math.Round(value, 2);
                    // A site whose number matches the last site in the list starts its group but
                    // is not added; the final group is flushed after this loop.
                    if (item.Number != IPRSiteInfo.IPRSiteList[IPRSiteInfo.IPRSiteList.Count - 1].Number)
                        tempList.Add(item);
                }
            });
            // No group follows the last one, so its maximum is written here.
            foreach (IPRSiteInfo temp in tempList)
            {
                if (temp.IPR == null)
                    temp.IPR = new IPR();
                temp.IPR.Value = Math.Round(tempIPR.IPR.Value, 2);
            }
            //遍历取值赋值
            IPRSiteInfo.IPRSiteList.ForEach(item => {
                // Sites with an entry in IPRSiteInfo.MaxDic, keyed as Number, a dot and
                // UpperLowerType, take that stored value in place of the computed one, and the
                // matching mesh is updated in the mapping view.
                if (IPRSiteInfo.MaxDic.Keys.Contains(item.Number + "." + item.UpperLowerType))
                {
                    item.IPR.Value = IPRSiteInfo.MaxDic[item.Number + "." + item.UpperLowerType];
                    // The mesh is looked up in the upper viewer by the first non-empty piece of
                    // Number split on UU. Only when a mapping view instance exists is a tooth
                    // found not to be upper looked up again in the lower viewer.
                    Mesh mesh = ViewModelLocator.Instance.CenterLineDisplayViewModel.UpperViewer.viewer.GetEntityByEntityData(item.Number.Split(new string[] { "UU" }, StringSplitOptions.RemoveEmptyEntries)[0]) as Mesh;
                    if (MapCuttingControlViewModel.Instance != null)
                    {
                        if (!((mesh.EntityData as ToothBase).IsUpperTooth))
                        {
                            mesh = ViewModelLocator.Instance.CenterLineDisplayViewModel.LowerViewer.viewer.GetEntityByEntityData(item.Number.Split(new string[] { "UU" }, StringSplitOptions.RemoveEmptyEntries)[0]) as Mesh;
                        }
                    }
                    // This call is skipped when the mapping view instance is null.
                    MapCuttingControlViewModel.Instance?.UpdateMesh(mesh, item.IPR.Value);
                }
            });
        }

        /// <summary>
        /// 刷新界面数据
        /// </summary>
        public void GetIPRValue_HY2()
        {
            //5.13 新算法
            if (ViewModelLocator.Instance.RefereceLineParamModel != null && ViewModelLocator.Instance.RefereceLineParamModel.UseRecentClincherData)
            {
                // When the reference-line model asks for recent clincher data, the reference plane
                // is rebuilt from the first plane's Z axis and the clincher nearest in curve shape
                // is chosen. Its name becomes currentIndex, and the clincher list is rebuilt
                // before the IPR pass.
                MethodAlgorithm.LineFourier.getRefPlane(MethodAlgorithm.IODataBuffer.Instance.PlaneList[0].AxisZ);
                MethodAlgorithm.ClincherSimilarity.deltaPlaneAxisZ = 0.5;
                // upperCurveJudge picks the arch: the upper reference plane with normal (0, 0, 1),
                // otherwise the lower one with (0, 0, -1). If getCurveSimilarityShape returns
                // false, currentIndex and the clincher list are left unchanged.
                if (MethodAlgorithm.LineFourier.upperCurveJudge)
                {
                    MethodAlgorithm.ClincherSimilarity.referenceNorVector = new devDept.Geometry.Vector3D(0, 0, 1);
                    if (MethodAlgorithm.ClincherSimilarity.getCurveSimilarityShape(IODataBuffer.Instance.ClincherList, MethodAlgorithm.LineFourier.upperRefPlane))
                    {
                        MethodAlgorithm.ClincherSimilarity.getMostCloseStandard(MethodAlgorithm.ClincherSimilarity.clincherShapeDistance, IODataBuffer.Instance.ClincherList);
                        currentIndex = MethodAlgorithm.ClincherSimilarity.closestClincherName.name;
                        new MethodAlgorithm.ClincherSimilarity().GetClincherList();
                    }
                }
                else
                {
                    MethodAlgorithm.ClincherSimilarity.referenceNorVector = new devDept.Geometry.Vector3D(0, 0, -1);
                    if (MethodAlgorithm.ClincherSimilarity.getCurveSimilarityShape(IODataBuffer.Instance.ClincherList, MethodAlgorithm.LineFourier.lowerRefPlane))
                    {
                        MethodAlgorithm.ClincherSimilarity.getMostCloseStandard(MethodAlgorithm.ClincherSimilarity.clincherShapeDistance, IODataBuffer.Instance.ClincherList);
                        currentIndex = MethodAlgorithm.ClincherSimilarity.closestClincherName.name;
                        new MethodAlgorithm.ClincherSimilarity().GetClincherList();
                    }
                }
            }

            // Unlike the other passes, this one keeps sites from 0.1 after rounding and stores the
            // unrounded value. Example: 0.123 is stored as 0.123, while 0.04 leaves IPR null.
            if (IPRSiteInfo.IPRSiteList == null || IPRSiteInfo.IPRSiteList.Count == 0) {
                return;
            }
            IPRSiteInfo.IPRSiteList.ForEach(item =>
            {
                item.IPR = null;
                double value = GetIPRSiteValue(item);
                if (Math.Round(value,2) < 0.1)
                {
                    return;
                }
                if (item.IPR == null)
                {
                    item.IPR = new IPR();
                }
                item.IPR.Value = value;
            });
        }

        /// <summary>
        /// Filters on the absolute unrounded value, so negative values are kept and nothing is
        /// rounded. Example: -0.3 is stored as -0.3, while 0.15 or -0.19 leaves IPR null.
        /// </summary>
        public void GetIPRValue_HY3()
        {
            if (IPRSiteInfo.IPRSiteList == null || IPRSiteInfo.IPRSiteList.Count == 0) {
                return;
            }
            IPRSiteInfo.IPRSiteList.ForEach(item =>
            {
                item.IPR = null;
                double value = GetIPRSiteValue(item);
                if (Math.Abs(value) < 0.2)
                {
                    return;
                }
                if (item.IPR == null)
                {
                    item.IPR = new IPR();
                }
                item.IPR.Value = value;
            });
        }
        #region 打开配置参数窗体

        /// <summary>
        /// Fills a new WindowConfigMatrix from the current check flags and matrix parameters, shows
        /// it modally, then reads every section back. A section's groups are enabled and its fields
        /// filled only when its flag is set.
        /// </summary>
        private void OpenDataConfigWindow()
        {
            var w = new WindowConfigMatrix();

            // Each section follows the same pattern: its checkbox mirrors the flag, and its fields
            // show the target and tolerance, or other values, through ToString in the current
            // culture.
            w.dataCheckBox.IsChecked = isCheckData;
            if (isCheckData)
            {
                w.dataG1.IsEnabled = true;
                w.dataG2.IsEnabled = true;
                w.dataG3.IsEnabled = true;
                w.dataG4.IsEnabled = true;
                w.Data_G.IsEnabled = true;

                w.mat1fz.Text = dataMatrixParam_gradation1.Ratio.ToString();
                w.mat1count.Text = dataMatrixParam_gradation2.G2ClincherCount.ToString();
                w.mat1width.Text = dataMatrixParam_gradation2.Width.ToString();
                w.mat1length.Text = dataMatrixParam_gradation2.Length.ToString();

                w.mat2bigpidao.Text = dataMatrixParam_gradation3.Depression.ToString();
                w.mat2pidaochang.Text = dataMatrixParam_gradation3.Width.ToString();

                w.mat3num.Text = dataMatrixParam_adjacent.MoveTeethCount.ToString();
                w.mat3downsize.Text = dataMatrixParam_adjacent.DownSize.ToString();
                w.mat3yyc.Text = dataMatrixParam_adjacent.OddsRatio.ToString();

                w.mat4downsize.Text = dataMatrixParam_number.DownSize.ToString();
                w.mat4num.Text = dataMatrixParam_number.Number.ToString();
                w.mat4value.Text = dataMatrixParam_number.Ratio.ToString();
            }
            w.arch_configCheck.IsChecked = isCheckArchClothConfigData;
            if (isCheckArchClothConfigData)
            {
                w.arch_configG1.IsEnabled = true;
                w.arch_configG2.IsEnabled = true;
                w.arch_configG3.IsEnabled = true;
                w.arch_configG4.IsEnabled = true;
                w.arch_config_G.IsEnabled = true;

                w.bishu.Text = arch_configMatrixParam_Tightness.TargetValue.ToString();
                w.bishuxz.Text = arch_configMatrixParam_Tightness.Tolerance.ToString();

                w.feilian.Text = arch_configMatrixParam_UnevenElasticity.TargetValue.ToString();
                w.feilianxz.Text = arch_configMatrixParam_UnevenElasticity.Tolerance.ToString();

                w.huanlvday.Text = arch_configMatrixParam_Delivery.TargetValue.ToString();
                w.huanlvdayz.Text = arch_configMatrixParam_Delivery.Tolerance.ToString();

                w.tuizhou.Text = arch_configMatrixParam_Propulsion.TargetValue.ToString();
                w.tuizhouxz.Text = arch_configMatrixParam_Propulsion.Tolerance.ToString();

                w.yadao.Text = arch_configMatrixParam_Groove.TargetValue.ToString();
                w.yadaoxz.Text = arch_configMatrixParam_Groove.Tolerance.ToString();

                w.zhifan.Text = arch_configMatrixParam_Supination.TargetValue.ToString();
                w.zhifanxz.Text = arch_configMatrixParam_Supination.Tolerance.ToString();

                w.neidoup.Text = arch_configMatrixParam_Bevel.TargetValue.ToString();
                w.neidouxz.Text = arch_configMatrixParam_Bevel.Tolerance.ToString();
            }
            w.middlelineCheck.IsChecked = isCheckCenterLine;
            if (isCheckCenterLine)
            {
                w.midG1.IsEnabled = true;
                w.midG2.IsEnabled = true;
                w.midG3.IsEnabled = true;
                w.midG4.IsEnabled = true;
                w.mid_G.IsEnabled = true;

                w.mat5width.Text = centerMatrixParam_Shift.TargetValue.ToString();
                w.mat5widthxz.Text = centerMatrixParam_Shift.Tolerance.ToString();

                w.mat6width.Text = centerMatrixParam_Deviation.TargetValue.ToString();
                w.mat6widthxz.Text = centerMatrixParam_Deviation.Tolerance.ToString();
            }
            w.interCheck.IsChecked = isCheckClincher;
            if (isCheckClincher)
            {
                w.cniG1.IsEnabled = true;
                w.cniG2.IsEnabled = true;
                w.cniG3.IsEnabled = true;
                w.cniG4.IsEnabled = true;
                w.cni_G.IsEnabled = true;

                w.mat7width.Text = interferProtectMatrixParamModel_Sides.TargetValue.ToString();
                w.mat7widthxz.Text = interferProtectMatrixParamModel_Sides.Tolerance.ToString();

                w.mat8widthwb.Text = interferProtectMatrixParamModel_Bottom.TargetValue.ToString();
                w.mat8widthxzWb.Text = interferProtectMatrixParamModel_Bottom.Tolerance.ToString();

                w.mat8widthwqx.Text = interferProtectMatrixParamModel_TipOfTheEar.TargetValue.ToString();
                w.mat8widthxzWqx.Text = interferProtectMatrixParamModel_TipOfTheEar.Tolerance.ToString();

                w.mat8widthsl.Text = interferProtectMatrixParamModel_Openings.TargetValue.ToString();
                w.mat8widthxzSl.Text = interferProtectMatrixParamModel_Openings.Tolerance.ToString();
            }
            w.RetentionCheck.IsChecked = isCheckRetention;
            // The retention section enables three controls and fills the stay days plus the
            // minimum and maximum retention force.
            if (isCheckRetention)
            {
                w.hldRetention.IsEnabled = true;
                w.retentionG2.IsEnabled = true;
                w.retentionG3.IsEnabled = true;

            // M:录入需维持的停留天数
            w.hldRetention.Text = retentionMatrixParamModel_StayDays.TargetValue.ToString();
            // Min:最小值
            w.retentionMinInput.Text = retently_retentionMatrixParamModel_RetentionForce.MinValue.ToString();
            // Max:最大值
            w.retentionMaxInput.Text = retently_retentionMatrixParamModel_RetentionForce.MaxValue.ToString();
            }
            w.EfficiencyCheck.IsChecked = isCheckEfficiency;
            if (isCheckEfficiency)
            {
                w.eyaG1.IsEnabled = true;
                w.eyaG2.IsEnabled = true;
                w.eyaG3.IsEnabled = true;
                w.eyaG4.IsEnabled = true;
                w.eya_G.IsEnabled = true;

                w.mat9tips.Text = workingEfficiencyMatrixParam_BestSceneTip.TargetValue.ToString();
                w.mat9tipsxz.Text = workingEfficiencyMatrixParam_BestSceneTip.Tolerance.ToString();

                w.mat9share.Text = workingEfficiencyMatrixParam_BestSceneRatio.TargetValue.ToString();
                w.mat9sharexz.Text = workingEfficiencyMatrixParam_BestSceneRatio.Tolerance.ToString();
            }
            w.ClincherStyleCheckBox.IsChecked = isCheckClincherStyle;
            if (isCheckClincherStyle)
            {
                w.clincherStyleL1.IsEnabled = true;
                w.clincherStyleL2.IsEnabled = true;
                w.clincherStyleL3.IsEnabled = true;

                w.ps1part.Text = clincherStyleMatrixParam_PS1Part.TargetValue.ToString();
                w.ps1part_tb.Text = clincherStyleMatrixParam_PS1Part.Tolerance.ToString();
                w.ps2part.Text = clincherStyleMatrixParam_PS2Part.TargetValue.ToString();
                w.ps2part_tb.Text = clincherStyleMatrixParam_PS2Part.Tolerance.ToString();
            }
            w.MinSpaceCheckBox.IsChecked = isCheckMinSpace;
            if (isCheckMinSpace)
            {
                w.minSpaceL1.IsEnabled = true;
                w.minSpaceL2.IsEnabled = true;
                w.minSpaceL3.IsEnabled = true;

                w.minTeethSpace.Text = minSpaceMatrixParam_MinTeethSpace.TargetValue.ToString();
                w.minTeethSpace_tb.Text = minSpaceMatrixParam_MinTeethSpace.Tolerance.ToString();
                w.minEyasSpace.Text = minSpaceMatrixParam_MinEyasSpace.TargetValue.ToString();
                w.minEyasSpace_tb.Text = minSpaceMatrixParam_MinEyasSpace.Tolerance.ToString();
            }
            // ShowDialog blocks until the window closes. Its result is not checked, so the
            // read-back below runs however the window was closed.
            w.ShowDialog();
            // The (bool) cast of the nullable IsChecked throws if a checkbox is left
            // indeterminate. Only sections that are still checked are parsed; an unchecked section
            // keeps its previous parameter values.
            isCheckData = (bool)w.dataCheckBox.IsChecked;
            if (isCheckData)
            {
                // double.Parse, int.Parse and float.Parse use the current culture and throw on
                // empty or malformed text. A throw ends the read-back part way, with earlier
                // sections already updated.
                dataMatrixParam_gradation1.Ratio = double.Parse(w.mat1fz.Text);
                // Count fields go through int.Parse, so a decimal entry such as 2.5 throws.
                dataMatrixParam_gradation2.G2ClincherCount = int.Parse(w.mat1count.Text);
                dataMatrixParam_gradation2.Width = float.Parse(w.mat1width.Text);
                dataMatrixParam_gradation2.Length = float.Parse(w.mat1length.Text);
                dataMatrixParam_gradation3.Depression = double.Parse(w.mat2bigpidao.Text);
                dataMatrixParam_gradation3.Width = float.Parse(w.mat2pidaochang.Text);

                dataMatrixParam_adjacent.MoveTeethCount = int.Parse(w.mat3num.Text);
                dataMatrixParam_adjacent.DownSize = double.Parse(w.mat3downsize.Text);
                dataMatrixParam_adjacent.OddsRatio = double.Parse(w.mat3yyc.Text);
                dataMatrixParam_number.DownSize = double.Parse(w.mat4downsize.Text);
                dataMatrixParam_number.Number = int.Parse(w.mat4num.Text);
                dataMatrixParam_number.Ratio = double.Parse(w.mat4value.Text);
            }
            isCheckArchClothConfigData = (bool)w.arch_configCheck.IsChecked;
            if (isCheckArchClothConfigData)
            {
                //mat1 : 每移动一颗牙适合牙列总长度变化的比率
                arch_configMatrixParam_Tightness.TargetValue = double.Parse(w.bishu.Text);
                arch_configMatrixParam_Tightness.Tolerance = double.Parse(w.bishuxz.Text);

                //mat2 : 矫治体和牙列间的接触受力比例
                arch_configMatrixParam_UnevenElasticity.TargetValue = double.Parse(w.feilian.Text);
                arch_configMatrixParam_UnevenElasticity.Tolerance = double.Parse(w.feilianxz.Text);

                // 环绕率的目标值/容许值
                arch_configMatrixParam_Delivery.TargetValue = double.Parse(w.huanlvday.Text);
                arch_configMatrixParam_Delivery.Tolerance = double.Parse(w.huanlvdayz.Text);

                // mat4 : 矫治体底边向下角度的目标值/容许值
                arch_configMatrixParam_Propulsion.TargetValue = double.Parse(w.tuizhou.Text);

                arch_configMatrixParam_Propulsion.Tolerance = double.Parse(w.tuizhouxz.Text);

                // mat5 : 矫治体底边外扩值的目标值/容许值
                arch_configMatrixParam_Groove.TargetValue = double.Parse(w.yadao.Text);
                arch_configMatrixParam_Groove.Tolerance = double.Parse(w.yadaoxz.Text);

                // mat6 : 矫治体底边内收值的目标值/容许值
                arch_configMatrixParam_Supination.TargetValue = double.Parse(w.zhifan.Text);

                arch_configMatrixParam_Supination.Tolerance = double.Parse(w.zhifanxz.Text);

                // mat7 : 矫治体底边内倾值的目标值/容许值
                arch_configMatrixParam_Bevel.TargetValue = double.Parse(w.neidoup.Text);
                arch_configMatrixParam_Bevel.Tolerance = double.Parse(w.neidouxz.Text);
            }
            isCheckCenterLine = (bool)w.middlelineCheck.IsChecked;
            if (isCheckCenterLine)
            {
                centerMatrixParam_Shift.TargetValue = double.Parse(w.mat5width.Text);
                centerMatrixParam_Shift.Tolerance = double.Parse(w.mat5widthxz.Text);

                centerMatrixParam_Deviation.TargetValue = double.Parse(w.mat6width.Text);
                centerMatrixParam_Deviation.Tolerance = double.Parse(w.mat6widthxz.Text);
            }
            isCheckClincher = (bool)w.interCheck.IsChecked;
            if (isCheckClincher)
            {
                interferProtectMatrixParamModel_Sides.TargetValue = double.Parse(w.mat7width.Text);
                interferProtectMatrixParamModel_Sides.Tolerance = double.Parse(w.mat7widthxz.Text);

                interferProtectMatrixParamModel_Bottom.TargetValue = double.Parse(w.mat8widthwb.Text);
                interferProtectMatrixParamModel_Bottom.Tolerance = double.Parse(w.mat8widthxzWb.Text);

                interferProtectMatrixParamModel_TipOfTheEar.TargetValue = double.Parse(w.mat8widthwqx.Text);
                interferProtectMatrixParamModel_TipOfTheEar.Tolerance = double.Parse(w.mat8widthxzWqx.Text);

                interferProtectMatrixParamModel_Openings.TargetValue = double.Parse(w.mat8widthsl.Text);
                interferProtectMatrixParamModel_Openings.Tolerance = double.Parse(w.mat8widthxzSl.Text);
            }
            // Stay days are parsed as a double target, while the retention force bounds are parsed
            // as float into MinValue and MaxValue.
            isCheckRetention = (bool)w.RetentionCheck.IsChecked;
            if (isCheckRetention)
            {
                // M:录入需维持的停留天数
                retentionMatrixParamModel_StayDays.TargetValue = double.Parse(w.hldRetention.Text);
                // Min:最小值
                retently_retentionMatrixParamModel_RetentionForce.MinValue = float.Parse(w.retentionMinInput.Text);
                // Max:最大值
                retently_retentionMatrixParamModel_RetentionForce.MaxValue = float.Parse(w.retentionMaxInput.Text);
            }
            isCheckEfficiency = (bool)w.EfficiencyCheck.IsChecked;
            if (isCheckEfficiency)
            {
                workingEfficiencyMatrixParam_BestSceneTip.TargetValue = double.Parse(w.mat9tips.Text);
                workingEfficiencyMatrixParam_BestSceneTip.Tolerance = double.Parse(w.mat9tipsxz.Text);

                workingEfficiencyMatrixParam_BestSceneRatio.TargetValue = double.Parse(w.mat9share.Text);
                workingEfficiencyMatrixParam_BestSceneRatio.Tolerance = double.Parse(w.mat9sharexz.Text);
            }
            isCheckClincherStyle = (bool)w.ClincherStyleCheckBox.IsChecked;
            if (isCheckClincherStyle)
            {
                clincherStyleMatrixParam_PS1Part.TargetValue = double.Parse(w.ps1part.Text);
                clincherStyleMatrixParam_PS1Part.Tolerance = double.Parse(w.ps1part_tb.Text);
                clincherStyleMatrixParam_PS2Part.TargetValue = double.Parse(w.ps2part.Text);
                clincherStyleMatrixParam_PS2Part.Tolerance = double.Parse(w.ps2part_tb.Text);
            }
            isCheckMinSpace = (bool)w.MinSpaceCheckBox.IsChecked;
            if (isCheckMinSpace)
            {
                minSpaceMatrixParam_MinTeethSpace.TargetValue = double.Parse(w.minTeethSpace.Text);
                minSpaceMatrixParam_MinTeethSpace.Tolerance = double.Parse(w.minTeethSpace_tb.Text);
                minSpaceMatrixParam_MinEyasSpace.TargetValue = double.Parse(w.minEyasSpace.Text);
                minSpaceMatrixParam_MinEyasSpace.Tolerance = double.Parse(w.minEyasSpace_tb.Text);
            }
        }
        #endregion
        /// <summary>
        /// 在ViewModel中需要实现IDataErrorInfo接口中的this[string columnName]和Error属性
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                return columnName;
            }
        }

        string IDataErrorInfo.Error
        {
            get
            {
                return "";
            }
        }
    }
}
