/*
 * Data for a contrast measurement view: a bindable list of measured items, each holding a series
 * of numeric results, plus a plain list of points. Every collection getter creates an empty
 * collection on first read, so reading one never yields null, even after null was assigned. An
 * item's Difference flag is worked out from its own results each time it is read.
 */
using cyleLio.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace cyleLio.Model
{
    public class ContrastMeasure : ViewModelBase
    {
        public ObservableCollection<ContrastItem> MeasureResultList
        {
            get
            {
                if (measureResultList == null)
                {
                    measureResultList = new ObservableCollection<ContrastItem>();
                }
                return measureResultList;
            }
            // Unlike ContrastPoints, this setter raises no change notification, so a bound view
            // keeps showing the old collection until it reads the property again.
            set
            {
                if (measureResultList != value)
                {
                    measureResultList = value;
                }
            }
        }

        private ObservableCollection<ContrastItem> measureResultList;
        private List<ContrastPoint> contrastPoints;

        public List<ContrastPoint> ContrastPoints
        {
            get
            {
                if (contrastPoints == null)
                {
                    contrastPoints = new List<ContrastPoint>();
                }
                return contrastPoints;
            }
            set
            {
                contrastPoints = value;
                // The string has to match the property name, or bindings to ContrastPoints will
                // not refresh.
                OnPropertyChanged("ContrastPoints");
            }
        }
    }

    public class ContrastItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        private ObservableCollection<ContrastResult> observableCollection;

        public ObservableCollection<ContrastResult> Values
        {
            get
            {
                if (observableCollection == null)
                {
                    observableCollection = new ObservableCollection<ContrastResult>();
                }
                return observableCollection;
            }
            set
            {
                observableCollection = value;
            }
        }

        public double Normal { get; set; }

        public double Range { get; set; }

        private bool difference;

        /// <summary>
        /// The flag turns true once any two adjacent values differ, and the getter never resets it
        /// to false; with zero or one result it returns whatever was stored or last set.
        /// </summary>
        public bool Difference
        {
            get
            {
                if (Values != null && Values.Count > 0)
                {
                    // Stopping at Count - 1 keeps Values[i + 1] inside the list; for values 1, 1,
                    // 2 the check at i = 1 finds 1 != 2 and sets the flag.
                    for (int i = 0; i < Values.Count - 1; i++)
                    {
                        // The doubles are compared exactly, so values that differ by any amount
                        // count as different.
                        if (Values[i].Value != Values[i + 1].Value)
                        {
                            difference = true;
                            break;
                        }
                    }
                }

                return difference;
            }
            set
            {
                difference = value;
            }
        }
    }
    public class ContrastResult
    {
        public int Id { get; set; }

        public double Value { get; set; }

        public int Status { get; set; }
    }

    public class ContrastPhoto
    {
        public int Id { get; set; }
        public string ImgSource { get; set; }
        public string Time { get; set; }
    }
}
