/*
 * Shared base for tooth handles. Enable binds the handle to the single selected tooth and tags it
 * as upper or lower jaw. Helper methods return that tooth's buccal, distal and extrusion vectors
 * with signs flipped by tooth number, and can draw them as colored arrows and remove them again.
 * RotationTraverseManipulator reads Target right after calling this Enable.
 */
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    public abstract class ToothManipulatorBase : ManipulatorBase
    {
        public ToothBase Target
        {
            get { return target; }
            set
            {
                if (target != value)
                {
                    target = value;
                    OnPropertyChanged(nameof(Target));
                }
            }
        }

        public override void Enable()
        {
            // Unless exactly one tooth is selected, Target becomes null and the handle is not
            // placed.
            var selectedTeeth = ViewportLayout.Entities.Where(ent => ent is ToothBase && ent.Selected).Take(2).ToList();
            Target = selectedTeeth.Count == 1 ? selectedTeeth[0] as ToothBase : null;
            if (Target == null)
                return;

            Location = Target.Position;
            // Tooth numbers up to 16 tag the handle as upper, anything above as lower.
            ManipulatorObject.EntityData = Target.Num.ToInt32() <= 16 ? "ToothManipulator_Upper" : "ToothManipulator_Lower";
        }

        /// <summary>
        /// Reversed for teeth 1–8 and 17–24 and kept for the rest; tooth 20 gives -BuccalVector,
        /// tooth 12 gives BuccalVector.
        /// </summary>
        public Vector3D AdjustTargetBuccalVector()
        {
            var num = Target.Num.ToInt32();
            if (num <= 8 || (num >= 17 && num <= 24))
                return -1 * Target.BuccalVector;

            return 1 * Target.BuccalVector;
        }

        /// <summary>
        /// Reversed for teeth 9–24 and kept for the rest; tooth 5 keeps DistalVector, tooth 12
        /// reverses it.
        /// </summary>
        public Vector3D AdjustTargetDistalVector()
        {
            var num = Target.Num.ToInt32();
            if ((num >= 9 && num <= 16) || (num >= 17 && num <= 24))
                return -1 * Target.DistalVector;

            return 1 * Target.DistalVector;
        }

        /// <summary>
        /// Reversed above 16, the numbers tagged lower in Enable.
        /// </summary>
        public Vector3D AdjustTargetExtrusionVector()
        {
            var num = Target.Num.ToInt32();
            if (num > 16)
                return -1 * Target.ExtrusionVector;

            return 1 * Target.ExtrusionVector;
        }

        /// <summary>
        /// Draws three arrows from Position, each 15 long on a 0.1 shaft; the extrusion arrow uses
        /// the raw vector, not AdjustTargetExtrusionVector. Each call overwrites the three fields,
        /// so RemoveTargetVectors takes away only the latest set.
        /// </summary>
        protected void ShowTargetVectors()
        {
            mesh_Distal = Mesh.CreateArrow<DepthZeroMesh>(Target.Position, AdjustTargetDistalVector(), 0.1, 15, 0.15, 1, 20, Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);
            mesh_Extrusion = Mesh.CreateArrow<DepthZeroMesh>(Target.Position, Target.ExtrusionVector, 0.1, 15, 0.15, 1, 20, Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);
            mesh_Buccal = Mesh.CreateArrow<DepthZeroMesh>(Target.Position, AdjustTargetBuccalVector(), 0.1, 15, 0.15, 1, 20, Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);

            mesh_Distal.ColorMethod = colorMethodType.byLayer;
            mesh_Distal.Color = System.Drawing.Color.OrangeRed;
            ViewportLayout.Entities.Add(mesh_Distal);

            mesh_Extrusion.ColorMethod = colorMethodType.byLayer;
            mesh_Extrusion.Color = System.Drawing.Color.Blue;
            ViewportLayout.Entities.Add(mesh_Extrusion);

            mesh_Buccal.ColorMethod = colorMethodType.byLayer;
            mesh_Buccal.Color = System.Drawing.Color.LightGreen;
            ViewportLayout.Entities.Add(mesh_Buccal);
        }

        protected void RemoveTargetVectors()
        {
            ViewportLayout.Entities.Remove(mesh_Distal);
            ViewportLayout.Entities.Remove(mesh_Extrusion);
            ViewportLayout.Entities.Remove(mesh_Buccal);
        }

        private Mesh mesh_Distal;
        private Mesh mesh_Extrusion;
        private Mesh mesh_Buccal;
        private ToothBase target;
    }
}
