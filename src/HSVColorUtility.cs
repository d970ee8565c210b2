using UnityEngine;

/// <summary>
/// RGB/HSV conversions plus helpers that tweak hue, saturation and value. H, S and V here all run 0
/// to 1, not degrees.
/// </summary>
public class HSVColorUtility : MonoBehaviour
{
    //interface
    public static Color ModulateLuminanceByPercent(Color inColor, float luminanceValue, bool alsoModSat = false)
    {
        return popLumHSV(inColor, luminanceValue, alsoModSat);
    }

    /// <summary>
    /// Sets V to luminanceValue outright, keeping hue and saturation.
    /// </summary>
    public static Color ModulateLuminanceToValue(Color inColor, float luminanceValue)
    {
        return adjustValueHSV(inColor, luminanceValue);
    }

    public static Color ModulateColorForGrayscale(Color inColor, float grayValueOffset)
    {
        return colorMatchOnGrayTexture(inColor, grayValueOffset);
    }

    /// <summary>
    /// Takes hue and saturation from hueColor and value from inColor, keeping inColor's alpha.
    /// </summary>
    public static Color MixColorHueSat(Color inColor, Color hueColor)
    {
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(inColor, out hsv.x, out hsv.y, out hsv.z);

        Vector3 hueHSV = new Vector3(0, 0, 0);

        RGBToHSV(hueColor, out hueHSV.x, out hueHSV.y, out hueHSV.z);

        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(hueHSV.x, hueHSV.y, hsv.z);
        result.a = inColor.a;
        return result;
    }

    public static Color adjustAlpha(Color thisColor, float thisAlpha)
    {
        return new Color(thisColor.r, thisColor.g, thisColor.b, thisAlpha);
    }
    /// <summary>
    /// Average distance of each channel from mid grey: 0 for (0.5, 0.5, 0.5), 1 for pure black,
    /// white or primaries.
    /// </summary>
    public static float colorIntensity(Color sourceColor)
    {
        float rAbsVal = Mathf.Abs((sourceColor.r * 2.0f) - 1.0f);
        float gAbsVal = Mathf.Abs((sourceColor.g * 2.0f) - 1.0f);
        float bAbsVal = Mathf.Abs((sourceColor.b * 2.0f) - 1.0f);
        return (rAbsVal + gAbsVal + bAbsVal) / 3.0f;
    }
    /// <summary>
    /// Compensates a colour meant for tinting a gray texture of brightness grayValue. A grayValue
    /// of zero divides by zero.
    /// </summary>
    public static Color colorMatchOnGrayTexture(Color sourceColor, float grayValue)
    {
        Vector3 startHSV = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out startHSV.x, out startHSV.y, out startHSV.z);

        // Color multiply also scales alpha, but alpha of tempColor is never used.
        Color tempColor = sourceColor * grayValue;
        Vector3 gvHSV = new Vector3(0, 0, 0);

        RGBToHSV(tempColor, out gvHSV.x, out gvHSV.y, out gvHSV.z);

        Vector3 deltaHSV = new Vector3(0, 0, 0);
        deltaHSV.x = startHSV.x - gvHSV.x;
        deltaHSV.y = startHSV.y - gvHSV.y;
        deltaHSV.z = startHSV.z - gvHSV.z;

        Vector3 newHSV = new Vector3(0, 0, 0);

        newHSV.x = Mathf.Clamp01(startHSV.x + deltaHSV.x);
        newHSV.y = Mathf.Clamp01(startHSV.y + deltaHSV.y);
        newHSV.z = Mathf.Clamp01(startHSV.z + (deltaHSV.z * (1 / grayValue)));

        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(newHSV.x, newHSV.y, newHSV.z);
        result.a = sourceColor.a;
        return result;
    }

    public static Color adjustLumToGrayValue(Color sourceColor, float targetGV)
    {
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out hsv.x, out hsv.y, out hsv.z);


        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(hsv.x, hsv.y, Mathf.Clamp01(targetGV));
        result.a = sourceColor.a;
        return result;
    }

    /// <summary>
    /// lumPct of 1 leaves the colour alone; above 1 moves V toward 1, below 1 toward 0. With V 0.4:
    /// 1.5 gives 0.4 + 0.6*0.5 = 0.7, and 0.5 gives 0.4 - 0.4*0.5 = 0.2.
    /// </summary>
    public static Color adjustLumHSV(Color sourceColor, float lumPct)
    {
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out hsv.x, out hsv.y, out hsv.z);

        // darken from 100% to 0%
        // base tint is distance from 100% grey
        //		e.g., 50% darken --> NewColor = OriginalColor - 0.5 * (OriginalColor - 100g)
        // we clamp the darken to 100g, which is the level of 'no effect' for a given tint

        // what is the baseline color?
        // so find the 'distance' of our tint from pure white/black
        float distLuminance = 1.0f - hsv.z;

        float origLuminance = hsv.z;

        float finalLum = 1;

        // if it's over 1, it's a brightening, and should be ADDED to the color
        if (lumPct > 1)
        {
            lumPct -= 1.0f;

            finalLum = distLuminance * lumPct;
        }
        // if it's under 1, it's a darkening, and should be subtracted from the color TOWARD black
        else if (lumPct < 1)
        {
            lumPct = 1.0f - lumPct;

            finalLum = -origLuminance * lumPct;
        }
        else { return sourceColor; }

        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(hsv.x, hsv.y, Mathf.Clamp01(hsv.z + finalLum));
        result.a = sourceColor.a;
        return result;

    }

    public static Color adjustValueHSV(Color sourceColor, float setValue)
    {
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out hsv.x, out hsv.y, out hsv.z);

        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(hsv.x, hsv.y, setValue);
        result.a = sourceColor.a;
        return result;
    }

    /// <summary>
    /// Mirrors the percentage about 1, so 1.3 becomes 0.7 and 1 stays unchanged.
    /// </summary>
    public Color adjustLumHSVInvert(Color sourceColor, float lumPct)
    {
        // can't just flip it: the adjustment range of adjustLumHSV() runs around 1.0,
        // so we need to invert the range of baseline luminosity as well.
        // this does that to the input, before calling luminance modification fn
        float newLumPct = 2.0f - lumPct;

        return adjustLumHSV(sourceColor, newLumPct);
    }

    /// <summary>
    /// Adds popAmt to V, clamped to 0..1. With alsoModSat, whatever V overshoots 1 is taken off
    /// saturation: V 0.8 plus 0.5 overshoots by 0.3, so S 0.6 drops to 0.3.
    /// </summary>
    public static Color popLumHSV(Color sourceColor, float popAmt, bool alsoModSat = false)
    {
        // brightens w/o regard to darkening of base color
        // e.g., red @ 50% sat, 50% brightness + variance of 70% = same red but full brightness at 50% sat
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out hsv.x, out hsv.y, out hsv.z);

        Color result = new Color(0, 0, 0, 0);

        result = HSVToRGB(hsv.x, hsv.y, Mathf.Clamp01(hsv.z + popAmt));
        result.a = sourceColor.a;

        Vector3 newHSV;

        if (alsoModSat)
        {
            float foundExcess = 0;
            if (hsv.z + popAmt > 1.0f)
            {
                foundExcess = (hsv.z + popAmt - 1f) * 1.0f;
            }

            newHSV = new Vector3(0, 0, 0);
            RGBToHSV(result, out newHSV.x, out newHSV.y, out newHSV.z);

            // This second conversion drops the alpha set above, so it is restored afterwards.
            result = HSVToRGB(newHSV.x, Mathf.Clamp01(newHSV.y - foundExcess), newHSV.z);
            result.a = sourceColor.a;
        }

        return result;
    }

    /// <summary>
    /// Same scheme as adjustLumHSV but for saturation: 1 is unchanged, 2 reaches full, 0 reaches
    /// none.
    /// </summary>
    public static Color adjustSatHSV(Color sourceColor, float satPct)
    {
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out hsv.x, out hsv.y, out hsv.z);

        float distLuminance = 1.0f - hsv.y;

        float origLuminance = hsv.y;

        float finalLum = 1;

        // if it's over 1, saturation is raised toward full
        if (satPct > 1)
        {
            satPct -= 1.0f;

            finalLum = distLuminance * satPct;
        }
        // if it's under 1, saturation is lowered toward none
        else if (satPct < 1)
        {
            satPct = 1.0f - satPct;

            finalLum = -origLuminance * satPct;
        }
        else { return sourceColor; }

        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(hsv.x, Mathf.Clamp01(hsv.y + finalLum), hsv.z);
        result.a = sourceColor.a;
        return result;

    }

    /// <summary>
    /// Wraps hue above 1 or below 0 back into range.
    /// </summary>
    public static Color OffsetHue(Color sourceColor, float offsetPct)
    {
        Vector3 hsv = new Vector3(0, 0, 0);

        RGBToHSV(sourceColor, out hsv.x, out hsv.y, out hsv.z);

        float newHue = hsv.x;
        newHue += offsetPct;
        while (newHue > 1) { newHue = Mathf.Clamp01(newHue - 1); }
        while (newHue < 0) { newHue += 1.0f; }

        Color result = new Color(0, 0, 0, 0);
        result = HSVToRGB(newHue, hsv.y, hsv.z);
        result.a = sourceColor.a;
        return result;
    }
    // end interface

    //hue      0-1
    //sat      0-1
    //color    0-1
    //result   0-1

    #region Color Method Reference
    /*
	 * https://en.wikipedia.org/wiki/HSL_and_HSV
	 * 
	 * r,g,b values are from 0 to 1
	 * h = [0,360], s = [0,1], v = [0,1]
	 *		if s == 0, then h = -1 (undefined)
	 * 
	 * MAX is the maximum of r, g, and b
	 * MIN is the minimum of r, g, and b
	 * 
	 * H =   { undefined 			if MAX == MIN
	 *       { 60 X (g - b)/(MAX - MIN) + 0) 	if MAX == r and g >= b
	 *       { 60 X (g - b)/(MAX - MIN) + 360) 	if MAX == r and g < b
	 *       { 60 X (b - r)/(MAX - MIN) + 120) 	if MAX == g
	 * 		 { 60 X (r - g)/(MAX - MIN) + 240) 	if MAX == b
	 * 
	 * S = { 0 							if MAX = 0
	 *     { 1 - (MIN/MAX) 	
	 * 
	 * V = MAX
	 * */

    //HSV_TO_RGB
    /*
	 * https://en.wikipedia.org/wiki/HSL_and_HSV
	 * 
	 * 0 <= HV <= 360 (degrees)
	 * 0 <= S <= 1
	 * 0 <= V <= 1
	 * 
	 * MAX = V
	 * 
	 * C = V X S
	 * X = C X (1 - ABS((H/60) % 2 - 1))
	 * m = V - C
	 * 
	 * R', G', B' are given by
	 * 		if 0 <= H < 60 then R,G,B = C,X,0
	 * 		if 60 <= H < 120 then R,G,B = X,C,0
	 * 		if 120 <= H < 180 then R,G,B = 0,C,X
	 * 		if 180 <= H < 240 then R,G,B = 0,X,C
	 * 		if 240 <= H < 300 then R,G,B = X,0,C
	 * 		if 300 <= H < 360 then R,G,B = C,0,X
	 * 
	 * R = R'+ M;
	 * G = G' + M;
	 * B = B'+ M;
	 * */
    #endregion
    public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
    {
        // Picks the largest channel; ties go to green over blue and to red over green. The offset
        // 0, 2 or 4 is the hue sextant start that becomes 0, 1/3 or 2/3 after dividing by 6.
        if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
        {
            RGBToHSVHelper(4, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
        }
        else
        if (rgbColor.g > rgbColor.r)
        {
            RGBToHSVHelper(2, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);

        }
        else
        {
            RGBToHSVHelper(0, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
        }
    }

    private static void RGBToHSVHelper(float offset, float dominantcolor, float colorone, float colortwo, out float H, out float S, out float V)
    {
        V = dominantcolor;
        // Black gives H 0 and S 0.
        if (V != 0)
        {
            float small = 0;
            if (colorone > colortwo)
            {
                small = colortwo;
            }
            else
            {
                small = colorone;
            }

            float diff = V - small;
            if (diff != 0)
            {
                S = diff / V;
                // Example: pure yellow (1, 1, 0) uses red as dominant, giving H = (0 + 1)/6 = 1/6.
                H = offset + ((colorone - colortwo) / diff);
            }
            else
            {
                S = 0;
                H = offset + (colorone - colortwo);
            }

            H = H / 6;
            // Negative results, such as magenta-side reds, wrap into 0..1.
            if (H < 0)
            {
                H += 1.0f;
            }
        }
        else
        {
            S = 0;
            H = 0;
        }
    }

    /// <summary>
    /// H is in 0..1 and scaled to six sextants. Grey (S 0) ignores hue; V 0 returns opaque black.
    /// </summary>
    public static Color HSVToRGB(float H, float S, float V)
    {
        if (S == 0)
        {
            return new Color(V, V, V);
        }
        else if (V == 0)
        {
            return Color.black;
        }
        else
        {
            Color retColor = Color.black;
            float tempHue = H * 6;
            int i = Mathf.FloorToInt(tempHue);
            float f = tempHue - i;
            float p = V * (1 - S);
            float q = V * (1 - (S * f));
            float t = V * (1 - (S * (1 - f)));
            // Cases are shifted by one so H slightly below 0 (case 0) and H of exactly 1 (case 7)
            // still map to valid colours; anything outside leaves black.
            switch (i + 1)
            {
                case 0:
                    {
                        retColor.r = V;
                        retColor.g = p;
                        retColor.b = q;
                    }
                    break;
                case 1:
                    {
                        retColor.r = V;
                        retColor.g = t;
                        retColor.b = p;
                    }
                    break;
                case 2:
                    {
                        retColor.r = q;
                        retColor.g = V;
                        retColor.b = p;
                    }
                    break;
                case 3:
                    {
                        retColor.r = p;
                        retColor.g = V;
                        retColor.b = t;
                    }
                    break;
                case 4:
                    {
                        retColor.r = p;
                        retColor.g = q;
                        retColor.b = V;
                    }
                    break;
                case 5:
                    {
                        retColor.r = t;
                        retColor.g = p;
                        retColor.b = V;
                    }
                    break;
                case 6:
                    {
                        retColor.r = V;
                        retColor.g = p;
                        retColor.b = q;
                    }
                    break;
                case 7:
                    {
                        retColor.r = V;
                        retColor.g = t;
                        retColor.b = p;
                    }
                    break;
            }
            // Clamping guards against inputs with S or V outside 0..1.
            retColor.r = Mathf.Clamp(retColor.r, 0, 1f);
            retColor.g = Mathf.Clamp(retColor.g, 0, 1f);
            retColor.b = Mathf.Clamp(retColor.b, 0, 1f);
            return retColor;
        }
    }
}
