/*
 * Exposes a current scale, a call to change it, and a setter for its UnitOfWorkForSmart data
 * source.
 */
using TalnoVo.Smart.Core.Data;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.NorneNor.VisualItems
{
    internal interface IVisualItemScaleProvider
    {
        double CurrentScale { get; }

        void ChangeScale();
        void SetDataSource(UnitOfWorkForSmart aDataSource);
    }
}
