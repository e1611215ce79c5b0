/*
 * Holds the current score in memory and sends it, with the money value read from Upgrades, to
 * InGameUi on construction and after every change; the parameterless increment adds one.
 */
using UI;

public class ScoreManager {

    private readonly InGameUi _inGameUi;
    private int _score;

    public ScoreManager(InGameUi inGameUi) {
        _inGameUi = inGameUi;
        _score = 0;
        UpdateDisplay();
    }

    private void UpdateDisplay() {
        _inGameUi.UpdateDisplay(_score, Gameplay.Upgrades.Instance.GetMoney());
    }

    public void IncrementScore(int increment) {
        _score += increment;
        UpdateDisplay();
    }

    public void IncrementScore() {
        IncrementScore(1);
    }

    public void SetScore(int score) {
        _score = score;
        UpdateDisplay();
    }

    public int GetScore() {
        return _score;
    }
}
