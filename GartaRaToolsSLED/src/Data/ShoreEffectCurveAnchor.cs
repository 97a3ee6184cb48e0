/*
 * Adds no members to CurveAnchor; TerrainShoreEffect.CreateAnchor creates it as its anchor type.
 */
namespace GartaRa.Tools.SLED.Data
{
    public class ShoreEffectCurveAnchor : CurveAnchor
    {
    }
}
