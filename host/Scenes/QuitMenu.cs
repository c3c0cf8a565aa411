using UnityEngine;

namespace Host
{
    /// <summary>
    /// The in-game quit menu that the Boot scene keeps (QuitGameMenu): its panel, hidden until Start opens it, with the
    /// Resume and Quit rows; and, for the report, a line each time it opens, moves or closes.
    /// </summary>
    public static class QuitMenu
    {
        public static void Build(QuitGameMenu menu)
        {
            GameObject panel = SceneParts.Child(menu.gameObject, "Panel", Vector3.zero);
            panel.AddComponent<Canvas>();
            menu.items.Add(SceneParts.Text(panel, "Resume", new Vector3(0f, 30f, 0f)));
            menu.items.Add(SceneParts.Text(panel, "Quit", new Vector3(0f, -30f, 0f)));
            menu.items[0].text = "Resume";
            menu.items[1].text = "Quit";
            panel.SetActive(false);
            menu.panel = panel;
            menu.gameObject.AddComponent<QuitMenuReport>().menu = menu;
        }
    }

    public sealed class QuitMenuReport : MonoBehaviour
    {
        public QuitGameMenu menu;
        private string shown = "closed";

        private void LateUpdate()
        {
            string now = !QuitGameMenu.on ? "closed" : "open on " + menu.items.Find(i => i.color == menu.selectedColor).text
                + (GameTimeManager.instance.paused ? ", the game paused" : "");
            if (now == shown) return;
            shown = now;
            Report.Out.WriteLine("   quit menu at {0:F1} s: {1}", GameHost.Now, now);
        }
    }
}
