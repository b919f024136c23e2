using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The clips that may be played for one sound subject.
/// </summary>
[Serializable]
public class SoundSet
{
    public SoundSubject Subject;
    public AudioClip[] Clips;
}

public class SoundPlayer : MonoSingleton<SoundPlayer>
{
    [SerializeField] private SoundSet[] _sets;
    [SerializeField] private AudioSource _audioSource;

    /// <summary>
    /// Plays one clip of the subject's set, chosen at random; a subject without a set is silent.
    /// </summary>
    public void PlaySoundBySet(SoundSubject subject)
    {
        var set = _sets.FirstOrDefault(s => s.Subject == subject);
        if (set == null || set.Clips.Length == 0)
        {
            return;
        }

        _audioSource.PlayOneShot(set.Clips[UnityEngine.Random.Range(0, set.Clips.Length)]);
    }

    protected override void InternalInit() { }

    protected override void InternalOnDestroy() { }
}
