/*
 * Networked goober body. When Bolt attaches its entity, it binds itself to the player seat named
 * by the attach token and hands that seat to the game manager. Each of the other methods fires one
 * named trigger on the Animator that shares a GameObject with its Character component.
 */
using UnityEngine;
using Bolt;

public class GooberOnlineBehaviour : EntityBehaviour<ICubeState> {

	public override void Attached() {

		base.Attached();

		// The seat the token names gets this goober: its character takes the seat's colour, and the game gives it
		// the seat's controller (the AI's for a bot) and sets it up.
		int onlineIndex = ((CharacterCustomization)entity.attachToken).onlineIndex;
		GetComponent<Character>().character.GetComponent<CharacterModel>().characterColor = PlayerManager.instance.players[onlineIndex].playerColor;
		// Setting player must come before the two calls below, since a SetupPlayer override such
		// as the Gauntlet one reads players[i].player.
		PlayerManager.instance.players[onlineIndex].player = gameObject;
		GameManagerBase.instance.AssignController(onlineIndex);
		GameManagerBase.instance.SetupPlayer(onlineIndex);
	}

	void StopDrinkingTrigger() {
		// Uses the Animator on the Character component's own object, not the one on the character
		// child that Attached colours.
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("StopDrinking");
	}

	void StartDrinkingTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("StartDrinking");
	}

	void FrontflipTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("Frontflip");
	}

	void KickingTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("Kicking");
	}

	void SwingTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("Swing");
	}

	void JumpedOnTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("JumpedOn");
	}

	void UppercutReactionTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("UppercutReaction");
	}

	void ThrowingTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("Throwing");
	}

	void RagdollTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("Ragdoll");
	}

	void PunchingTrigger() {
		Animator a = GetComponent<Character>().GetComponent<Animator>();
		a.SetTrigger("Punching");
	}
}
