// Stand-in for Unity's UI components, not Unity's code: the members the game's scripts call.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        /// <summary>
        /// Starts as transparent black here; Unity's Image starts white.
        /// </summary>
        public Color color;
    }

    public class Text : Component
    {
        public string text = "";
        public Color color;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class InputField : Component
    {
        public bool isFocused;

        public void Select()
        {
            isFocused = true;
        }

        public void ActivateInputField()
        {
            isFocused = true;
        }
    }

    public class CanvasScaler : Component
    {
        public float matchWidthOrHeight;
    }
}
