/*
 * Models a combat whaleboat as a container entity whose crew sit under slot objects in MenOnBoard,
 * one per crew position and indexed by CrewType. SlotReservation runs parallel to the slots, so a
 * man heading for the boat can claim a seat that still looks free. GetClosestAvailableSlot and
 * GetAvailableSlotsCount honour those claims. The crew present decides the offered commands and
 * the boat's level. Hits, capsizing and sinking are passed on to them. The Tied effect redirects
 * movement and is dropped when the tied whale dies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WhaleboatCombatEntity : CombatEntity
{
    public GameObject[] MenOnBoard;
    public Animator HelmController;
    public Animator OarsController;
    public Animator SinkHullController;
    public Animator SinkRestsController;
    public GameObject EntityModel;

    private static int SinkHash = Animator.StringToHash("Sink");
    private static int CapsizeHash = Animator.StringToHash("Capsize");
    private static int RightLeftHash = Animator.StringToHash("Right_Left");
    private static int RightRightHash = Animator.StringToHash("Right_Right");

    //Saves the entity that had reserved the slot
    private CombatEntity[] SlotReservation;

    protected override void Awake()
    {
        base.Awake();

        // Sized from MenOnBoard here, so SlotReservation[i] refers to slot i; Init only clears the
        // entries.
        SlotReservation = new CombatEntity[MenOnBoard.Length];
    }

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < SlotReservation.Length; ++i)
        {
            SlotReservation[i] = null;
        }
    }

    public override CombatManager.Entity GetEntityType()
    {
        return CombatManager.Entity.WhaleBoat;
    }

    //Get average level of nested entities
    public override int GetLevel()
    {
        ManOnBoardCombatEntity[] Men = GetMenOnBoard();

        var sum = 0;
        //Get average level of all men on board
        foreach(ManOnBoardCombatEntity man in Men)
        {
            sum += man.GetLevel(); 
        }

		// The empty check comes after the loop but before the division, so a boat with no men
		// reports 0.
		if (Men.Length == 0)
			return 0;
		// An integer sum over a float divisor is rounded with Mathf.RoundToInt. Levels 2, 3 and 3
		// give 8 / 3 = 2.67, which rounds to 3; levels 2 and 3 give 2.5, which rounds to 2 because
		// halves go to the even number.
		return Mathf.RoundToInt((float)sum / Men.Count());
    }

    public override List<CombatManager.Command> GetAvailableCommands()
    {
        List<CombatManager.Command> Commands = new List<CombatManager.Command>();
        if (!HasEffect(CombatManager.Effect.Capsized))
        {
            //Only if harpooner is onboard can harpoon
            if (HasManAtPosition(ManOnBoardCombatEntity.CrewType.Harpooner))
            {
                Commands.Add(CombatManager.Command.Harpoon);

                if (!HasEffect(CombatManager.Effect.Tied))
                    Commands.Add(CombatManager.Command.HarpoonWithRope); // Can't harpoon whale again while tied to it
            }

            //Only if at least one man is on board can abandon the boat
            if(GetMenOnBoard().Length > 0)
            {
                Commands.Add(CombatManager.Command.AbandonWhaleboat);
            }

            //Only if this whaleboat is tied can you cut its rope
            if (HasEffect(CombatManager.Effect.Tied) && GetMenOnBoard().Length > 0)
            {
                // Reached only when tied with someone aboard; movement sits in the else branch, so
                // such a boat is offered CutRope but never Move or QuickTurn.
                Commands.Add(CombatManager.Command.CutRope);
            }
            //No one can move the boat while it's tied
            else
            {
                //Can only move if an oarsman is on board
                if (HasManAtPosition(ManOnBoardCombatEntity.CrewType.Oarsman) &&
                    !Manager.ThereIsAManGettingOnBoard(this))
                {
                    // Move also waits while any man is still getting on board this boat.
                    Commands.Add(CombatManager.Command.Move);

                    //Only helmsman can make a quick turn
                    if (HasManAtPosition(ManOnBoardCombatEntity.CrewType.Helmsman))
                    {
                        Commands.Add(CombatManager.Command.QuickTurn);
                    }
                }
            }
        }

        // Sorted by enum value, so the list order does not depend on the order of the checks
        // above.
        return Commands.OrderBy(c => (int)c).ToList();
    }

    public override bool OnAttachSubEntity(CombatEntity subEntity, int position)
    {
        // Any man already in the slot is detached first (unparented, removed from the manager and
        // deactivated) before the newcomer is parented and snapped onto the slot with a zeroed
        // local transform.
        DetachManAtPosition(position);

        subEntity.transform.parent = MenOnBoard[position].transform;
        subEntity.transform.localRotation = Quaternion.identity;
        subEntity.transform.localPosition = Vector3.zero;
        return true;
    }


    #region Animation
    public override void SetTurnFactor(float maxTurnFactor)
    {
        HelmController.SetFloat(TurnHash, Mathf.Clamp(maxTurnFactor, -1f, 1f));
    }

    public void TriggerOarsAnimation(int hashAnim)
    {
        // Clearing pending end-turn and hit triggers first stops an unconsumed one from firing
        // after the requested animation.
        OarsController.ResetTrigger(CombatCommand.endTurnHash);
        OarsController.ResetTrigger(HitHash);
        OarsController.SetTrigger(hashAnim);
    }

    public override void OnDie()
    {
        // The intact model is swapped for the separate hull and remains objects, which play their
        // sink animations. The men receive their fall-off effects before the boat's own Sink
        // effect is added.
        EntityModel.SetActive(false);

        SinkHullController.gameObject.SetActive(true);
        SinkRestsController.gameObject.SetActive(true);

        SinkHullController.SetTrigger(SinkHash);
        SinkRestsController.SetTrigger(SinkHash);

        AddFallOffEffectToMenOnBoard();

        AddEffectInstantly(CombatManager.Effect.Sink);
    }
    #endregion Animation

    #region Slot Management
    /*
     * Returns the index of the closest free slot, or int.MaxValue if there is none
     */
    public int GetClosestAvailableSlot(CombatEntity man, Vector3 pos)
    {
        float minDistance = float.MaxValue;
        // int.MaxValue is the 'none found' result, so callers must test for it before indexing
        // MenOnBoard; the strict < keeps the lowest index when distances tie.
        int minIndex = int.MaxValue;
        for (int i = 0; i < MenOnBoard.Length; ++i)
        {
            //Slot is occupied
            if (MenOnBoard[i].GetComponentInChildren<ManOnBoardCombatEntity>() != null)
                continue;

            //Slot is reserved by if it was reserved by us then we ignore this
            if (SlotReservation[i] != null && SlotReservation[i] != man)
                continue;

            float distance = Vector3.Distance(MenOnBoard[i].transform.position, pos);
            if (distance < minDistance)
            {
                minDistance = distance;
                minIndex = i;
            }

        }

        return minIndex;
    }

    public Vector3 GetClosestSlot(Vector3 pos)
    {
        float minDistance = float.MaxValue;
        // Occupancy and reservations are ignored here; the invalid vector from Utils comes back
        // only when MenOnBoard is empty.
        Vector3 minPos = Utils.CreateInvalidVector3();
        for (int i = 0; i < MenOnBoard.Length; ++i)
        {
            float distance = Vector3.Distance(MenOnBoard[i].transform.position, pos);
            if (distance < minDistance)
            {
                minDistance = distance;
                minPos = MenOnBoard[i].transform.position;
            }

        }

        return minPos;
    }

    public void SetAvailableSlot(int slotIndex, CombatEntity man)
    {
        // The value passed replaces any previous claim; passing null makes the slot free again for
        // both slot queries.
        SlotReservation[slotIndex] = man;
    }

    public ManOnBoardCombatEntity GetManAtPosition(ManOnBoardCombatEntity.CrewType manType)
    {
        // The CrewType value is used directly as the MenOnBoard index, so slot order must follow
        // the enum.
        ManOnBoardCombatEntity man = MenOnBoard[(int)manType].GetComponentInChildren<ManOnBoardCombatEntity>();
        return man;
    }

    public bool HasManAtPosition(ManOnBoardCombatEntity.CrewType manType)
    {
        ManOnBoardCombatEntity man = MenOnBoard[(int)manType].GetComponentInChildren<ManOnBoardCombatEntity>();

        return man != null;
    }

    public bool HasManOnBoard(CombatEntity man)
    {
        var men = GetComponentsInChildren<CombatEntity>();
        return men.Contains(man);
    }

    /**
     * The provided man is taken into account
     */
    public int GetAvailableSlotsCount(CombatEntity man)
    {
        // Whaleboat under water
        if (HasEffect(CombatManager.Effect.Capsized))
            return 0;

        // Uses the same free-and-not-claimed-by-others filter as GetClosestAvailableSlot, so a
        // slot claimed by this man still counts for him.
        int totalSlots = 0;
        for (int i = 0; i < MenOnBoard.Length; ++i)
        {
            //Slot is free
            if (MenOnBoard[i].GetComponentInChildren<ManOnBoardCombatEntity>() == null)
            {
                //Slot is reserved by if it was reserved by us then we ignore this
                if (SlotReservation[i] == null || SlotReservation[i] == man)
                    totalSlots++;
            }
        }

        return totalSlots;
    }

    public ManOnBoardCombatEntity[] GetMenOnBoard()
    {
        // Searches the whole boat hierarchy rather than the slots; GetComponentsInChildren skips
        // inactive objects by default.
        ManOnBoardCombatEntity[] Men = GetComponentsInChildren<ManOnBoardCombatEntity>();
        return Men;
    }

    public bool DetachManAtPosition(int position)
    {
        ManOnBoardCombatEntity man = MenOnBoard[position].
                                               GetComponentInChildren<ManOnBoardCombatEntity>();
        if (man == null)
            return false;

        // Once unparented, the man no longer shows up in GetMenOnBoard or in the slot lookups.
        man.transform.parent = null;

        Manager.RemoveEntity(man);

        man.gameObject.SetActive(false);
        return true;
    }

    public void DetachAllMen()
    {
        // Walks positions 0 to the CrewType count minus one, which assumes MenOnBoard has a slot
        // for every crew type.
        int crewTypeCount = System.Enum.GetValues(typeof(ManOnBoardCombatEntity.CrewType)).Length;
        for (int i = 0; i < crewTypeCount; i++)
        {
            DetachManAtPosition(i);
        }
    }

    public bool Right(CombatEntity man)
    {
        // Only a capsized boat can be righted; otherwise nothing changes and false is returned.
        if (!HasEffect(CombatManager.Effect.Capsized))
            return false;

        // The sign of the dot product between the boat's perpendicular and the vector to the man
        // picks the righting animation. A result of zero or more counts as left.
        bool left = Vector2.Dot(Direction.Perp(),
                                man.transform.position - transform.position) >= 0f;
        TriggerAnimation(left ? RightLeftHash : RightRightHash);

        RemoveEffect(CombatManager.Effect.Capsized);

        return true;
    }
    #endregion

    public Vector2 GetStartRopeDirection()
    {
        if (!HasEffect(CombatManager.Effect.Tied))
            return Utils.CreateInvalidVector2();

        var tiedEffect = (TiedCombatEffect)GetEffect(CombatManager.Effect.Tied);
        var w1 = tiedEffect.TiedWhale.StartTurnPosition;
        var w2 = startTurnPosition;

        // Unit vector from the tied whale's turn-start position to this boat's turn-start
        // position, both taken at the start of the turn rather than now.
        return (w2 - w1).normalized;
    }

    public override Vector2 GetDesiredMoveDirection()
    {
        if (HasEffect(CombatManager.Effect.Tied))
        {
            var tiedEffect = (TiedCombatEffect)GetEffect(CombatManager.Effect.Tied);
            // A tied boat's desired direction is the opposite of the harpoon direction, in place
            // of the base choice.
            return -tiedEffect.GetHarpoonDir();
        }

        return base.GetDesiredMoveDirection();
    }

    private void AddFallOffEffectToMenOnBoard()
    {
        ManOnBoardCombatEntity[] Men = GetMenOnBoard();
        foreach (ManOnBoardCombatEntity man in Men)
        {
            man.AddEffectInstantly(CombatManager.Effect.FallOffWhaleboat);

            var hitEffect = (HitCombatEffect)man.AddEffectInstantly(CombatManager.Effect.Hit);
            //Get to the side of the boat
            var Dir = Random.value < 0.5f ? man.Whaleboat.Direction.Perp() : -man.Whaleboat.Direction.Perp();
            hitEffect.MoveAwayDir = Dir;
            hitEffect.MaxAngleMove = 45f;
            hitEffect.MaxAngleYaw = 60f;
            hitEffect.MinDistance = 0.6f;
            hitEffect.MaxDistanceMultiplier = 10;
        }
    }

    protected override void Overboard(Vector2 Direction)
    {
        var overboard = (OverboardCombatEffect)AddEffectInstantly(CombatManager.Effect.Overboard);
        overboard.Direction = Direction;

        // Whale boat trigger hit animation to represent the collision impact of the overboard effect
        TriggerOarsAnimation(HitHash);
    }

    protected override void Capsize(Vector2 Direction)
    {
        var capsized = (CapsizedCombatEffect)AddEffectInstantly(CombatManager.Effect.Capsized);
        capsized.Direction = Direction;

        // Trigger animation both for helmsman and oarsman
        TriggerAnimation(CapsizeHash);
        TriggerOarsAnimation(HitHash);
    }

    public override void DealCriticalDamage(CombatEntity dealer, float damage, CombatManager.CriticalEffect criticalEffect)
    {
        base.DealCriticalDamage(dealer, damage, criticalEffect);
        switch (criticalEffect)
        {
            case CombatManager.CriticalEffect.Bleed:
                // Base handling runs first. Bleed then adds double damage (10 becomes 20) plus a
                // move-away reaction. Capsize and Overboard add single damage and push at right
                // angles to the dealer's heading. Any other critical effect gets only the base
                // handling.
                DealDamage(dealer, damage * 2);
                HandleCollision(CollisionRule.MovementReactions.MoveAway, CollisionRule.SpecialCondition.Standard, dealer);
                break;
            case CombatManager.CriticalEffect.Capsize:
                DealDamage(dealer, damage);
                Capsize(dealer.Direction.Perp());
                break;
            case CombatManager.CriticalEffect.Overboard:
                DealDamage(dealer, damage);
                Overboard(dealer.Direction.Perp());
                break;
        }
    }

    public override void OnHit(CombatEntity collided, CollisionRule.MovementReactions Reaction)
    {
        base.OnHit(collided, Reaction);

        //Hit men onBoard, they get damaged and thrown overboard
        ManOnBoardCombatEntity[] Men = GetMenOnBoard();
        foreach (ManOnBoardCombatEntity man in Men)
        {
            man.OnWhaleboatHit(collided, Reaction);
        }

        // Only a whale collision is passed on, and only to men overboard whose current GetOnBoard
        // command targets this boat.
        if (collided.GetEntityType() == CombatManager.Entity.Whale)
        {
            var ManOverboard = Manager.GetEntities(CombatManager.Entity.ManOverBoard);
            foreach (var combatEntity in ManOverboard)
            {
                var man = (ManOverBoardCombatEntity)combatEntity;
                if (man.CurrentCommand != null && man.CurrentCommand.GetCommand() == CombatManager.Command.GetOnBoard)
                {
                    var command = (GetOnBoardCombatCommand)man.CurrentCommand;
                    if (command.target == this)
                        command.OnWhaleboatHit(collided);
                }
            }
        }

        //Hit the oars
        TriggerOarsAnimation(CombatEntity.HitHash);
    }

    protected override void UpdateTooltip()
    {
        if (tooltip != null)
        {
            // Produces, for example, "Whaleboat HP 7/10" on one line, followed by a "Tied" line
            // while tied.
            string HPText = "Whaleboat HP " + Health + "/" + HealthMax + "\n";
            if (HasEffect(CombatManager.Effect.Tied))
            {
                HPText += "Tied\n";
            }
            tooltip.TooltipText = HPText;
        }
    }

    public override void OnRemove()
    {
        // Removing the boat detaches every crew position, so its men are removed from the manager
        // along with it.
        DetachAllMen();
    }



    public override void OnDeath(CombatEntity entity)
    {
        // Only the death of the whale this boat is tied to clears the Tied effect; other deaths
        // leave it in place.
        if (HasEffect(CombatManager.Effect.Tied))
        {
            var tiedEffect = (TiedCombatEffect)GetEffect(CombatManager.Effect.Tied);
            if (tiedEffect.TiedWhale == entity)
                RemoveEffect(CombatManager.Effect.Tied);
        }
    }
}
