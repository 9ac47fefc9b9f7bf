/*
 * Debug panel that raises or lowers the current character's level by rewriting its cumulative
 * score, and shows the level every frame.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
    [SerializeField]
    private UILabel _labelLevel = null;

    public void IncreasePlayerLevel()
    {
        // The score is set to the threshold of the new level, clamped to 0..kMaxPlayerLevel, and
        // RefreshLevel then recomputes Level from it.
        int newLevel = Mathf.Min(GameData.Instance.GetCurrentCharacterLevelProgression().Level + 1, GameManager.kMaxPlayerLevel);
        GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore = GameManager.GetCumulativeScoreForLevel(newLevel);
        GameData.Instance.RefreshLevel();
    }

    public void DecreasePlayerLevel()
    {
        int newLevel = Mathf.Max(GameData.Instance.GetCurrentCharacterLevelProgression().Level - 1, 0);
        GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore = GameManager.GetCumulativeScoreForLevel(newLevel);
        GameData.Instance.RefreshLevel();
    }

    private void Update()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Shows Level + 1, so internal level 0 reads as 1.
        _labelLevel.text = (GameData.Instance.GetCurrentCharacterLevelProgression().Level + 1).ToString();
    }
}
