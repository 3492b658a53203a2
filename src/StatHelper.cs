/*
 * Returns the loaded squad's XP if one is loaded, else TelneRenUber's XP, else 0.
 */
using UnityEngine;

public static class StatHelper {
	public static int LoadXP() {
		if(TelneRenState.Instance != null && TelneRenState.Instance.IsSquadLoaded) {
			return TelneRenState.Instance.squad.xp;
		}
		else if(TelneRenUber.Instance != null) {
			return TelneRenUber.Instance.XP;
		}
		else {
			return 0;
		}
	}
}
