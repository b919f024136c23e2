using System;
using Assets.Scripts.UI;
using UnityEngine;

public class TimeTextToNextDay : MonoBehaviour
{
    [SerializeField] private TextAdapter _adapter;
    [SerializeField] private string _prefix = "MORE IN ";

    private DateTime _tomorrow;

    private void Start()
    {
        // The midnight counted to is fixed once, so the count reaches it instead of moving on a day.
        _tomorrow = DateTime.Today.AddDays(1);
    }

    // Update is called once per frame
    void Update()
    {
        var tomorrow = _tomorrow;
        var now = DateTime.Now;

        // Recomputed every frame from the local clock, so a clock change shows up immediately.
        var timeSpan = tomorrow - now;
        var secs = Convert.ToInt32(Math.Ceiling(timeSpan.TotalSeconds));

        _adapter.text = _prefix + TimeSpanUtil.AsTimeSpanFromSeconds(secs);

        // At or past local midnight the game scene is reloaded; this check runs every frame until
        // that happens.
        if (secs <= 0)
        {
            MonoSingleton<SharedUi>.instance.ReloadGameScene();
        }
    }
}
