/*
 * Resizes a UI bar horizontally to a fraction of the width it had at Start. The number keys 1 to 4
 * set the fill to 0, 0.3, 0.5 and full.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScrollBar : MonoBehaviour
{
    private Image _image;
    private RectTransform _rect;
    private float _baseSize;

    // Start is called before the first frame update
    void Start()
    {
        _image = GetComponent<Image>();
        _rect = GetComponent<RectTransform>();
        _baseSize = _rect.rect.width;
    }

    public void SetFill(float val)
    {
        // The fill scales the starting width, so 0.3 on a 200-unit bar gives 60. Values above 1
        // make the bar wider than at Start.
        _rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _baseSize * val);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SetFill(0f);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SetFill(0.3f);
        }
        
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SetFill(0.5f);
        }
        
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SetFill(1f);
        }
    }
}
