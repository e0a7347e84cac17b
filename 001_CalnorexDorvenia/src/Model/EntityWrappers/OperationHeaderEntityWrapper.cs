/*
 * Copies the three title labels of an OperationsEntity, in order, into Title, Subtitle and Comment
 * for display.
 */
using Calnorex.Dorvenia.Model.Entities;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OperationHeaderEntityWrapper
    {
        public OperationHeaderEntityWrapper(OperationsEntity operationsEntity)
        {
            Title = operationsEntity.LibelleTitre1;
            Subtitle = operationsEntity.LibelleTitre2;
            Comment = operationsEntity.LibelleTitre3;
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Comment { get; set; }
    }
}
