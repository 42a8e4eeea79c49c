/*
 * Holds the game's fixed colors, each built once from 0–255 channel values, plus helpers that
 * replace a color's alpha or subtract one color from another.
 */
using UnityEngine;

/// <summary>
/// The game's named colors, and a few operations on colors
/// </summary>
public static class ColorMath
{
    /// <summary>
    /// Each color is made by FromRGB when the class first loads, so every one is fully opaque.
    /// </summary>
    public static readonly Color AlmostBlack = FromRGB(20, 20, 24);
    public static readonly Color AlmostWhite = FromRGB(245, 245, 240);
    public static readonly Color DarkBlue = FromRGB(20, 30, 110);
    public static readonly Color DarkGreen = FromRGB(10, 90, 30);
    public static readonly Color DarkKhaki = FromRGB(120, 110, 50);
    public static readonly Color DarkOrange = FromRGB(200, 100, 0);
    public static readonly Color DarkRed = FromRGB(130, 10, 10);
    public static readonly Color FailureRedInner = FromRGB(255, 120, 110);
    public static readonly Color FailureRedOuter = FromRGB(120, 0, 0);
    public static readonly Color FreeButtonOrange = FromRGB(210, 110, 20);
    public static readonly Color LightGray = FromRGB(190, 190, 190);
    public static readonly Color LightGreen = FromRGB(140, 230, 140);
    public static readonly Color LightRed = FromRGB(250, 140, 140);
    public static readonly Color LightYellow = FromRGB(255, 250, 170);
    public static readonly Color MatchCompleteYellowInner = FromRGB(255, 240, 120);
    public static readonly Color MatchCompleteYellowOuter = FromRGB(120, 90, 0);
    public static readonly Color Pink = FromRGB(250, 170, 200);
    public static readonly Color ReallyLightGray = FromRGB(225, 225, 225);
    public static readonly Color RoyalBlue = FromRGB(60, 90, 200);
    public static readonly Color SuccessGreenInner = FromRGB(150, 255, 140);
    public static readonly Color SuccessGreenOuter = FromRGB(0, 100, 20);

    public static Color FromRGB(int R, int G, int B)
    {
        // Dividing by 255 maps byte channels onto Unity's 0–1 range, so 200 becomes about 0.784;
        // the three-argument constructor sets alpha to 1.
        return new Color(R / 255f, G / 255f, B / 255f);
    }

    public static Color FromAlphaAndColor(Color C, float Alpha)
    {
        // RGB is copied from C, and only alpha changes.
        return new Color(C.r, C.g, C.b, Alpha);
    }

    public static Color SubtractColors(Color A, Color B)
    {
        // Each channel is clamped at zero and A's alpha is kept: (0.5, 0.2, 0.9) minus (0.3, 0.4,
        // 0.1) gives (0.2, 0, 0.8).
        return new Color(System.Math.Max(0f, A.r - B.r), System.Math.Max(0f, A.g - B.g), System.Math.Max(0f, A.b - B.b), A.a);
    }
}
