/*
 * Fills a popup for a reward type. Show activates the object, gets the prize for that type from
 * GameManager and credits it at once, before any button press. It then sets the title and the
 * subtitle from serialized format strings. A different subtitle format is chosen for each type.
 */
using Assets.Scripts;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public enum RewardType
{
    LevelUp,
    Daily,
    DoubleDaily
}

public class RewardPopup : MonoBehaviour
{
    [SerializeField] private Button _claimButton;
    [SerializeField] private TextAdapter _title, _subtitle;
    [SerializeField] private string _levelUpTitle;
    [SerializeField] private string _dailyBonusTitle;
    [SerializeField] private string _levelUpSubtitle;
    [SerializeField] private string _dailyBonusSubtitle;
    [SerializeField] private string _doubleDailySubtitle;

    private int _prizeAmount;
    
    // Start is called before the first frame update
    void Start()
    {
        _claimButton.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
    }

    public void Show(RewardType reward)
    {
        gameObject.SetActive(true);
        var prize = GameManager.instance.GetPrizeByRewardType(reward);

        GameManager.instance.AddCurrency(prize);
        
        switch (reward)
        {
            case RewardType.Daily:
                _title.text = _dailyBonusTitle;
                // Both daily formats receive a line break as argument {0} and the prize as {1}.
                // The level-up format receives only the prize, as {0}.
                _subtitle.text = string.Format(_dailyBonusSubtitle, "\r\n", prize);
                break;
            case RewardType.DoubleDaily:
                _title.text = _dailyBonusTitle;
                _subtitle.text = string.Format(_doubleDailySubtitle, "\r\n", prize);
                break;
            case RewardType.LevelUp:
                _title.text = _levelUpTitle;
                _subtitle.text = string.Format(_levelUpSubtitle, prize);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
