using System;
using Assets.Scripts.UI;
using UnityEngine;

public class TimeTextToNextDay : MonoBehaviour
{
    [SerializeField] private TextAdapter _adapter;
    [SerializeField] private string _prefix = "MORE IN ";

    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        var tomorrow = DateTime.Today.AddDays(1);
        var now = DateTime.Now;

        // Recomputed every frame from the local clock, so a clock change shows up immediately.
        var timeSpan = tomorrow - now;
        var secs = Convert.ToInt32(timeSpan.TotalSeconds);

        _adapter.text = _prefix + TimeSpanUtil.AsTimeSpanFromSeconds(secs);

        // At or past local midnight the game scene is reloaded; this check runs every frame until
        // that happens.
        if (secs <= 0)
        {
            MonoSingleton<SharedUi>.instance.ReloadGameScene();
        }
    }
}
