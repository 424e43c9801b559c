using System.Collections.Generic;
using System.Linq;

namespace SolvoDex.Utils
{
    /// <summary>
    /// Helpers on collections of the view models.
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// The three-state check of a list of checks: true when all are true, false when all are
        /// false (or the list is empty), null when they differ or one is null.
        /// </summary>
        public static bool? ThreeStateListCheckableCalc(IEnumerable<bool?> values)
        {
            List<bool?> list = values.ToList();
            if (list.All(value => value == true) && list.Count > 0)
            {
                return true;
            }
            if (list.All(value => value == false))
            {
                return false;
            }
            return null;
        }
    }
}
