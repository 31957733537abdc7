/*
 * Holds a gingiva mesh together with its upper/lower location and announces each change through
 * ModelBase's OnPropertyChanged. Both setters skip the notification when the new value equals the
 * current one.
 */
using cyleLio.Core.Model;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cyleLio.Model
{
    public class GingivaManager : cyleLio.Core.Model.ModelBase
    {
        private Mesh mGingivaMesh;
        public Mesh GingivaMesh
        {
            get { return mGingivaMesh; }
            set
            {
                // Meshes are compared with !=, so assigning the same instance again raises no
                // notification.
                if (mGingivaMesh != value)
                {
                    this.mGingivaMesh = value;
                    this.OnPropertyChanged("GingivaMesh");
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

    }
}
