/*
 * Shares a cropped capture through NativeShare and grants currency for it. A click writes
 * share.png through the assigned PhotoshootHelper, disables the button and starts a coroutine.
 * After 0.4 seconds of unscaled time, the coroutine opens the share, credits the prize, re-enables
 * the button and raises the static DidShare event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShareButton : MonoBehaviour
{
    private Button _button;

    [SerializeField] private Image _iconImage;
    [SerializeField] private PhotoshootHelper _photoshootHelper;
    [SerializeField] private int _currencyPrize = 100;
    [SerializeField] private Sprite _iOSBtnSprite, _androidBtnSprite;
    [SerializeField] private string _shareTitle;
    [SerializeField] private TextAdapter _priceText;
    [SerializeField] private string _prefedText;

    public static event Action DidShare;

    // Start is called before the first frame update
    void Start()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);

        // Any platform other than Android gets the iOS sprite.
        _iconImage.sprite = Application.platform == RuntimePlatform.Android ? _androidBtnSprite : _iOSBtnSprite;

        // N0 adds group separators and drops decimals, so under an English culture 1500 shows as
        // "+ 1,500".
        _priceText.text = "+ " + _currencyPrize.ToString("N0");
    }

    private void OnButtonClick()
    {
        NativeShare share = new NativeShare();
        share.SetSubject(Application.productName);
        share.SetTitle(_shareTitle);
        share.SetText(_prefedText);

        var path = _photoshootHelper.SavePhotoForSharing();

        share.AddFile(path);

        StartCoroutine(ImageShareCor(share));

        // While disabled, the button cannot start a second coroutine before the first one
        // finishes.
        _button.interactable = false;
    }

    IEnumerator ImageShareCor(NativeShare share)
    {
        yield return new WaitForSecondsRealtime(0.4f);

        share.Share();
        print("Sharing");
        // The prize is added right after Share is called, without checking any result of the
        // share.
        GameManager.instance.AddCurrency(_currencyPrize);

        _button.interactable = true;

        AnimationUtils.SafeInvoke(DidShare);
    }
}
