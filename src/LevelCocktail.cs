/*
 * Serializable tier: a level from which Modules adds this list of cocktail sprites to those
 * available.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelCocktail
{
    public int level;
    public List<Sprite> listCocktail;
    public LevelCocktail(int levelInput, List<Sprite> cocktailInput)
    {
        level = levelInput;
        listCocktail = cocktailInput;
    }
}
