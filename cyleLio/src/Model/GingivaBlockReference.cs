/*
 * A gingiva block reference that carries an upper/lower location and reports changes to IsUpper
 * and Location through INotifyPropertyChanged. MakeVisible sets the entity's Visible flag by
 * comparing a requested location with Location.
 */
using System.ComponentModel;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cyleLio.Model
{
    public class GingivaBlockReference : BlockReference, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyChanged)
        {
            // Nothing is raised when no handler is attached.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
        }


        private bool mIsUpper;
        public bool IsUpper
        {
            get { return this.mIsUpper; }
            set
            {
                // The event fires only on a real change, so assigning the same value twice
                // notifies once.
                if (this.mIsUpper != value)
                {
                    this.mIsUpper = value;
                    this.OnPropertyChanged("IsUpper");
                }
            }
        }

        private Core.DentalUpperLowerKind mLocation;
        public Core.DentalUpperLowerKind Location
        {
            get { return mLocation; }
            set
            {
                if (mLocation != value)
                {
                    this.mLocation = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        public void MakeVisible(object sender, Core.DentalUpperLowerKind visibleLocation)
        {
            // Both shows the reference whatever its Location; any other kind shows it only on an
            // exact match, e.g. Location Upper with Lower hides it. IsUpper is not consulted.
            if (visibleLocation == Core.DentalUpperLowerKind.Both)
            {
                this.Visible = true;
                return;
            }

            this.Visible = this.Location == visibleLocation;
        }
    }
}
