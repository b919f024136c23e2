/*
 * On every enable, fires the Animator trigger "Android" when running on Android or in the Windows
 * or macOS editor, so the editor shows the Android state as well. Other platforms keep the default
 * state. RequireComponent guarantees the Animator cached in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MultiplatformUIState : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            _animator.SetTrigger("Android");
        }
    }


    void Update()
    {
        
    }

}
