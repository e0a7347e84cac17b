/*
 * Holds a form's elements together with its identifier, creation time, harvest year and
 * deferred-availability flag. The elements are stored as passed, not copied or enumerated, and no
 * property raises change notifications.
 */
using System;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class CeretraceWrapper
    {
        public CeretraceWrapper(long calnorexId, DateTime createdAt, IEnumerable<FormViewWrapper> elements, bool defferedAvailable, int harvestYear)
        {
            Elements = elements;
            CalnorexId = calnorexId;
            CreatedAt = createdAt;
            DefferedAvailable = defferedAvailable;
            HarvestYear = harvestYear;
        }

        public long CalnorexId { get; set; }

        public int HarvestYear { get; set; }

        public DateTime CreatedAt { get; set; }

        public IEnumerable<FormViewWrapper> Elements { get; set; }

        public bool DefferedAvailable { get; set; }
    }
}
