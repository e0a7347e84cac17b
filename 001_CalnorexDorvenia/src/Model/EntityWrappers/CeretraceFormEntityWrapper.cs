/*
 * Wraps a sequence of form view wrappers, storing it as given without copying or enumerating it.
 */
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class CeretraceFormEntityWrapper
    {
        public CeretraceFormEntityWrapper(IEnumerable<FormViewWrapper> elements)
        {
            Elements = elements;
        }

        public IEnumerable<FormViewWrapper> Elements { get; set; }
    }
}
