/*
 * Unpacks the low three bytes of a packed integer color into a six-digit uppercase hex string or a
 * Unity Color, ignoring the top byte; 0x12345678 gives "345678".
 */
using System;
using UnityEngine;

public class ColorExtensions {

    public ColorExtensions () {
    }

    public static String to_rgb(int argb) {
        int R = (argb >> 16) & 0xFF;
         int G = (argb >> 8) & 0xFF;
         int B = (argb) & 0xFF;

         return String.Format("{0:X2}{1:X2}{2:X2}", R, G, B);
    }

    public static Color to_color (int argb) {
        int R = (argb >> 16) & 0xFF;
        int G = (argb >> 8) & 0xFF;
        int B = (argb) & 0xFF;

        // Each channel 0..255 becomes 0..1, and alpha stays 1.
        return new Color ((float) R / (float) 255, (float) G / (float) 255, (float) B / (float) 255);
    }
}
