/*
 * A measure point that adds a name, a brush color and a standard point type, and carries all three
 * into its clones.
 */
using System.Windows.Media;

using cymeTo.SkullMeasurements.Enums;

namespace cymeTo.SkullMeasurements.Model
{
    public class StandardMPoint : MeasurePoint
    {
        private string name;
        /// <summary>
        /// Only Name calls OnPropertyChanged on set; Color and PointType change silently.
        /// </summary>
        public string Name { get { return name; } set { name = value; OnPropertyChanged("Name"); } }
        private Brush color;
        public Brush Color { get { return color; } set { color = value; } }
        public StandardMeasurePointType PointType { get; set; }

        public StandardMPoint()
        { }

        public StandardMPoint(double x, double y) : base(x, y)
        { }

        /// <summary>
        /// The clone gets X and Y through the base constructor, and shares the same Brush instance.
        /// </summary>
        public override object Clone()
        {
            return new StandardMPoint(this.X, this.Y)
            {
                Name = this.Name,
                Color = this.Color,
                PointType = this.PointType
            };
        }
    }
}
