using UnityEngine;
using UnityEngine.UI;

public class CoinScript : MonoBehaviour
{
    /// <summary>
    /// Shows the coins stored in PlayerPrefs.
    /// </summary>
    public void cointest()
    {
        GetComponent<Text>().text = PlayerPrefs.GetInt("Coins").ToString();
    }
}
