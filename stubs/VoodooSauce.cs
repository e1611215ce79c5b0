// Stand-ins for the VoodooSauce SDK (consent and A/B cohorts) and its cross-promotion placement, not
// the SDK: each answers from a setting that a run or test sets.
using System;
using UnityEngine;

public static class VoodooSauce {
    public static bool GdprApplies;
    public static string PlayerCohort = "";

    public static void RequestGdprApplicability(Action<bool> callback) => callback(GdprApplies);

    public static string GetPlayerCohort() => PlayerCohort;
}

public class CrossPromotionPlacer : MonoBehaviour {
    public void Show() => gameObject.SetActive(true);

    public void Hide() => gameObject.SetActive(false);
}
