using Gameplay;
using UI;
using UnityEngine;

/// <summary>
/// Sets the game going: creates the plain managers, keeps the run's score from the ball's height and
/// pays it out once when the run ends.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager Instance;

    [SerializeField] private GameObject _perfectText;
    [SerializeField] private GameObject _fastForwardButton;
    [SerializeField] private float _fastForwardTimeScale;

    private ScoreManager _scoreManager;
    private bool _gameFinished;

    private void Awake() {
        Instance = this;
        new PopupManager();
        _scoreManager = new ScoreManager(FindObjectOfType<InGameUi>());
    }

    public void SaveProgress() {
        Data.PlayerProgress.Instance.Save();
    }

    public void UpdateDistancePlayerStats() {
        // One unit is one foot; the score is the highest point of this run.
        int height = Mathf.RoundToInt(FindObjectOfType<PlayerManager>().transform.position.y);
        if (height > _scoreManager.GetScore()) {
            _scoreManager.SetScore(height);
        }
    }

    public void ShowPerfectText() {
        _perfectText.SetActive(true);
    }

    public void ShowFastForwardButton() {
        _fastForwardButton.SetActive(true);
    }

    public void OnFastForwardButtonTriggered() {
        Time.timeScale = _fastForwardTimeScale;
    }

    public void GameFinished() {
        if (_gameFinished) {
            return;
        }
        _gameFinished = true;
        Upgrades.Instance.AddMoney(_scoreManager.GetScore());
        // Shows the new money beside the score.
        _scoreManager.SetScore(_scoreManager.GetScore());
        SaveProgress();
    }
}
