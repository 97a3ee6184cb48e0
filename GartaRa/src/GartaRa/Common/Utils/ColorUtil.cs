/*
 * Converts hue in degrees, plus saturation and brightness between 0 and 1, to an opaque Color
 * using six 60-degree hue sectors.
 */
using System;
using System.Drawing;


namespace GartaRa.Common.Utils
{
    public class ColorUtil
    {
        public static Color ColorFromHSB(float Hue, float Saturation, float Brightness)
        {
            float h, s, r;
            byte P, Q, T, B;

            // A hue of 90 gives h 1.5, so the sector s is 1 and the fraction r is 0.5; a negative
            // hue leaves s negative, which matches no case and returns Color.Empty.
            h = Hue % 360f / 60.0f;
            s = (float)Math.Floor((double)h);
            r = h - s;						// fractional part of hue
            // Scaling by 256 and capping at 255 maps brightness 1 to 255 and 0.5 to 128.
            B = (byte)Math.Min(255f, 256 * Brightness);
            P = (byte)Math.Min(255f, 256 * Brightness * (1 - Saturation));
            Q = (byte)Math.Min(255f, 256 * Brightness * (1 - Saturation * r));
            T = (byte)Math.Min(255f, 256 * Brightness * (1 - Saturation * (1 - r)));

            Color vReturn = Color.Empty;
            if (Saturation <= 0)
            {
                vReturn = Color.FromArgb(B, B, B);
                return vReturn;
            }

            // Each sector assigns B, P, Q and T to red, green and blue; hue 90 at full saturation
            // and brightness gives Q 128, so the result is (128, 255, 0).
            switch ((int)s)
            {
                case 0:
                    vReturn = Color.FromArgb(B, T, P);
                    break;
                case 1:
                    vReturn = Color.FromArgb(Q, B, P);
                    break;
                case 2:
                    vReturn = Color.FromArgb(P, B, T);
                    break;
                case 3:
                    vReturn = Color.FromArgb(P, Q, B);
                    break;
                case 4:
                    vReturn = Color.FromArgb(T, P, B);
                    break;
                case 5:
                    vReturn = Color.FromArgb(B, P, Q);
                    break;
            }
            return vReturn;
        }
    }
}
