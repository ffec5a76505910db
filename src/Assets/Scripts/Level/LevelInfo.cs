/*
 * Serializable record of one level's name, difficulty, best run results and five merit flags.
 */
using UnityEngine;

[System.Serializable]
public class LevelInfo
{
  public string levelName;
  public int levelDifficulty;
  public float fastestRun;
  public int mostSuccessfulRun;
  public int meritsCompleted;
  public bool[] meritList = new bool[5]; // Bronze, Silver, Gold, Visa, Smuggler
}
