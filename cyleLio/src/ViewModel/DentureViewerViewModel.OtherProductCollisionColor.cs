/*
 * Clears the collision overlay from the active viewport and redraws it from the given meshes.
 * Every existing CollisionFace entity is removed first. If occlusion is on, one face is then added
 * per dictionary entry, and each face copies the visibility of its tooth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using cyleLio.Model;
using cyleLio.Model.Attachments;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 单牙颌架模型显示
    /// </summary>
    public partial class DentureViewerViewModel : ViewModelBase
    {

        public void UpdateCollisionColor(Dictionary<Mesh, string> collisionFace)
        {
            // 更改碰撞色
            for (int i=0;i< xl.ActiveViewportLayout.Entities.Count; i++)
            {
                var entity = xl.ActiveViewportLayout.Entities[i];
                // 去除面
                if (entity is CollisionFace)
                {
                    xl.ActiveViewportLayout.Entities.Remove(entity);
                    // Stepping back re-checks the slot the next entity shifted into, so adjacent
                    // CollisionFace entities are not skipped.
                    i--;
                    continue;
                }
            }

            // When occlusion is off, faces are only removed and none are shown.
            if (xl.IsOcclusOn)
            {
                // 添加碰撞
                foreach (var item in collisionFace)
                {
                    var face = new CollisionFace(item.Key, item.Value);
                    face.ColorMethod = colorMethodType.byLayer;
                    face.MaterialName = Common.Helper.CollisionDetection_Normal;

                    // SingleOrDefault throws if several teeth share a Num, and a missing tooth
                    // throws below, after earlier faces were already added.
                    var tooth = xl.ToothList.SingleOrDefault(p => p.Num == face.ToothNum);
                    if (tooth == null)
                    {
                        throw new Exception();
                    }
                    face.Visible = tooth.Visible;

                    xl.ActiveViewportLayout.Entities.Add(face);
                }
            }

            // The redraw runs in both branches, so removals also appear.
            xl.ActiveViewportLayout.Invalidate();
        }


    }
}
