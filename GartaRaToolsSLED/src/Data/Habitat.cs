/*
 * Declares the delegate signature for handlers of habitat events.
 */
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Data
{
    public delegate void HabitatEventHandler(object sender, HabitatEventArgs e);
}
