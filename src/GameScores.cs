/*
 * Shows per-player score labels tinted with each player's colour and spawns floating score popups
 * at a player's label. Start colours the labels, hides those of disabled players, and prunes
 * tracked popups that are null or fully transparent. CreatePopupEvent forwards to
 * CreatePopupCallback, which uses the sign of the score to pick the gain or loss prefab. Both
 * create methods add the popup's text to popups.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameScores : MonoBehaviour
{
	private void Start()
	{
		// Label i is paired with players[i], so players needs at least as many entries as text.
		for (int i = 0; i < this.text.Count; i++)
		{
			this.text[i].color = PlayerManager.instance.players[i].playerColor;
			if (!PlayerManager.instance.players[i].isEnabled)
			{
				this.text[i].gameObject.SetActive(false);
			}
		}
		// Walks backwards so RemoveAt doesn't shift entries that are still to be checked.
		for (int j = this.popups.Count - 1; j >= 0; j--)
		{
			if (this.popups[j] != null)
			{
				if (this.popups[j].color.a <= 0f)
				{
					UnityEngine.Object.Destroy(this.popups[j]);
					this.popups.RemoveAt(j);
				}
			}
			else
			{
				this.popups.RemoveAt(j);
			}
		}
	}

	public void CreatePopupEvent(int score, int onlineIndex)
	{
		this.CreatePopupCallback(score, onlineIndex);
	}

	public void CreatePopupCallback(int score, int onlineIndex)
	{
		string text = string.Empty;
		// Zero counts as a gain: 0 gives "+0" and the gain popup, while -3 gives "-3" from
		// ToString and the loss popup.
		if (score >= 0)
		{
			text = "+" + score.ToString();
		}
		else
		{
			text = score.ToString();
		}
		// onlineIndex selects both the label, used as the popup's anchor, and the player whose
		// colour tints it.
		Vector3 position = this.text[onlineIndex].transform.position;
		Transform transform = this.canvas.transform;
		Color playerColor = PlayerManager.instance.players[onlineIndex].playerColor;
		if (score >= 0)
		{
			this.CreatePopup(text, position, transform, playerColor, true, 1f);
		}
		else
		{
			this.CreatePopupBad(text, position, transform, playerColor, true);
		}
	}

	public void CreatePopup(string text, Vector3 position, Transform parent, Color color, bool doSound = true, float animScale = 1f)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.popupPrefab);
		TextMeshProUGUI componentInChildren = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		this.popups.Add(componentInChildren);
		componentInChildren.text = text;
		componentInChildren.color = color;
		gameObject.transform.SetParent(parent, false);
		// The world position is set after parenting, so the popup lands exactly on the label
		// whatever the parent's transform is.
		gameObject.transform.position = position;
		Animator componentInChildren2 = componentInChildren.GetComponentInChildren<Animator>();
		if (componentInChildren2 != null)
		{
			// animScale multiplies the animator's playback speed, so 2 plays the popup twice as
			// fast.
			componentInChildren2.speed = animScale;
		}
		// The sound is skipped when no main camera exists, because the camera's transform is the
		// sound position.
		if (doSound && Camera.main != null)
		{
			AudioManager.instance.PlayUIGetPoints(Camera.main.transform);
		}
	}

	/// <summary>
	/// Mirrors CreatePopup with the loss prefab and sound, and has no animation speed control.
	/// </summary>
	public void CreatePopupBad(string text, Vector3 position, Transform parent, Color color, bool doSound = true)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.popupBadPrefab);
		TextMeshProUGUI componentInChildren = gameObject.GetComponentInChildren<TextMeshProUGUI>();
		this.popups.Add(componentInChildren);
		componentInChildren.text = text;
		componentInChildren.color = color;
		gameObject.transform.SetParent(parent, false);
		gameObject.transform.position = position;
		if (doSound && Camera.main != null)
		{
			AudioManager.instance.PlayUILosePoints(Camera.main.transform);
		}
	}

	public Canvas canvas;

	public GameObject popupPrefab;

	public GameObject popupBadPrefab;

	public List<TextMeshProUGUI> text = new List<TextMeshProUGUI>();

	public List<TextMeshProUGUI> popups = new List<TextMeshProUGUI>();

	public List<RectTransform> positions = new List<RectTransform>();
}
