/*
 * Animates a "Loading" label with one to three dots each second and hides containBox two seconds
 * after each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLoading : MonoBehaviour
{
    public GameObject containBox;
    private string text = "Loading";
    private int count = 0;
    private Text myText;
    // Start is called before the first frame update
    void Start()
    {
        myText = GetComponent<Text>();
    }
    void OnEnable()
    {
        count = 0;
        // Cancelling first keeps repeated enables from stacking timers.
        CancelInvoke("UpdateText");
        CancelInvoke("ShowAd");
        InvokeRepeating("UpdateText", 1f, 1f);
        Invoke("ShowAd", 2f);
    }

    void UpdateText()
    {
        count++;
        // count cycles 1, 2, 0, giving two, three and then one dot.
        if (count >= 3) count = 0;
        string addText = ".";
        for (int i = 0; i < count; i++)
        {
            addText += ".";
        }
        myText.text = "Loading" + addText;
    }

    void ShowAd()
    {
        containBox.transform.gameObject.SetActive(false);
    }
}
