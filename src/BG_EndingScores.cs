/*
 * Scene component without logic, holding three serialized TextMeshPro UI text references for other
 * code.
 */
using TMPro;
using UnityEngine;

public class BG_EndingScores : MonoBehaviour
{
	public TextMeshProUGUI trophies;

	public TextMeshProUGUI score;

	public TextMeshProUGUI bonusTrophyData;
}
