/*
 * Contract for a named, prioritized group of trait holders that is itself a trait holder, with
 * add, remove and an acceptance check.
 */
using GartaRa.Common;
using System.Collections;
namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// Summary description for ITraitHolderGroup.
    /// </summary>
    public interface ITraitHolderGroup : ITraitHolderProvider, IEnumerable, INameable, ITraitHolder, IPrioritable
    {
        int Add(ITraitHolder val);
        bool CanAccept(ITraitHolder th);
        void Remove(ITraitHolder item);
    }
}
