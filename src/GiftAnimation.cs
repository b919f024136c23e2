/*
 * Flies the object to a target along separately eased X and Y tweens and grants the level-up
 * reward on arrival. It then snaps back to its starting position. The G key triggers the same
 * sequence.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftAnimation : MonoBehaviour
{
    [SerializeField]
    private Transform _target;

    void Start()
    {
        
    }

    private bool _isFlying;

    public void OpenGift()
    {
        // A flight in progress is not restarted, so the gift returns to where it started.
        if (_isFlying)
        {
            return;
        }

        _isFlying = true;
        StartCoroutine(GiftFly());
    }

    private System.Collections.IEnumerator GiftFly()
    {
        var originalPosition = transform.position;

        // X takes 1.98 s with ease-in cubic and Y takes 1.8 s with ease-in-out quad, which curves
        // the path. The wait matches the longer X tween before the reward is given.
        var duration = 1.8f;

        LeanTween.moveX(gameObject, _target.transform.position.x, duration * 1.1f).setEaseInCubic();
        LeanTween.moveY(gameObject, _target.transform.position.y, duration).setEaseInOutQuad();

        yield return new WaitForSecondsRealtime(duration * 1.1f);

        GameManager.instance.GiveReward(RewardType.LevelUp);
        yield return new WaitForSecondsRealtime(0.2f);
        // _isFlying clears only after the snap back, 0.2 s after the reward, so calls during the
        // whole sequence are ignored.
        transform.position = originalPosition;
        _isFlying = false;


    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            OpenGift();
        }

    }
}
