using System;
using UnityEngine;

/// <summary>
/// The skin prefabs and the current ball and launcher skins, kept by Id in PlayerPrefs (the first of
/// each type by default); shows the current skins, or a preview, on the launcher.
/// </summary>
public class SkinsManager : MonoBehaviour {
    public static SkinsManager Instance;

    [SerializeField] private Skin[] _skins;
    [SerializeField] private Transform _launcherSkinContainer;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        // The cannon holds the current ball from the start.
        ResetCurrentSkins();
    }

    public Skin[] GetSkins() {
        return _skins;
    }

    public Skin GetCurrentSkin(Skin.SkinType type) {
        Skin[] skins = Array.FindAll(_skins, skin => skin.Type == type);
        string id = PlayerPrefs.GetString("CurrentSkin." + type);
        return Array.Find(skins, skin => skin.Id == id) ?? skins[0];
    }

    public Skin GetCurrentBallSkin() {
        return GetCurrentSkin(Skin.SkinType.Ball);
    }

    public void SetSkinForPreview(Skin skin) {
        PlayerPrefs.SetString("CurrentSkin." + skin.Type, skin.Id);
        ShowSkin(skin, true);
    }

    public void ResetCurrentSkins() {
        ShowSkin(GetCurrentBallSkin(), false);
        ShowSkin(GetCurrentSkin(Skin.SkinType.Launcher), false);
    }

    private void ShowSkin(Skin skin, bool isPreview) {
        GameObject copy = Instantiate(skin.gameObject);
        if (skin.Type == Skin.SkinType.Ball) {
            FindObjectOfType<LauncherDirectionManager>().UpdateBallSkin(copy, isPreview);
            return;
        }
        foreach (Transform child in _launcherSkinContainer) {
            Destroy(child.gameObject);
        }
        copy.transform.parent = _launcherSkinContainer;
        copy.transform.localPosition = Vector3.zero;
        copy.SetActive(true);
    }
}
