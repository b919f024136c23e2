/*
 * Opens the inspector-set URL whenever the Button on the same object is clicked; RequireComponent
 * guarantees that Button exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LinkButton : MonoBehaviour
{
    [SerializeField]
    private string _link;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Application.OpenURL(_link);
    }
}
