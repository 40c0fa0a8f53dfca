/*
 * Each time the object is enabled, shows a random sprite from listCocktail in myImage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomCocktail : MonoBehaviour
{
    public List<Sprite> listCocktail;
    public Image myImage;
    void OnEnable()
    {
        myImage.sprite = listCocktail[Random.Range(0, listCocktail.Count)];
    }
}
