using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The lobby's PlayerSetupUI panel (CharacterSetupGame.uiPrefab): the join prompt, the name field (TextInput), the
    /// colour and three hat rows, the Ready row (ReadyText) and the loot-box row, one text each. The template stays
    /// inactive in the scene; the lobby copies it once per seat.
    /// </summary>
    public static class PlayerSetupPanel
    {
        public static GameObject Build(GameObject parent)
        {
            var root = new GameObject("PlayerSetupUI");
            root.SetActive(false);
            root.transform.SetParent(parent.transform, false);

            TextMeshProUGUI join = Row(root, "Join", 0);
            SetLocalizedText joinLabel = join.gameObject.AddComponent<SetLocalizedText>();
            joinLabel.id = "LOBBY_JOIN";
            joinLabel.param = "BUTTON_LABEL_A";

            TextInput name = Row(root, "Name", 1).gameObject.AddComponent<TextInput>();
            name.label = name.GetComponent<TextMeshProUGUI>();
            ReadyText ready = Row(root, "Ready", 6).gameObject.AddComponent<ReadyText>();
            ready.text = ready.GetComponent<TextMeshProUGUI>();

            PlayerSetupUI ui = root.AddComponent<PlayerSetupUI>();
            ui.join = join;
            ui.playerName = name;
            ui.color = Row(root, "Colour", 2);
            ui.head0 = Row(root, "Hat 1", 3);
            ui.head1 = Row(root, "Hat 2", 4);
            ui.head2 = Row(root, "Hat 3", 5);
            ui.ready = ready;
            ui.loot = Row(root, "Loot Box", 7);
            ui.lootColor = Color.white;

            // Before a seat joins only the prompt shows.
            foreach (Component row in new Component[] { name, ui.color, ui.head0, ui.head1, ui.head2, ready, ui.loot })
                row.gameObject.SetActive(false);
            return root;
        }

        // A line of text, rows going down the panel.
        private static TextMeshProUGUI Row(GameObject parent, string name, int row)
        {
            return SceneParts.Text(parent, name, new Vector3(0f, -0.12f * row, 0f));
        }
    }
}
