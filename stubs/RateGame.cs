// Stand-in for the store's rating prompt: TriggerRating logs.
using UnityEngine;

public class RateGame : MonoBehaviour
{
    public static RateGame instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void TriggerRating(bool force) => Debug.Log("RateGame: rating prompt, forced " + force);
}
