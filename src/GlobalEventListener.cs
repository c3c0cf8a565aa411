/*
 * Gives each global Bolt event a typed handler that does nothing, so a listener subclass overrides
 * only the overloads for the events it reacts to. Every other event it receives lands in an empty
 * body. The overload that runs is chosen by the parameter's type, so each event type has its own
 * overload and no two share one.
 */
namespace Bolt
{
    /// <summary>
    /// Bolt's global listener generated from the project's Bolt assets: Bolt's callbacks (from GlobalEventListenerBase) and
    /// one OnEvent per global event that a listener in the project receives.
    /// </summary>
    public abstract class GlobalEventListener : GlobalEventListenerBase
    {
        /// <summary>
        /// An override needs no call to base, because every base body is empty. A subclass method
        /// must use override with exactly this parameter type. A method declared without override
        /// only hides this one and is not reached through a GlobalEventListener reference.
        /// </summary>
        public virtual void OnEvent(Adventure_HouseVoice evnt)
        {
        }

        public virtual void OnEvent(Adventure_SendWhaleServerFrame evnt)
        {
        }

        public virtual void OnEvent(BG_BonusTrophyData evnt)
        {
        }

        public virtual void OnEvent(BG_BuyItem evnt)
        {
        }

        public virtual void OnEvent(BG_BuyPizza evnt)
        {
        }

        public virtual void OnEvent(BG_BuyTrophy evnt)
        {
        }

        public virtual void OnEvent(BG_DiceRoll evnt)
        {
        }

        /// <summary>
        /// An event is dropped silently when no override handles it. No log or exception reports
        /// the gap, so a missing override shows only as nothing happening.
        /// </summary>
        public virtual void OnEvent(BG_EndTurn evnt)
        {
        }

        public virtual void OnEvent(BG_ForceShowMinigame evnt)
        {
        }

        public virtual void OnEvent(BG_GetTrophy evnt)
        {
        }

        public virtual void OnEvent(BG_IntroDone evnt)
        {
        }

        public virtual void OnEvent(BG_ScoreChange evnt)
        {
        }

        public virtual void OnEvent(BG_StealCoins evnt)
        {
        }

        public virtual void OnEvent(BG_TileEvent evnt)
        {
        }

        public virtual void OnEvent(BG_TurnStart evnt)
        {
        }

        public virtual void OnEvent(BG_UseItem evnt)
        {
        }

        public virtual void OnEvent(Booksquirm_ChangeBlocks evnt)
        {
        }

        public virtual void OnEvent(BubbleBumper_Pickup evnt)
        {
        }

        public virtual void OnEvent(CrumblingTiles_TileEvent evnt)
        {
        }

        /// <summary>
        /// GooberCarController's methods that take Game_CarRequest, Game_CarState, Game_GetInCar
        /// and Game_GetOutCar are ordinary methods, not overrides of these. Nothing here calls
        /// them; they run only when some code passes the received event on to the car.
        /// </summary>
        public virtual void OnEvent(Game_CarRequest evnt)
        {
        }

        public virtual void OnEvent(Game_CarState evnt)
        {
        }

        public virtual void OnEvent(Game_ChatMessage evnt)
        {
        }

        public virtual void OnEvent(Game_ConfirmationEvent evnt)
        {
        }

        public virtual void OnEvent(Game_CutShrubEvent evnt)
        {
        }

        public virtual void OnEvent(Game_DestroyObject evnt)
        {
        }

        public virtual void OnEvent(Game_DisableZombie evnt)
        {
        }

        public virtual void OnEvent(Game_DropHeadEvent evnt)
        {
        }

        public virtual void OnEvent(Game_EatingInput evnt)
        {
        }

        public virtual void OnEvent(Game_EnableZombie evnt)
        {
        }

        public virtual void OnEvent(Game_FrameEvent evnt)
        {
        }

        public virtual void OnEvent(Game_GetInCar evnt)
        {
        }

        public virtual void OnEvent(Game_GetOutCar evnt)
        {
        }

        public virtual void OnEvent(Game_IntEvent evnt)
        {
        }

        public virtual void OnEvent(Game_PaperboyThrow evnt)
        {
        }

        public virtual void OnEvent(Game_PlaySFX evnt)
        {
        }

        public virtual void OnEvent(Game_RaceTimerFrame evnt)
        {
        }

        public virtual void OnEvent(Game_ResetDisappearingBlocks evnt)
        {
        }

        public virtual void OnEvent(Game_ScoreConfirmationEvent evnt)
        {
        }

        public virtual void OnEvent(Game_ScoreEvent evnt)
        {
        }

        public virtual void OnEvent(Game_SendRandomSeed evnt)
        {
        }

        public virtual void OnEvent(Game_TriggerAction evnt)
        {
        }

        public virtual void OnEvent(Game_UnderwaterPickup evnt)
        {
        }

        public virtual void OnEvent(Game_UnderwaterStun evnt)
        {
        }

        public virtual void OnEvent(InitializePlayerDrink evnt)
        {
        }

        public virtual void OnEvent(LavaBlocks_FallEvent evnt)
        {
        }

        public virtual void OnEvent(PhysicsInputCommand evnt)
        {
        }

        /// <summary>
        /// NInputStateEmpty is a separate type from NInputState. An override taking NInputState is
        /// therefore never called for it, and each needs its own override.
        /// </summary>
        public virtual void OnEvent(NInputState evnt)
        {
        }

        public virtual void OnEvent(NInputStateEmpty evnt)
        {
        }

        public virtual void OnEvent(PlayerDashEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerDieEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerDropEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerJumpEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerKickEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerKickedEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerPickupEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerPickupRequestEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerPoundEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerPunchEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerPunchedEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerRagdollEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerScoreEvent evnt)
        {
        }

        public virtual void OnEvent(Player_GauntletRespawnEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerDisconnectedEvent evnt)
        {
        }

        public virtual void OnEvent(PlayerDrinkEvent evnt)
        {
        }

        /// <summary>
        /// Player_GauntletDoneEvent and Player_GauntletDoneServerEvent are distinct types. A
        /// listener that must react to both needs both overrides, because overriding one leaves the
        /// other empty.
        /// </summary>
        public virtual void OnEvent(Player_GauntletDoneEvent evnt)
        {
        }

        public virtual void OnEvent(Player_GauntletDoneServerEvent evnt)
        {
        }

        /// <summary>
        /// InitializePlayerData and its Customization, Ready and Unready variants are four separate
        /// types. Handling one does not handle the others, so a listener tracking readiness must
        /// override both Ready and Unready to see each change.
        /// </summary>
        public virtual void OnEvent(InitializePlayerData evnt)
        {
        }

        public virtual void OnEvent(InitializePlayerDataCustomization evnt)
        {
        }

        public virtual void OnEvent(InitializePlayerDataReady evnt)
        {
        }

        public virtual void OnEvent(InitializePlayerDataUnready evnt)
        {
        }

        public virtual void OnEvent(StartLoadScene evnt)
        {
        }

        public virtual void OnEvent(TileBrawl_TargetEvent evnt)
        {
        }
    }
}
