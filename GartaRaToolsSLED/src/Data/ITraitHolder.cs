/*
 * Named object that lists its traits and checks for one by name.
 */
using GartaRa.Common;
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
    public interface ITraitHolder : INameable
    {
        IEnumerable GetTraits();
        bool    HasTrait( string TraitName );
    }
}
