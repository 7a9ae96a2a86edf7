/*
 * Packs a time from 0 to 255 seconds into 16 bits: the whole seconds go in the high byte and the
 * fraction, in 255ths, in the low byte. For example, 3.5 packs to 0x037F and unpacks to about
 * 3.498.
 */
using UnityEngine;

public static class FloatPacker {

    public static ushort PackTime(float time)
    {
        time = Mathf.Clamp(time, 0f, 255f);
        var remainder = time - Mathf.Floor(time);

        var whole = (byte)time;
        var frac = (byte)((remainder) * 255);
        var concatenated = whole << 8 | frac;

        return (ushort)concatenated;
    }
    
    public static float UnpackTime(ushort time)
    {
        var whole = (byte)((time & 0xff00) >> 8);
        var frac = (byte)(time & 0xff);

        float result = (float)whole;

        result += ((float)frac) / 255;

        return result;
    }
}
