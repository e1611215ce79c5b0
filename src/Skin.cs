using UnityEngine;

/// <summary>
/// The "new" badge state is saved per skin in PlayerPrefs under the key "&lt;Id&gt;.isNew".
/// </summary>
public class Skin : MonoBehaviour {
    public Sprite SkinBadge;
    public Sprite SkinBadgeLocked;
    public SkinType Type;
    public string Id;

    private bool _hasCheckedIsNew;
    private bool _isNew;

    public enum SkinType {
        Ball,
        Launcher
    }

    public bool IsNew() {
        if (!_hasCheckedIsNew) {
            // Read once and cached; later PlayerPrefs changes made outside this instance are not
            // seen.
            _isNew = PlayerPrefs.GetInt(Id + ".isNew", 0) == 1;
            _hasCheckedIsNew = true;
        }
        return _isNew;
    }

    public void MarkAsNew() {
        // Checks the cached field without loading it first, so calling it before IsNew may repeat a
        // write.
        if (_isNew) {
            return;
        }

        _isNew = true;
        PlayerPrefs.SetInt(Id + ".isNew", 1);
    }

    public void MarkAsSeen() {
        if (!IsNew()) {
            return;
        }

        _isNew = false;
        PlayerPrefs.SetInt(Id + ".isNew", 0);
    }
}
