/*
 * Shared base for manipulators that act on an arch block reference: it finds the target among the
 * viewport's entities, places the manipulator at the arch axis origin, and offers change-notifying
 * properties plus a completion event. Target is chosen either as the single selected
 * ArchBlockReference or by block name; when nothing matches, Target is null and Location is left
 * unchanged, which ArchControlPointManipulator checks before showing its handle. Derived classes
 * call OnTransformationChangedCompleted to hand the total transformation and the drag's start and
 * end points to subscribers.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using cymeTo.Core.Model;
using System;
using System.Linq;

namespace cyleLio.Core.Model
{
    public abstract class ArchManipulatorBase : ManipulatorBase
    {
        ArchBlockReference target;

        Point3D startPoint;
        public ArchBlockReference Target
        {
            get { return target; }
            set
            {
                // Notifies only when the value actually changes, so reassigning the same arch
                // raises nothing; the other setters follow the same rule.
                if (target != value)
                {
                    target = value;
                    OnPropertyChanged("Target");
                }
            }
        }

        /// <summary>
        /// 点击开始点
        /// </summary>
        public Point3D StartPoint
        {
            get { return startPoint; }
            set
            {
                if (startPoint != value)
                {
                    startPoint = value;

                    OnPropertyChanged("StartPoint");
                }
            }
        }

        /// <summary>
        /// Mouse contact Point
        /// </summary>
        public Point3D EndPoint
        {
            get { return endPoint; }
            set
            {
                if (endPoint != value)
                {
                    endPoint = value;


                    OnPropertyChanged("EndPoint");
                }
            }
        }

        Point3D endPoint;

        double totalValue;
        public double TotalValue
        {
            get { return totalValue; }
            set
            {
                if (totalValue != value)
                {
                    totalValue = value;

                    OnPropertyChanged("TotalValue");
                }
            }
        }

        public override void Enable()
        {
            // SingleOrDefault returns null when nothing is selected but throws when more than one
            // ArchBlockReference is selected, so at most one may be selected when this runs.
            Target = ViewportLayout.Entities.SingleOrDefault((item) => item is ArchBlockReference && item.Selected) as ArchBlockReference;
            if (Target == null)
            {
                return;
            }
            Location = Target.Arch.Axis.O;
        }
        public virtual void Enable(string name)
        {
            // Matches by BlockName; as with the selection overload, two references sharing the
            // name make SingleOrDefault throw.
            Target = ViewportLayout.Entities.SingleOrDefault((item) => item is ArchBlockReference && (item as ArchBlockReference).BlockName.Equals(name)) as ArchBlockReference;
            if (target == null)
            {
                return;
            }
            Location = Target.Arch.Axis.O;
        }

        public delegate void TransformationChangedCompletedEventHander(object sender, TransformationChangedCompletedEventArgs args);
        public event TransformationChangedCompletedEventHander TransformationChangedCompleted;

        public void OnTransformationChangedCompleted(Transformation _totalTransformation, Point3D start, Point3D end)
        {
            // With no subscribers nothing is created or raised.
            if (TransformationChangedCompleted != null)
            {
                TransformationChangedCompleted(this,
                    new TransformationChangedCompletedEventArgs(_totalTransformation, start, end));
            }
        }
    }


    /// <summary>
    /// Plain data holder passed to TransformationChangedCompleted handlers; it does not derive from
    /// EventArgs.
    /// </summary>
    public class TransformationChangedCompletedEventArgs
    {
        public Transformation TotalTransformation { get; set; }
        public Point3D StartPoint { get; set; }
        public Point3D EndPoint { get; set; }

        public TransformationChangedCompletedEventArgs(Transformation value, Point3D start, Point3D end)
        {
            this.TotalTransformation = value;
            this.StartPoint = start;
            this.EndPoint = end;
        }
    }

}
