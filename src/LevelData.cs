/*
 * Designer-made asset pairing a level's shown number with its step count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Level", menuName = "LevelData")]
public class LevelData : ScriptableObject
{
    public int level    = 0;
    public int stepsInLevel  = 0;
}
