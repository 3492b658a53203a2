/*
 * Maps enemy unit names to the experience they are worth. The lookup uses the part of the name
 * after its last underscore, so prefixed names share one entry.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TelneRen.Backend.VO;

public static class BugExpMap
{
    static Dictionary<String, Int32> expMap;

    static BugExpMap ()
    {
        Dictionary<String, Int32> dict = new Dictionary<String, Int32> ();
        dict.Add ("BossMiniA", 25);
        dict.Add ("BossWormA", 25);
        dict.Add ("WormA02", 5);
        dict.Add ("BugLrgA01", 5);
        dict.Add ("BugLrgA02", 5);
        dict.Add ("BugMedA01", 2);
        dict.Add ("BugMedA02", 2);
        dict.Add ("Frenzy", 25);
        dict.Add ("BugMedA03", 2);
        dict.Add ("BugSmA01", 1);
        dict.Add ("BugSmA02", 1);
        dict.Add ("BugSmADestroyer01", 1);
        dict.Add ("BugSmAProwler", 1);
        dict.Add ("BugSmARepair", 1);
        dict.Add ("BugSmAScavenger", 1);
        dict.Add ("BugSmASniper01", 1);
        dict.Add ("BugSmSpyA01", 1);
        dict.Add ("QueenA", 25);
        dict.Add ("QueenASuper", 25);
        dict.Add ("QueenTerminaC", 25);

        dict.Add ("BugSmAElite01", 1);

        expMap = dict;
    }
    
    public static Boolean HasDefault (String unitName)
    {
        var postfix = GetPostfix (unitName);
        return expMap.ContainsKey (postfix);
    }
    
    public static Int32 GetDefaultExp (String unitName)
    {
        var postfix = GetPostfix (unitName);
        var outExp = 0;
        // An unknown postfix falls back to 1 experience and logs a warning. HasDefault lets
        // callers check first without triggering the warning.
        if (!expMap.TryGetValue (postfix, out outExp))
        {
            outExp = 1;
            Debug.LogWarning ("No xp defined for " + postfix);
        }
        return outExp;
    }

    /// <summary>
    /// Example: "Wave2_BugMedA01" splits into ["Wave2", "BugMedA01"] and yields "BugMedA01", worth
    /// 2. A name with no underscore is used whole.
    /// </summary>
    static String GetPostfix (String name)
    {
        var nameParts = name.Split ('_');
        return nameParts[nameParts.Length - 1];
    }
}
