/*
 * Holds the data for a site between two tooth references: a position derived from their mesial and
 * distal points, visibility tied to both teeth, a lock flag and two numeric values. TrueValue is
 * kept equal to the IPR value minus ProValue, rounded to two decimals. The IPR value-change event
 * recomputes TrueValue outright, and each ProValue change shifts it by the opposite of the step.
 * Setters raise property-change notifications only when the stored value differs.
 */
using System;
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    [Serializable]
    public class IPRSiteInfo : ModelBase
    {
        #region Interface Field

        private string number;

        private IPR ipr;

        private Point3D position;

        private bool visible;

        private ToothBaseBlockReference toothOne;

        private ToothBaseBlockReference toothTwo;

        private bool locked;

        #endregion

        #region Interface Property

        public string Number
        {
            // The number is read lazily from ToothOne.Num and cached once it is non-null, so
            // ToothOne must be set before the first read. Replacing ToothOne later does not change
            // the cached number.
            get
            {
                if (number == null)
                    number = ToothOne.Num;
                return number;
            }
        }

        public ToothBaseBlockReference ToothOne
        {
            get { return toothOne; }
            set
            {
                if (toothOne != value)
                {
                    toothOne = value;
                    OnPropertyChanged("ToothOne");
                }
            }
        }

        public ToothBaseBlockReference ToothTwo
        {
            get { return toothTwo; }
            set
            {
                if (toothTwo != value)
                {
                    toothTwo = value;
                    OnPropertyChanged("ToothTwo");
                }
            }
        }

        public Point3D Position
        {
            get
            {
                // Each read recomputes the position when both teeth and their facial axis points
                // exist, ignoring any value assigned earlier; otherwise it returns Origin. For
                // example, if both teeth are in quad 1, with ToothOne mesial (0,0,0) and ToothTwo
                // distal (2,0,0), the position is (1,0,0).
                if (toothOne != null && toothTwo != null && toothOne.FacialAxisPoint != null &&
                    toothTwo.FacialAxisPoint != null)
                {
                    if ((toothOne.Quad == 1 && toothTwo.Quad == 1) || (toothOne.Quad == 3 && toothTwo.Quad == 3))
                        position = (toothOne.MesialPoint + toothTwo.DistalPoint) / 2;
                    else if (toothOne.Quad != toothTwo.Quad)
                        position = (toothOne.MesialPoint + toothTwo.MesialPoint) / 2;
                    else
                        position = (toothOne.DistalPoint + toothTwo.MesialPoint) / 2;
                }
                else
                {
                    position = Point3D.Origin;
                }

                return position;
            }
            set
            {
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        public IPR IPR
        {
            get { return ipr; }
            set
            {
                if (ipr != value)
                {
                    ipr = value;
                    if (ipr != null)
                    {
                        // The site number is stamped onto the IPR before subscribing. Removing the
                        // handler first means assigning the same IPR again cannot attach it twice.
                        ipr.TargetSiteNumber = Number;
                        ipr.IPRValueChanged -= OnIPRChanged;
                        ipr.IPRValueChanged += OnIPRChanged;
                    }

                    OnPropertyChanged("IPR");
                }
            }
        }

        public bool IsUpper
        {
            // Tooth numbers up to 16 count as upper. A null Num converts to 0 and so counts as
            // upper, while non-numeric text throws FormatException.
            get { return Convert.ToInt32(ToothOne.Num) <= 16; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    // Turning visibility on is honoured only when both teeth exist and both are
                    // visible; otherwise the field is set to false.
                    if (value)
                    {
                        if (ToothOne == null || ToothTwo == null)
                            value = false;
                        else
                            value = ToothOne.Visible & ToothTwo.Visible;
                    }
                    visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        public bool Locked
        {
            get { return locked; }
            set
            {
                if (locked != value)
                {
                    locked = value;
                    OnPropertyChanged("Locked");
                }
            }
        }

        private double proValue;

        public double ProValue
        {
            get { return proValue; }
            set
            {
                if (proValue != value)
                {
                    // The handler runs before the field changes, so it receives the old value. For
                    // example, with TrueValue 1.0, moving ProValue from 0.3 to 0.5 gives 1.0 +
                    // (0.3 - 0.5) = 0.8.
                    OnProValueChanged(value, proValue);
                    proValue = value;
                    OnPropertyChanged("ProValue");
                }
            }
        }

        private double trueValue;

        public double TrueValue
        {
            get { return trueValue; }
            set
            {
                if (trueValue != value)
                {
                    trueValue = value;
                    OnPropertyChanged("TrueValue");
                }
            }
        }

        #endregion

        #region Interface Method

        public void NoticePositionChanged()
        {
            // The first assignment clears the field and raises a Position change if the field held
            // a point. Listeners that re-read the property get a freshly computed point from the
            // getter.
            Position = null;
            Position = position;
        }

        private void OnIPRChanged(object obj, IPRValueChangedEventArgs e)
        {
            // Both operands are rounded to 8 decimals and the difference to 2. For example, an IPR
            // value of 0.5 with ProValue 0.2 gives TrueValue 0.3.
            TrueValue = double.Parse((DoubleConverter(e.NewValue) - DoubleConverter(proValue)).ToString("f2"));
        }

        private void OnProValueChanged(double newValue, double oldValue)
        {
            TrueValue += double.Parse((DoubleConverter(oldValue) - DoubleConverter(newValue)).ToString("f2"));
        }

        private double DoubleConverter(double value)
        {
            var sourceValue = value;
            // The value is rounded by a round trip through 8-decimal text in the current culture.
            // For example, 0.1234567891 becomes 0.12345679.
            return double.Parse(sourceValue.ToString("f8"));
        }

        public double GetDistalIndex(ToothBaseBlockReference transBlockReference)
        {
            // Numbers above 16 are shifted down by 16, then subtracted from 7: 20 gives 4 and then
            // 3, and 5 gives 2. A non-numeric Num leaves result at 0 from TryParse.
            double result = 0;
            if (double.TryParse(transBlockReference.EntityRefed.Num, out result))
            {
                if (result > 16) result -= 16;
                result = 7 - result;
            }
            return result;
        }

        #endregion
    }
}
