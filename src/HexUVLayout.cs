/*
 * Maps each Hex.Pattern value to a fixed position in one texture atlas, either as integer pixel
 * coordinates or as normalized UV coordinates. A static constructor assigns every readonly field
 * once, before any member is first used, so callers need no setup call. GetHexTopPattern and
 * GetHexSidePattern compute pixel positions from coordinates written for a 4096-pixel layout and
 * scaled by TextureSize. GetTopTexturePosition, GetSideBlockTexturePosition and
 * GetSideBarTexturePosition return the precomputed UV fields instead. The Hex fields and the
 * literals in GetHexTopPattern describe the same points, so they must be edited together, and
 * every lookup returns a zero position for a pattern that has no case.
 */
using UnityEngine;

public static class HexUVLayout {
    /// <summary>
    /// Set to 76 in the static constructor, which matches the cases P0 through P75 handled by
    /// GetHexTopPattern, GetTopTexturePosition and GetSideBlockTexturePosition. Code that loops
    /// over top patterns by index depends on this staying equal to that case list.
    /// </summary>
    public static readonly int HexTopPatternCount;
    /// <summary>
    /// Set to 9, which matches the cases P0 through P8 that GetHexSidePattern handles and the nine
    /// Bar fields Bar0 through Bar8.
    /// </summary>
    public static readonly int HexSidePatternCount;

    /// <summary>
    /// Stored as a float so that TextureSize / 4096 in the pixel lookups is a floating-point
    /// division giving 0.5. An integer 2048 / 4096 would give 0, and every computed pixel
    /// coordinate would fall to -64 or 0.
    /// </summary>
    public static readonly float TextureSize;

    /// <summary>
    /// Equals 100 / 2048 = 0.048828125, the UV span of 100 pixels on a 2048-pixel texture. It is a
    /// separate field from TextureSize, so changing TextureSize does not update it.
    /// </summary>
    public static readonly float HexTopTextureScale;
    /// <summary>
    /// Holds the same value as HexTopTextureScale, 100 / 2048, yet is a separate field, so the two
    /// can be changed independently.
    /// </summary>
    public static readonly float HexSideTextureStep;

    /// <summary>
    /// UV centres for top patterns P0 to P75, in [0,1] texture space. Each equals a coordinate from
    /// GetHexTopPattern divided by 4096. For example, Hex0 is (260/4096, 3696/4096) =
    /// (0.0634765625, 0.90234375).
    /// </summary>
    public static readonly Vector2 Hex0;
    public static readonly Vector2 Hex1;
    public static readonly Vector2 Hex2;
    public static readonly Vector2 Hex3;
    public static readonly Vector2 Hex4;
    public static readonly Vector2 Hex5;
    public static readonly Vector2 Hex6;
    public static readonly Vector2 Hex7;
    public static readonly Vector2 Hex8;
    public static readonly Vector2 Hex9;
    public static readonly Vector2 Hex10;
    public static readonly Vector2 Hex11;
    public static readonly Vector2 Hex12;
    public static readonly Vector2 Hex13;
    public static readonly Vector2 Hex14;
    public static readonly Vector2 Hex15;
    public static readonly Vector2 Hex16;
    public static readonly Vector2 Hex17;
    public static readonly Vector2 Hex18;
    public static readonly Vector2 Hex19;
    public static readonly Vector2 Hex20;
    public static readonly Vector2 Hex21;
    public static readonly Vector2 Hex22;
    public static readonly Vector2 Hex23;
    public static readonly Vector2 Hex24;
    public static readonly Vector2 Hex25;
    public static readonly Vector2 Hex26;
    public static readonly Vector2 Hex27;
    public static readonly Vector2 Hex28;
    public static readonly Vector2 Hex29;
    public static readonly Vector2 Hex30;
    public static readonly Vector2 Hex31;
    public static readonly Vector2 Hex32;
    public static readonly Vector2 Hex33;
    public static readonly Vector2 Hex34;
    public static readonly Vector2 Hex35;
    public static readonly Vector2 Hex36;
    public static readonly Vector2 Hex37;
    public static readonly Vector2 Hex38;
    public static readonly Vector2 Hex39;
    public static readonly Vector2 Hex40;
    public static readonly Vector2 Hex41;
    public static readonly Vector2 Hex42;
    public static readonly Vector2 Hex43;
    public static readonly Vector2 Hex44;
    public static readonly Vector2 Hex45;
    public static readonly Vector2 Hex46;
    public static readonly Vector2 Hex47;
    public static readonly Vector2 Hex48;
    public static readonly Vector2 Hex49;
    public static readonly Vector2 Hex50;
    public static readonly Vector2 Hex51;
    public static readonly Vector2 Hex52;
    public static readonly Vector2 Hex53;
    public static readonly Vector2 Hex54;
    public static readonly Vector2 Hex55;
    public static readonly Vector2 Hex56;
    public static readonly Vector2 Hex57;
    public static readonly Vector2 Hex58;
    public static readonly Vector2 Hex59;
    public static readonly Vector2 Hex60;
    public static readonly Vector2 Hex61;
    public static readonly Vector2 Hex62;
    public static readonly Vector2 Hex63;
    public static readonly Vector2 Hex64;
    public static readonly Vector2 Hex65;
    public static readonly Vector2 Hex66;
    public static readonly Vector2 Hex67;
    public static readonly Vector2 Hex68;
    public static readonly Vector2 Hex69;
    public static readonly Vector2 Hex70;
    public static readonly Vector2 Hex71;
    public static readonly Vector2 Hex72;
    public static readonly Vector2 Hex73;
    public static readonly Vector2 Hex74;
    public static readonly Vector2 Hex75;
    
    /// <summary>
    /// UV positions returned by GetSideBlockTexturePosition. All share one v value and step in u by
    /// 0.0537109375 (220/4096), with a wider step between Block8 and Block9.
    /// </summary>
    public static readonly Vector2 Block0;
    public static readonly Vector2 Block1;
    public static readonly Vector2 Block2;
    public static readonly Vector2 Block3;
    public static readonly Vector2 Block4;
    public static readonly Vector2 Block5;
    public static readonly Vector2 Block6;
    public static readonly Vector2 Block7;
    public static readonly Vector2 Block8;
    public static readonly Vector2 Block9;
    public static readonly Vector2 Block10;
    public static readonly Vector2 Block11;
    public static readonly Vector2 Block12;
    public static readonly Vector2 Block13;
    public static readonly Vector2 Block14;
    public static readonly Vector2 Block15;
    public static readonly Vector2 Block16;
    public static readonly Vector2 Block17;
    /// <summary>
    /// UV positions returned by GetSideBarTexturePosition. Bar0 to Bar8 use the same u values as
    /// Block0 to Block8, but a lower v (0.7502441406 instead of 0.8039550781).
    /// </summary>
    public static readonly Vector2 Bar0;
    public static readonly Vector2 Bar1;
    public static readonly Vector2 Bar2;
    public static readonly Vector2 Bar3;
    public static readonly Vector2 Bar4;
    public static readonly Vector2 Bar5;
    public static readonly Vector2 Bar6;
    public static readonly Vector2 Bar7;
    public static readonly Vector2 Bar8;

    /// <summary>
    /// C# runs this once, before the first access to any static member, so every lookup sees the
    /// fields filled. Because the fields are readonly, this is the only place they can be assigned.
    /// </summary>
    static HexUVLayout()
    {
        HexTopPatternCount = 76;
        HexSidePatternCount = 9;

        // Only GetHexTopPattern and GetHexSidePattern read this. Their literals are written for a
        // 4096-pixel layout and multiplied by TextureSize / 4096. The UV fields below do not
        // depend on it.
        TextureSize = 2048;

        HexTopTextureScale = 100f / 2048f;
        HexSideTextureStep = 100f / 2048f;
        // First top row, P0 to P17: centres alternate between one middle v value and a higher and
        // lower v pair. This gives three staggered positions per column group, for example Hex0 in
        // the middle, then Hex1 above and Hex2 below at the same u.
        Hex0 = new Vector2(0.06347656f, 0.902343762f);
        Hex1 = new Vector2(0.1379394531f, 0.9506836f);
        Hex2 = new Vector2(0.1379394531f, 0.8542480469f);
        Hex3 = new Vector2(0.2128906f, 0.902343762f);
        Hex4 = new Vector2(0.2875976562f, 0.9506836f);
        Hex5 = new Vector2(0.2875976562f, 0.8542480469f);
        Hex6 = new Vector2(0.3625488f, 0.902343762f);
        Hex7 = new Vector2(0.4370117188f, 0.9506836f);
        Hex8 = new Vector2(0.4370117188f, 0.8542480469f);
        // The u value jumps from 0.4370 to 0.5635 here, a wider gap than the step of about 0.075
        // elsewhere in the row. GetHexTopPattern has the same jump, from 1790 to 2308.
        Hex9 = new Vector2(0.5634766f, 0.902343762f);
        Hex10 = new Vector2(0.6379394531f, 0.9506836f);
        Hex11 = new Vector2(0.6379394531f, 0.8542480469f);
        Hex12 = new Vector2(0.7128906f, 0.902343762f);
        Hex13 = new Vector2(0.7873535f, 0.9506836f);
        Hex14 = new Vector2(0.7873535f, 0.8542480469f);
        Hex15 = new Vector2(0.8620605f, 0.902343762f);
        Hex16 = new Vector2(0.9367676f, 0.9506836f);
        Hex17 = new Vector2(0.9367676f, 0.8542480469f);
        // Second group, P18 to P36, repeats the same three-position stagger at lower v values and
        // with a slightly different u spacing from the first row.
        Hex18 = new Vector2(0.0524902344f, 0.402343762f);
        Hex19 = new Vector2(0.1269531f, 0.4506836f);
        Hex20 = new Vector2(0.1269531f, 0.3542480469f);
        Hex21 = new Vector2(0.2019043f, 0.402343762f);
        Hex22 = new Vector2(0.2766113f, 0.4506836f);
        Hex23 = new Vector2(0.2766113f, 0.3542480469f);
        Hex24 = new Vector2(0.3515625f, 0.402343762f);
        Hex25 = new Vector2(0.4260254f, 0.4506836f);
        Hex26 = new Vector2(0.4260254f, 0.3542480469f);
        Hex27 = new Vector2(0.4997559f, 0.402343762f);
        Hex28 = new Vector2(0.5742188f, 0.4506836f);
        Hex29 = new Vector2(0.5742188f, 0.3542480469f);
        Hex30 = new Vector2(0.6491699f, 0.402343762f);
        Hex31 = new Vector2(0.7236328f, 0.4506836f);
        Hex32 = new Vector2(0.7236328f, 0.3542480469f);
        Hex33 = new Vector2(0.798584f, 0.402343762f);
        Hex34 = new Vector2(0.8730469f, 0.4506836f);
        Hex35 = new Vector2(0.8730469f, 0.3542480469f);
        Hex36 = new Vector2(0.9482422f, 0.402343762f);
        // P37 to P75 form three more rows, and each alternates between just two v values. For
        // example, Hex37 is at v 0.3076 and Hex38 at v 0.2593, with no third position per column.
        Hex37 = new Vector2(0.0524902344f, 0.3076171875f);
        Hex38 = new Vector2(0.1269531f, 0.2592773438f);
        Hex39 = new Vector2(0.2019043f, 0.3076171875f);
        Hex40 = new Vector2(0.2766113f, 0.2592773438f);
        Hex41 = new Vector2(0.3515625f, 0.3076171875f);
        Hex42 = new Vector2(0.4260254f, 0.2592773438f);
        Hex43 = new Vector2(0.4997559f, 0.3076171875f);
        Hex44 = new Vector2(0.5742188f, 0.2592773438f);
        Hex45 = new Vector2(0.6491699f, 0.3076171875f);
        Hex46 = new Vector2(0.7236328f, 0.2592773438f);
        Hex47 = new Vector2(0.798584f, 0.3076171875f);
        Hex48 = new Vector2(0.8730469f, 0.2592773438f);
        Hex49 = new Vector2(0.9482422f, 0.3076171875f);

        Hex50 = new Vector2(0.0524902344f, 0.2114257813f);
        Hex51 = new Vector2(0.1269531f, 0.163085938f);
        Hex52 = new Vector2(0.2019043f, 0.2114257813f);
        Hex53 = new Vector2(0.2766113f, 0.163085938f);
        Hex54 = new Vector2(0.3515625f, 0.2114257813f);
        Hex55 = new Vector2(0.4260254f, 0.163085938f);
        Hex56 = new Vector2(0.4997559f, 0.2114257813f);
        Hex57 = new Vector2(0.5742188f, 0.163085938f);
        Hex58 = new Vector2(0.6491699f, 0.2114257813f);
        Hex59 = new Vector2(0.7236328f, 0.163085938f);
        Hex60 = new Vector2(0.798584f, 0.2114257813f);
        Hex61 = new Vector2(0.8730469f, 0.163085938f);
        Hex62 = new Vector2(0.9482422f, 0.2114257813f);
        Hex63 = new Vector2(0.0524902344f, 0.1149902344f);
        Hex64 = new Vector2(0.1269531f, 0.0666503906f);
        Hex65 = new Vector2(0.2019043f, 0.1149902344f);
        Hex66 = new Vector2(0.2766113f, 0.0666503906f);
        Hex67 = new Vector2(0.3515625f, 0.1149902344f);
        Hex68 = new Vector2(0.4260254f, 0.0666503906f);
        Hex69 = new Vector2(0.4997559f, 0.1149902344f);
        Hex70 = new Vector2(0.5742188f, 0.0666503906f);
        Hex71 = new Vector2(0.6491699f, 0.1149902344f);
        Hex72 = new Vector2(0.7236328f, 0.0666503906f);
        Hex73 = new Vector2(0.798584f, 0.1149902344f);
        Hex74 = new Vector2(0.8730469f, 0.0666503906f);
        Hex75 = new Vector2(0.9482422f, 0.1149902344f);

        // Block0 to Block8 sit at u = 44/4096 + k·220/4096 for k from 0 to 8. For example, Block1
        // is 264/4096 = 0.064453125.
        Block0 = new Vector2(0.01074218750f, 0.80395507810f);
        Block1 = new Vector2(0.0644531250f, 0.80395507810f);
        Block2 = new Vector2(0.1181640625f, 0.80395507810f);
        Block3 = new Vector2(0.1718750f, 0.80395507810f);
        Block4 = new Vector2(0.2255859375f, 0.80395507810f);
        Block5 = new Vector2(0.2792968750f, 0.80395507810f);
        Block6 = new Vector2(0.3330078125f, 0.80395507810f);
        Block7 = new Vector2(0.38671875f, 0.80395507810f);
        Block8 = new Vector2(0.4404296875f, 0.80395507810f);
        // The next nine blocks restart at u = 2092/4096 and keep the same 220/4096 step, leaving a
        // larger gap after Block8.
        Block9 = new Vector2(0.5107421875f, 0.80395507810f);
        Block10 = new Vector2(0.5644531250f, 0.80395507810f);
        Block11 = new Vector2(0.6181640625f, 0.80395507810f);
        Block12 = new Vector2(0.67187500f, 0.80395507810f);
        Block13 = new Vector2(0.7255859375f, 0.80395507810f);
        Block14 = new Vector2(0.7792968750f, 0.80395507810f);
        Block15 = new Vector2(0.8330078125f, 0.80395507810f);
        Block16 = new Vector2(0.8867187500f, 0.80395507810f);
        Block17 = new Vector2(0.9404296875f, 0.80395507810f);

        // These are the same nine u values as Block0 to Block8, at one lower v, so a bar and the
        // block with the same index share a column.
        Bar0 = new Vector2(0.01074218750f, 0.7502441406f);
        Bar1 = new Vector2(0.0644531250f, 0.7502441406f);
        Bar2 = new Vector2(0.1181640625f, 0.7502441406f);
        Bar3 = new Vector2(0.1718750f, 0.7502441406f);
        Bar4 = new Vector2(0.2255859375f, 0.7502441406f);
        Bar5 = new Vector2(0.2792968750f, 0.7502441406f);
        Bar6 = new Vector2(0.3330078125f, 0.7502441406f);
        Bar7 = new Vector2(0.38671875f, 0.7502441406f);
        Bar8 = new Vector2(0.4404296875f, 0.7502441406f);
    }

    /// <summary>
    /// Returns an integer pixel position for a top pattern. Each case takes a coordinate written
    /// for a 4096-pixel layout, scales it by TextureSize / 4096, truncates it to int, and then
    /// subtracts 64 on both axes. Dividing the same literals by 4096 gives the matching Hex field.
    /// </summary>
    public static Coord2 GetHexTopPattern(Hex.Pattern top)
    {
        switch(top)
		{
			// Worked case: with TextureSize 2048, the scale is 0.5. So x = (int)(130) - 64 = 66
			// and y = (int)(1848) - 64 = 1784. The coordinate before the subtraction is Hex0
			// multiplied by 2048.
			case Hex.Pattern.P0: return new Coord2((int) (260f * (TextureSize / 4096)) - 64, (int) (3696f * (TextureSize / 4096)) - 64);												
			// Odd literals lose half a pixel: 565 × 0.5 = 282.5 truncates to 282, giving x = 218.
			// The cast truncates toward zero rather than rounding.
			case Hex.Pattern.P1: return new Coord2((int) (565f * (TextureSize / 4096)) - 64, (int) (3894f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P2: return new Coord2((int) (565f * (TextureSize / 4096)) - 64, (int) (3499f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P3: return new Coord2((int) (872f * (TextureSize / 4096)) - 64, (int) (3696f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P4: return new Coord2((int) (1178f * (TextureSize / 4096)) - 64, (int) (3894f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P5: return new Coord2((int) (1178f * (TextureSize / 4096)) - 64, (int) (3499f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P6: return new Coord2((int) (1485f * (TextureSize / 4096)) - 64, (int) (3696f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P7: return new Coord2((int) (1790f * (TextureSize / 4096)) - 64, (int) (3894f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P8: return new Coord2((int) (1790f * (TextureSize / 4096)) - 64, (int) (3499f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P9: return new Coord2((int) (2308f * (TextureSize / 4096)) - 64, (int) (3696f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P10: return new Coord2((int) (2613f * (TextureSize / 4096)) - 64, (int) (3894f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P11: return new Coord2((int) (2613f * (TextureSize / 4096)) - 64, (int) (3499f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P12: return new Coord2((int) (2920f * (TextureSize / 4096)) - 64, (int) (3696f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P13: return new Coord2((int) (3225f * (TextureSize / 4096)) - 64, (int) (3894f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P14: return new Coord2((int) (3225f * (TextureSize / 4096)) - 64, (int) (3499f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P15: return new Coord2((int) (3531f * (TextureSize / 4096)) - 64, (int) (3696f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P16: return new Coord2((int) (3837f * (TextureSize / 4096)) - 64, (int) (3894f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P17: return new Coord2((int) (3837f * (TextureSize / 4096)) - 64, (int) (3499f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P18: return new Coord2((int) (215f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P19: return new Coord2((int) (520f * (TextureSize / 4096)) - 64, (int) (1846f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P20: return new Coord2((int) (520f * (TextureSize / 4096)) - 64, (int) (1451f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P21: return new Coord2((int) (827f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P22: return new Coord2((int) (1133f * (TextureSize / 4096)) - 64, (int) (1846f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P23: return new Coord2((int) (1133f * (TextureSize / 4096)) - 64, (int) (1451f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P24: return new Coord2((int) (1440f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P25: return new Coord2((int) (1745f * (TextureSize / 4096)) - 64, (int) (1846f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P26: return new Coord2((int) (1745f * (TextureSize / 4096)) - 64, (int) (1451f * (TextureSize / 4096)) - 64);
			// The literal 2047 instead of an even number means x = (int)1023.5 - 64 = 959. This
			// matches Hex27's u value of 0.4997559 (2047/4096).
			case Hex.Pattern.P27: return new Coord2((int) (2047f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P28: return new Coord2((int) (2352f * (TextureSize / 4096)) - 64, (int) (1846f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P29: return new Coord2((int) (2352f * (TextureSize / 4096)) - 64, (int) (1451f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P30: return new Coord2((int) (2659f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P31: return new Coord2((int) (2964f * (TextureSize / 4096)) - 64, (int) (1846f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P32: return new Coord2((int) (2964f * (TextureSize / 4096)) - 64, (int) (1451f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P33: return new Coord2((int) (3271f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P34: return new Coord2((int) (3576f * (TextureSize / 4096)) - 64, (int) (1846f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P35: return new Coord2((int) (3576f * (TextureSize / 4096)) - 64, (int) (1451f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P36: return new Coord2((int) (3884f * (TextureSize / 4096)) - 64, (int) (1648f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P37: return new Coord2((int) (215f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P38: return new Coord2((int) (520f * (TextureSize / 4096)) - 64, (int) (1062f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P39: return new Coord2((int) (827f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P40: return new Coord2((int) (1133f * (TextureSize / 4096)) - 64, (int) (1062f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P41: return new Coord2((int) (1440f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P42: return new Coord2((int) (1745f * (TextureSize / 4096)) - 64, (int) (1062f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P43: return new Coord2((int) (2047f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P44: return new Coord2((int) (2352f * (TextureSize / 4096)) - 64, (int) (1062f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P45: return new Coord2((int) (2659f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P46: return new Coord2((int) (2964f * (TextureSize / 4096)) - 64, (int) (1062f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P47: return new Coord2((int) (3271f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P48: return new Coord2((int) (3576f * (TextureSize / 4096)) - 64, (int) (1062f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P49: return new Coord2((int) (3884f * (TextureSize / 4096)) - 64, (int) (1260f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P50: return new Coord2((int) (215f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P51: return new Coord2((int) (520f * (TextureSize / 4096)) - 64, (int) (668f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P52: return new Coord2((int) (827f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P53: return new Coord2((int) (1133f * (TextureSize / 4096)) - 64, (int) (668f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P54: return new Coord2((int) (1440f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P55: return new Coord2((int) (1745f * (TextureSize / 4096)) - 64, (int) (668f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P56: return new Coord2((int) (2047f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P57: return new Coord2((int) (2352f * (TextureSize / 4096)) - 64, (int) (668f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P58: return new Coord2((int) (2659f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P59: return new Coord2((int) (2964f * (TextureSize / 4096)) - 64, (int) (668f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P60: return new Coord2((int) (3271f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P61: return new Coord2((int) (3576f * (TextureSize / 4096)) - 64, (int) (668f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P62: return new Coord2((int) (3884f * (TextureSize / 4096)) - 64, (int) (866f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P63: return new Coord2((int) (215f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P64: return new Coord2((int) (520f * (TextureSize / 4096)) - 64, (int) (273f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P65: return new Coord2((int) (827f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P66: return new Coord2((int) (1133f * (TextureSize / 4096)) - 64, (int) (273f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P67: return new Coord2((int) (1440f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P68: return new Coord2((int) (1745f * (TextureSize / 4096)) - 64, (int) (273f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P69: return new Coord2((int) (2047f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P70: return new Coord2((int) (2352f * (TextureSize / 4096)) - 64, (int) (273f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P71: return new Coord2((int) (2659f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P72: return new Coord2((int) (2964f * (TextureSize / 4096)) - 64, (int) (273f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P73: return new Coord2((int) (3271f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P74: return new Coord2((int) (3576f * (TextureSize / 4096)) - 64, (int) (273f * (TextureSize / 4096)) - 64);
			case Hex.Pattern.P75: return new Coord2((int) (3884f * (TextureSize / 4096)) - 64, (int) (471f * (TextureSize / 4096)) - 64);            
	    }
        // Reached only for a pattern without a case, such as an integer cast to Hex.Pattern
        // outside P0 to P75. Callers get (0,0), which cannot be told apart from a real position at
        // the origin.
        return new Coord2(0, 0);
    }

    /// <summary>
    /// Returns an integer pixel position for side patterns P0 to P8 by scaling 4096-layout literals
    /// by TextureSize / 4096. Unlike GetHexTopPattern, it applies no -64 offset, so the result is
    /// the scaled point itself.
    /// </summary>
    public static Coord2 GetHexSidePattern(Hex.Pattern side)
    {
        switch(side)
		{
			// Every case shares y = 2934 × 0.5 = 1467 at TextureSize 2048. Only x varies. For
			// example, P0 gives (50, 1467) and P1 gives (160, 1467).
			case Hex.Pattern.P0: return new Coord2((int) ( 100f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P1: return new Coord2((int) ( 320f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P2: return new Coord2((int) ( 528f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P3: return new Coord2((int) ( 764f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P4: return new Coord2((int) ( 984f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P5: return new Coord2((int) ( 1194f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P6: return new Coord2((int) ( 1406f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P7: return new Coord2((int) ( 1630f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
			case Hex.Pattern.P8: return new Coord2((int) ( 1854f * (TextureSize / 4096)), (int) ( 2934f * (TextureSize / 4096)));
		}                                                                                
	    // Any pattern from P9 upward falls through to (0,0), because only nine side patterns have
	    // cases. This matches HexSidePatternCount.
	    return new Coord2(0, 0);
    }

    /// <summary>
    /// Returns the precomputed UV centre for a top pattern, one distinct Hex field per case. Its
    /// output corresponds to GetHexTopPattern's point before the 64 subtraction, divided by
    /// TextureSize.
    /// </summary>
    public static Vector2 GetTopTexturePosition(Hex.Pattern top)
	{
		switch(top)
		{
			case Hex.Pattern.P0: return Hex0;
			case Hex.Pattern.P1: return Hex1;
			case Hex.Pattern.P2: return Hex2;
			case Hex.Pattern.P3: return Hex3;
			case Hex.Pattern.P4: return Hex4;
			case Hex.Pattern.P5: return Hex5;
			case Hex.Pattern.P6: return Hex6;
			case Hex.Pattern.P7: return Hex7;
			case Hex.Pattern.P8: return Hex8;
			case Hex.Pattern.P9: return Hex9;
			case Hex.Pattern.P10: return Hex10;
			case Hex.Pattern.P11: return Hex11;
			case Hex.Pattern.P12: return Hex12;
			case Hex.Pattern.P13: return Hex13;
			case Hex.Pattern.P14: return Hex14;
			case Hex.Pattern.P15: return Hex15;
			case Hex.Pattern.P16: return Hex16;
			case Hex.Pattern.P17: return Hex17;
			case Hex.Pattern.P18: return Hex18;
			case Hex.Pattern.P19: return Hex19;
			case Hex.Pattern.P20: return Hex20;
			case Hex.Pattern.P21: return Hex21;
			case Hex.Pattern.P22: return Hex22;
			case Hex.Pattern.P23: return Hex23;
			case Hex.Pattern.P24: return Hex24;
			case Hex.Pattern.P25: return Hex25;
			case Hex.Pattern.P26: return Hex26;
			case Hex.Pattern.P27: return Hex27;
			case Hex.Pattern.P28: return Hex28;
			case Hex.Pattern.P29: return Hex29;
			case Hex.Pattern.P30: return Hex30;
			case Hex.Pattern.P31: return Hex31;
			case Hex.Pattern.P32: return Hex32;
			case Hex.Pattern.P33: return Hex33;
			case Hex.Pattern.P34: return Hex34;
			case Hex.Pattern.P35: return Hex35;
			case Hex.Pattern.P36: return Hex36;
			case Hex.Pattern.P37: return Hex37;
			case Hex.Pattern.P38: return Hex38;
			case Hex.Pattern.P39: return Hex39;
			case Hex.Pattern.P40: return Hex40;
			case Hex.Pattern.P41: return Hex41;
			case Hex.Pattern.P42: return Hex42;
			case Hex.Pattern.P43: return Hex43;
			case Hex.Pattern.P44: return Hex44;
			case Hex.Pattern.P45: return Hex45;
			case Hex.Pattern.P46: return Hex46;
			case Hex.Pattern.P47: return Hex47;
			case Hex.Pattern.P48: return Hex48;
			case Hex.Pattern.P49: return Hex49;
			case Hex.Pattern.P50: return Hex50;
			case Hex.Pattern.P51: return Hex51;
			case Hex.Pattern.P52: return Hex52;
			case Hex.Pattern.P53: return Hex53;
			case Hex.Pattern.P54: return Hex54;
			case Hex.Pattern.P55: return Hex55;
			case Hex.Pattern.P56: return Hex56;
			case Hex.Pattern.P57: return Hex57;
			case Hex.Pattern.P58: return Hex58;
			case Hex.Pattern.P59: return Hex59;
			case Hex.Pattern.P60: return Hex60;
			case Hex.Pattern.P61: return Hex61;
			case Hex.Pattern.P62: return Hex62;
			case Hex.Pattern.P63: return Hex63;
			case Hex.Pattern.P64: return Hex64;
			case Hex.Pattern.P65: return Hex65;
			case Hex.Pattern.P66: return Hex66;
			case Hex.Pattern.P67: return Hex67;
			case Hex.Pattern.P68: return Hex68;
			case Hex.Pattern.P69: return Hex69;
			case Hex.Pattern.P70: return Hex70;
			case Hex.Pattern.P71: return Hex71;
			case Hex.Pattern.P72: return Hex72;
			case Hex.Pattern.P73: return Hex73;
			case Hex.Pattern.P74: return Hex74;
			case Hex.Pattern.P75: return Hex75;		
	    }
        // Same fallback rule as the pixel lookups: a pattern without a case returns (0,0) in UV
        // space, which is the texture's corner.
        return Vector2.zero;
	}

	/// <summary>
	/// Chooses which Block UV to use for a pattern's side. Many patterns share one block, for
	/// example P0, P3, P9 and P18 all return Block0. The result is therefore not an index formula
	/// and must be read case by case.
	/// </summary>
	public static Vector2 GetSideBlockTexturePosition(Hex.Pattern top)
	{
		switch(top)
		{
			case Hex.Pattern.P0: return Block0;
			case Hex.Pattern.P1: return Block1;
			case Hex.Pattern.P2: return Block2;
			case Hex.Pattern.P3: return Block0;
			case Hex.Pattern.P4: return Block1;
			case Hex.Pattern.P5: return Block2;
			// P6 returns Block9 from the second block group, while its neighbours P5 and P7 return
			// Block2 and Block1.
			case Hex.Pattern.P6: return Block9;
			case Hex.Pattern.P7: return Block1;
			case Hex.Pattern.P8: return Block2;
			case Hex.Pattern.P9: return Block0;
			// P10 to P17 use Block3 to Block8 rather than the Block0 to Block2 cycle that most
			// other patterns fall back to.
			case Hex.Pattern.P10: return Block3;
			case Hex.Pattern.P11: return Block4;
			case Hex.Pattern.P12: return Block5;
			case Hex.Pattern.P13: return Block3;
			case Hex.Pattern.P14: return Block4;
			case Hex.Pattern.P15: return Block6;
			case Hex.Pattern.P16: return Block7;
			case Hex.Pattern.P17: return Block8;
			case Hex.Pattern.P18: return Block0;
			case Hex.Pattern.P19: return Block1;
			case Hex.Pattern.P20: return Block2;
			case Hex.Pattern.P21: return Block0;
			case Hex.Pattern.P22: return Block1;
			case Hex.Pattern.P23: return Block2;
			case Hex.Pattern.P24: return Block0;
			case Hex.Pattern.P25: return Block1;
			// P26 to P32 draw on Block9 to Block14. P31 and P32 both return Block13.
			case Hex.Pattern.P26: return Block14;
			case Hex.Pattern.P27: return Block10;
			case Hex.Pattern.P28: return Block9;
			case Hex.Pattern.P29: return Block11;
			case Hex.Pattern.P30: return Block12;
			case Hex.Pattern.P31: return Block13;
			case Hex.Pattern.P32: return Block13;
			case Hex.Pattern.P33: return Block0;
			case Hex.Pattern.P34: return Block1;
			case Hex.Pattern.P35: return Block2;
			case Hex.Pattern.P36: return Block0;
			case Hex.Pattern.P37: return Block0;
			case Hex.Pattern.P38: return Block1;
			// P39 and P41 both map to Block11, and P40 and P42 both map to Block12, which breaks
			// the Block0–Block2 cycle used by the rest of this row.
			case Hex.Pattern.P39: return Block11;
			case Hex.Pattern.P40: return Block12;
			case Hex.Pattern.P41: return Block11;
			case Hex.Pattern.P42: return Block12;
			case Hex.Pattern.P43: return Block0;
			case Hex.Pattern.P44: return Block1;
			case Hex.Pattern.P45: return Block2;
			case Hex.Pattern.P46: return Block0;
			case Hex.Pattern.P47: return Block0;
			case Hex.Pattern.P48: return Block1;
			case Hex.Pattern.P49: return Block2;
			case Hex.Pattern.P50: return Block0;
			case Hex.Pattern.P51: return Block1;
			case Hex.Pattern.P52: return Block2;
			case Hex.Pattern.P53: return Block0;
			case Hex.Pattern.P54: return Block1;
			case Hex.Pattern.P55: return Block2;
			case Hex.Pattern.P56: return Block0;
			case Hex.Pattern.P57: return Block1;
			case Hex.Pattern.P58: return Block2;
			case Hex.Pattern.P59: return Block0;
			case Hex.Pattern.P60: return Block0;
			case Hex.Pattern.P61: return Block1;
			case Hex.Pattern.P62: return Block2;
			case Hex.Pattern.P63: return Block0;
			case Hex.Pattern.P64: return Block1;
			case Hex.Pattern.P65: return Block2;
			case Hex.Pattern.P66: return Block0;
			case Hex.Pattern.P67: return Block1;
			case Hex.Pattern.P68: return Block2;
			case Hex.Pattern.P69: return Block0;
			case Hex.Pattern.P70: return Block1;
			case Hex.Pattern.P71: return Block2;
			case Hex.Pattern.P72: return Block0;
			case Hex.Pattern.P73: return Block0;
			case Hex.Pattern.P74: return Block1;
			case Hex.Pattern.P75: return Block2;
		}
        // A pattern without a case returns Vector2.zero, the same as the other UV lookups.
        return Vector2.zero;
	}

	/// <summary>
	/// Returns the Bar UV for a pattern. For P0 to P35, the bar index is the pattern number modulo
	/// 9. For example, P20 gives 20 mod 9 = 2, which is Bar2. From P36 onward, each row restarts at
	/// Bar0 and repeats Bar8 once, so a plain modulo no longer holds.
	/// </summary>
	public static Vector2 GetSideBarTexturePosition(Hex.Pattern side)
	{
		switch(side)
		{
			case Hex.Pattern.P0: return Bar0;
			case Hex.Pattern.P1: return Bar1;
			case Hex.Pattern.P2: return Bar2;
			case Hex.Pattern.P3: return Bar3;
			case Hex.Pattern.P4: return Bar4;
			case Hex.Pattern.P5: return Bar5;
			case Hex.Pattern.P6: return Bar6;
			case Hex.Pattern.P7: return Bar7;
			case Hex.Pattern.P8: return Bar8;
			case Hex.Pattern.P9: return Bar0;
			case Hex.Pattern.P10: return Bar1;
			case Hex.Pattern.P11: return Bar2;
			case Hex.Pattern.P12: return Bar3;
			case Hex.Pattern.P13: return Bar4;
			case Hex.Pattern.P14: return Bar5;
			case Hex.Pattern.P15: return Bar6;
			case Hex.Pattern.P16: return Bar7;
			case Hex.Pattern.P17: return Bar8;
			case Hex.Pattern.P18: return Bar0;
			case Hex.Pattern.P19: return Bar1;
			case Hex.Pattern.P20: return Bar2;
			case Hex.Pattern.P21: return Bar3;
			case Hex.Pattern.P22: return Bar4;
			case Hex.Pattern.P23: return Bar5;
			case Hex.Pattern.P24: return Bar6;
			case Hex.Pattern.P25: return Bar7;
			case Hex.Pattern.P26: return Bar8;
			case Hex.Pattern.P27: return Bar0;
			case Hex.Pattern.P28: return Bar1;
			case Hex.Pattern.P29: return Bar2;
			case Hex.Pattern.P30: return Bar3;
			case Hex.Pattern.P31: return Bar4;
			case Hex.Pattern.P32: return Bar5;
			case Hex.Pattern.P33: return Bar6;
			case Hex.Pattern.P34: return Bar7;
			case Hex.Pattern.P35: return Bar8;
			// P36 repeats Bar8 instead of wrapping to Bar0 (36 mod 9 would be 0). The next entry,
			// P37, restarts at Bar0.
			case Hex.Pattern.P36: return Bar8;
			case Hex.Pattern.P37: return Bar0;
			case Hex.Pattern.P38: return Bar1;
			case Hex.Pattern.P39: return Bar2;
			case Hex.Pattern.P40: return Bar3;
			case Hex.Pattern.P41: return Bar4;
			case Hex.Pattern.P42: return Bar5;
			case Hex.Pattern.P43: return Bar6;
			case Hex.Pattern.P44: return Bar7;
			case Hex.Pattern.P45: return Bar8;
			// P46, P59 and P72 each repeat Bar8 in the same way. After each one, three patterns
			// follow with Bar0 to Bar2.
			case Hex.Pattern.P46: return Bar8;
			case Hex.Pattern.P47: return Bar0;
			case Hex.Pattern.P48: return Bar1;
			case Hex.Pattern.P49: return Bar2;
			// P50 restarts at Bar0 even though P49 returned Bar2, so the sequence here is Bar0,
			// Bar1, Bar2, Bar0.
			case Hex.Pattern.P50: return Bar0;
			case Hex.Pattern.P51: return Bar1;
			case Hex.Pattern.P52: return Bar2;
			case Hex.Pattern.P53: return Bar3;
			case Hex.Pattern.P54: return Bar4;
			case Hex.Pattern.P55: return Bar5;
			case Hex.Pattern.P56: return Bar6;
			case Hex.Pattern.P57: return Bar7;
			case Hex.Pattern.P58: return Bar8;
			case Hex.Pattern.P59: return Bar8;
			case Hex.Pattern.P60: return Bar0;
			case Hex.Pattern.P61: return Bar1;
			case Hex.Pattern.P62: return Bar2;
			// P63 restarts at Bar0 right after P62 returned Bar2, the same reset seen at P50.
			case Hex.Pattern.P63: return Bar0;
			case Hex.Pattern.P64: return Bar1;
			case Hex.Pattern.P65: return Bar2;
			case Hex.Pattern.P66: return Bar3;
			case Hex.Pattern.P67: return Bar4;
			case Hex.Pattern.P68: return Bar5;
			case Hex.Pattern.P69: return Bar6;
			case Hex.Pattern.P70: return Bar7;
			case Hex.Pattern.P71: return Bar8;
			case Hex.Pattern.P72: return Bar8;
			case Hex.Pattern.P73: return Bar0;
			case Hex.Pattern.P74: return Bar1;
			case Hex.Pattern.P75: return Bar2;
		}
        // Patterns without a case return Vector2.zero, matching the fallback of every other lookup
        // in this class.
        return Vector2.zero;
	}
}
