/*
 * Converts a pipe spacing selection between per-item IsSelected flags and one long bitmask in
 * which bit n stands for the spacing whose Value is n. SetIsSelected reads a mask into the flags,
 * and GetSelectedItemSum builds a mask from them. The remaining methods read the flags back as
 * names or positions, or reset them to defaults.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.MainModule
{
    public class PipeSpacingHelper
    {
        public static void SetIsSelected(IEnumerable<PipeSpacing> aPipeSpacingList, long aSelectedSpacing)
        {
            foreach (var pipeSpacing in aPipeSpacingList)
            {
                // Example: a Value of 3 gives 8, so a selected spacing of 10 (bits 1 and 3)
                // selects the items with Values 1 and 3 and clears all others.
                var powerOf2 = (long)1 << pipeSpacing.Value;
                pipeSpacing.IsSelected = (aSelectedSpacing & powerOf2) > 0;
            }
        }
 
        public static void SetIsSelectedDefault(IEnumerable<PipeSpacing> aPipeSpacingList)
        {
            foreach (var pipeSpacing in aPipeSpacingList)
            {
                // Items whose ForSystem is 0 are selected by default; the others are selected only
                // when IsSelectedByDefault is set.
                pipeSpacing.IsSelected = pipeSpacing.ForSystem == 0 || pipeSpacing.IsSelectedByDefault;
            }
        }

        public static string[] GetSelectedNames(IEnumerable<PipeSpacing> aPipeSpacingList)
        {
            return aPipeSpacingList.Where(pipeSpacing => pipeSpacing.IsSelected)
                                  .Select(pipeSpacing => pipeSpacing.Name)
                                  .ToArray();
        }
 
        public static int[] GetSelectedIndices(IEnumerable<PipeSpacing> aPipeSpacingList)
        {
            var selectedIndices = new List<int>();
            var index = 0;

            // Indices are positions in enumeration order, counting unselected items too, so they
            // are not the items' Values.
            foreach (var pipeSpacing in aPipeSpacingList)
            {
                if (pipeSpacing.IsSelected)
                {
                    selectedIndices.Add(index);
                }

                index += 1;
            }

            return selectedIndices.ToArray();
        }
 
        public static long GetSelectedItemSum(IEnumerable<PipeSpacing> aPipeSpacingList)
        {
            // The seed 0 makes an empty or fully unselected list give 0; OR-ing makes duplicate
            // Values set their bit once instead of adding twice.
            return aPipeSpacingList.Where(pipeSpacing => pipeSpacing.IsSelected)
                                  .Aggregate((long)0, (current, pipeSpacing) => current | ((long)1 << pipeSpacing.Value));
        }
    }
}
