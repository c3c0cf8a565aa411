// Stand-in for UnityEngine.UI.Text (Unity UI): a legacy UI label's string.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
