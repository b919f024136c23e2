using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Text and colour of the Text on this object.
    /// </summary>
    public class TextAdapter : MonoBehaviour
    {
        public string text
        {
            get => GetComponent<Text>().text;
            set => GetComponent<Text>().text = value;
        }

        public Color color
        {
            get => GetComponent<Text>().color;
            set => GetComponent<Text>().color = value;
        }
    }
}
