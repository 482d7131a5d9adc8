/*
 * Edits several page stations at once through one shared Value whose buttons hold only what all
 * the stations agree on. Add folds each station's button commands and legends into Value, clearing
 * any that differ to null. Apply later copies every non-null button value back to each station, so
 * a null entry leaves each station's own value in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Commands;

namespace TALDEZA.TaldeTro.Sources
{
    /*
    * 
    * Common code for Page Station types
    * 
    */

    class MultiEditPageStation<T> : MultiEditPrioritySource<T>, IMultiEditBase where T : PageStation, new()
    {
        public MultiEditPageStation(IEnumerable<PageStation> items) : base(items.OfType<PriorityCommandSource>())
        {
        }

        public int ButtonCount { get; set; }

        public override void Add(object item)
        {
            var ps = item as PageStation;

            // Only indexes present on both the incoming station and Value are merged. Extra
            // buttons on either side are left alone.
            for (var n = 0; n < ps.Buttons.Count; ++n)
            {
                if (n < (Value as PageStation).Buttons.Count)
                {
                    // The first station seeds Value. After that, a difference clears the entry:
                    // legends "Fire" and "Fire" stay "Fire", but "Fire" and "Exit" become null.
                    if (IsEmpty)
                    {
                        Value.Buttons[n].Command = ps.Buttons[n].Command;
                        Value.Buttons[n].Legend = ps.Buttons[n].Legend;
                    }
                    else
                    {
                        if (Value.Buttons[n].Command != ps.Buttons[n].Command)
                        {
                            Value.Buttons[n].Command = null;
                        }

                        if (Value.Buttons[n].Legend != ps.Buttons[n].Legend)
                        {
                            Value.Buttons[n].Legend = null;
                        }
                    }
                }
            }

            // base.Add runs after the merge, so the IsEmpty test above sees the state from before
            // this item was added.
            base.Add(item);
        }

        public override void Apply()
        {
            // The base settings are applied before the buttons.
            base.Apply();

            foreach (var item in Items)
            {
                var ps = item as PageStation;

                for (var n = 0; n < (Value as PageStation).Buttons.Count; ++n)                    
                {
                    if (n < ps.Buttons.Count)
                    {
                        // A null here means the stations disagreed and nothing was changed, so
                        // each station keeps its own command.
                        if (Value.Buttons[n].Command != null)
                        {
                            ps.Buttons[n].Command = Value.Buttons[n].Command;
                        }

                        if (Value.Buttons[n].Legend != null)
                        {
                            ps.Buttons[n].Legend = Value.Buttons[n].Legend;
                        }
                    }
                }
            }
        }
    }
}
