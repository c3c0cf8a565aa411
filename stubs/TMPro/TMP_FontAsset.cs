// Stand-in for TMPro.TMP_FontAsset (TextMesh Pro): a font asset, referenced by texts.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
