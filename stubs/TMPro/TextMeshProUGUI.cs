// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): a UI text component (see TMP_Text).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
