using UnityEngine;

public class KnifeScript : MonoBehaviour
{
    /// <summary>
    /// Hides the knife and shows the fail box; Modules.RebornMe undoes both.
    /// </summary>
    public void SetGameOver()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        Modules.boxFailed.SetActive(true);
    }
}
