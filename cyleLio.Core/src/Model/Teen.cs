/*
 * A ToothBase subclass that adds one linked ToothBase, SimulationTooth. Its setter raises a change
 * notification only when a different reference is assigned.
 */
using System;
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    [Serializable]
    public class Teen : ToothBase
    {
        #region Teen Devired Property

        private ToothBase simulationTooth;

        public ToothBase SimulationTooth
        {
            get { return simulationTooth; }
            set
            {
                if (simulationTooth != value)
                {
                    simulationTooth = value;
                    OnPropertyChanged("SimulationTooth");
                }
            }
        }

        #endregion
    }
}
