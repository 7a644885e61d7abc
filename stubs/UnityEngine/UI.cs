// Plain stand-in for Unity's UnityEngine UI types (canvas, scaler, image), written for this project: only the members the game calls.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public enum ScreenMatchMode { MatchWidthOrHeight }

        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
