/*
 * Contract that maps an array of teeth to a sequence of movement-difficulty records.
 */
using System.Collections.Generic;

namespace cyleLio.Helpers
{
    public interface IToothMovementDifficultyCalculator
    {
        IEnumerable<ToothMovementDifficultyInfo> Calculate(Core.Model.ToothBase[] teeth);
    }
}
