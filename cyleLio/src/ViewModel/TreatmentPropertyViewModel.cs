/*
 * Holds a work area view model and exposes that work area's treatment plan. Replacing the work
 * area raises a change notice for WorkAreaVM.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core.Model;

namespace cyleLio.ViewModel
{
    public class TreatmentPropertyViewModel : ViewModelBase
    {
        /// <summary>
        /// 工作区展示对象
        /// </summary>
        private WorkAreaViewModel workAreaVM;
        public WorkAreaViewModel WorkAreaVM
        {
            get
            {
                return workAreaVM;
            }
            set
            {
                if (workAreaVM != value)
                {
                    workAreaVM = value;
#pragma warning disable 618
                    OnPropertyChanged("WorkAreaVM");
#pragma warning restore 618
                    OnPropertyChanged("WorkAreaVM");
                }
            }
        }

        /// <summary>
        /// WorkAreaVM must be set before this property is read. While WorkAreaVM is null, this
        /// getter throws a NullReferenceException.
        /// </summary>
        public DentalPlan Plan
        {
            get { return WorkAreaVM.Plan; }
        }


        /// <summary>
        /// Lets other types in the assembly, and derived types, raise change notices for this view
        /// model.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
