using System.Collections.Generic;
using System.Linq;
using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.Sources
{
    public static class MultiEditHardware
    {
        /// <summary>
        /// The edit model is chosen from the first station alone; stations of another type are
        /// left out. Returns null for no station.
        /// </summary>
        public static IMultiEditBase Get(IEnumerable<PageStation> stations)
        {
            var first = stations.FirstOrDefault();
            if (first == null)
            {
                return null;
            }
            var same = stations.Where(s => s.GetType() == first.GetType()).ToList();
            if (first is PageStation1600)
            {
                return new MultiEditPageStation16(same);
            }
            if (first is PageStation400)
            {
                return new MultiEditPageStation<PageStation400>(same);
            }
            if (first is PageStation800)
            {
                return new MultiEditPageStation<PageStation800>(same);
            }
            if (first is PageStation1650)
            {
                return new MultiEditPageStation<PageStation1650>(same);
            }
            return new MultiEditPageStation<PageStation>(same);
        }
    }
}
