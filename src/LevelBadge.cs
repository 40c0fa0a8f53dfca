/*
 * Serializable pair of a level threshold and the badge sprite Modules selects past it.
 */
using UnityEngine;

[System.Serializable]
public class LevelBadge
{
    public int level;
    public Sprite badge;
    public LevelBadge(int levelInput, Sprite badgeInput)
    {
        level = levelInput;
        badge = badgeInput;
    }
}
