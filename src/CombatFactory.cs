/*
 * Builds the combat scene's objects. Entities are cloned from prefabs chosen by entity type and
 * sub-type, wired to the combat and GUI managers, and given a per-type UI index. Commands and
 * effects are built by reflection from type tables indexed by enum value. CreateEntitiesFromDB
 * turns the saved whaleboats, captain, crew and ship into entities and seats each person in a
 * whaleboat slot. Awake must run before any entity is made, and OnLevelLoaded must run before the
 * DB-based methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**
 * This class creates all the elements available in the combat scene, like whaleboats, whales, abilities, ...
 * It also take from the DB the configuration
 */
public class CombatFactory : MonoBehaviour {


    // The main components
    public GUIManager GuiManager;
    public CombatManager CombatManager;

    // The prefabs that will represent an entity in every scene
    public List<EntityPrefabs> EntityPrefabs;

    // The prefabs for the commands
    public  Transform[] CommandPrefabs;

    // All the poosible commands available by classname
    Type[] CommandClasses = {
        typeof(MoveCombatCommand),
        typeof(HarpoonCombatCommand),
        typeof(QuickturnCombatCommand),
        typeof(HarpoonRopeCombatCommand),
        typeof(CutRopeCombatCommand),
        typeof(HealCombatCommand),
        typeof(AbandonWhaleboatCombatCommand),
        typeof(SwimCombatCommand),
        typeof(GetOnBoardCombatCommand),
        typeof(RightWhaleboatCombatCommand),
        typeof(AmphibiousAttackCombatCommand),
        typeof(ShootCombatCommand),
        typeof(EscapeCombatCommand),

        typeof(AIMoveCombatCommand),
        typeof(AIChargeCombatCommand),
        typeof(AIImmerseCombatCommand),
        typeof(AIEmergeCombatCommand),
        typeof(AIBlowCombatCommand),
        typeof(AIJumpCombatCommand),
        typeof(AIDoNothingCombatCommand),
		typeof(AITailSlapCombatCommand),
    };

    // All the poosible effects available by classname
    Type[] EffectClasses =
    {
        typeof(TiedCombatEffect),
        typeof(SlowdownCombatEffect),
        typeof(CapsizedCombatEffect),
        typeof(OverboardCombatEffect),
        typeof(FallOffWhaleboatCombatEffect),
        typeof(HitCombatEffect),
        typeof(SinkCombatEffect),
        typeof(ThrowHarpoonCombatEffect),
        typeof(DeathCombatEffect),
    };


    // A helper class to count how many entities of this type are in a level
    class EntityInstance
    {
        public EntityInstance(CombatManager.Entity type)
        {
            Entity = type;
            NextID = 0;
        }

        public CombatManager.Entity Entity { get; set; }
        public int NextID { get; set; }
    }

    /// <summary>
    /// Holds one counter per entity type seen so far and is searched linearly by GetNextID. It is
    /// created in Awake, so entities can only be made after Awake.
    /// </summary>
    private List<EntityInstance>    EntityTypes;

    /// <summary>
    /// Null until OnLevelLoaded runs. The captain, the ship and CreateEntitiesFromDB all read from
    /// it.
    /// </summary>
    GameDB                          gameDB;

	void Awake ()
    {
        EntityTypes = new List<EntityInstance>();
	}

    void OnLevelLoaded()
    {
        gameDB = FindObjectOfType<GameDB>();
    }

    /// <summary>
    /// Returns a running index per type that starts at 0. For example, three whaleboats created in
    /// a row get 0, 1 and 2, while the first ship still gets 0. Counters are never reset here.
    /// </summary>
    private int GetNextID(CombatManager.Entity entityType)
    {
        for(int i = 0; i < EntityTypes.Count; i++)
            if (EntityTypes[i].Entity == entityType)
            {
                // Post-increment returns the current value and stores the next one.
                return EntityTypes[i].NextID++;
            }

        // A new type hands out 0 right away, so its counter is set to 1 for the next call. This
        // overwrites the 0 set by the constructor.
        EntityInstance instance = new EntityInstance(entityType);
        instance.NextID = 1;
        EntityTypes.Add(instance);
        return 0;
    }

    /// <summary>
    /// Shortcut for sub-type 0, the first prefab of the type.
    /// </summary>
    public CombatEntity CreateEntity(CombatManager.Entity entityType,  string name, Vector3 position, float rotation)
    {
        return CreateEntity(entityType, 0, name, position, rotation);
    }

    /// <summary>
    /// Creates and activates a top-level entity. The prefab must carry CombatEntity and
    /// CombatEntityGUIComponent. The UI index is drawn from the type's counter before the prefab is
    /// cloned.
    /// </summary>
    public CombatEntity CreateEntity(CombatManager.Entity entityType, int subType, string name, Vector3 position, float rotation)
    {
        // Get the next UI id
        int uiID = GetNextID(entityType);

        // Instantiate the object
        GameObject obj = CreateEntity(entityType,subType);

        // Get the main components of the entity
        CombatEntity entityComp = obj.GetComponent<CombatEntity>();
        CombatEntityGUIComponent entityGUIComp = obj.GetComponent<CombatEntityGUIComponent>();

        // Create the AI controller if has one
        WhaleCombatAIController aiController = obj.GetComponent<WhaleCombatAIController>();
        // Only prefabs that carry a WhaleCombatAIController get the manager set here.
        if (aiController != null)
        {
            aiController.Manager = CombatManager;
        }


        // Init the components
        entityComp.Manager = CombatManager;
        entityComp.Name = name;

        entityGUIComp.Manager = GuiManager;
        entityGUIComp.UIIndex = uiID;

        obj.transform.position = position;
        // Rotation is applied only around Z, in degrees.
        obj.transform.eulerAngles = new Vector3(0, 0, rotation);
        // Activated last, so if the prefab is stored inactive, the components' Awake and OnEnable
        // run after Manager, Name and UIIndex are assigned.
        obj.SetActive(true);


        return entityComp;
    }

    public CombatEntity CreateSubEntity(CombatEntity parentEntity,  string name, CombatManager.Entity entityType, int position) 
    {
        return CreateSubEntity(parentEntity, 0, name, entityType, position);
    }

    /// <summary>
    /// Creates the entity at the origin with no rotation, then attaches it at the given slot index.
    /// The parent is told first, then the child.
    /// </summary>
    public CombatEntity CreateSubEntity(CombatEntity parentEntity, int subType, string name, CombatManager.Entity entityType, int position) 
    {
        // Create the entity
        CombatEntity newEntity = CreateEntity(entityType,subType, name, Vector3.zero, 0);

        // Attach it
        parentEntity.OnAttachSubEntity(newEntity, position);
        newEntity.OnAttachToEntity(parentEntity, position);

        return newEntity;
    }

    /// <summary>
    /// Makes an entity of another type that keeps the source's sub-type and name, then lets it copy
    /// state through OnCreateFromAnotherEntity. It gets a fresh UI index from its own type's
    /// counter.
    /// </summary>
    public CombatEntity CreateEntityFromAnother(CombatEntity fromEntity, CombatManager.Entity entityType)
    {
        // Create the entity
        CombatEntity newEntity = CreateEntity(entityType, fromEntity.GetEntitySubType(), fromEntity.Name, Vector3.zero, 0);

        // Init it
        newEntity.OnCreateFromAnotherEntity(fromEntity);

        return newEntity;
    }

    /// <summary>
    /// State is copied before the attach calls, so the attach handlers already see the copied
    /// values.
    /// </summary>
    public CombatEntity CreateSubEntityFromAnother(CombatEntity fromEntity, CombatEntity parentEntity, CombatManager.Entity entityType, int position)
    {
        // Create the entity
        CombatEntity newEntity = CreateEntity(entityType, fromEntity.GetEntitySubType(), fromEntity.Name, Vector3.zero, 0);

        // Init the entity
        newEntity.OnCreateFromAnotherEntity(fromEntity);

        // Attach it
        parentEntity.OnAttachSubEntity(newEntity, position);
        newEntity.OnAttachToEntity(parentEntity, position);

        return newEntity;
    }

    /// <summary>
    /// Health comes from the saved whaleboat, while the maximum is one shared value from DBUtils.
    /// IDDB links the entity back to its DB record.
    /// </summary>
    private CombatEntity CreateWhaleboatFromDB(Whaleboat whaleboat, string name)
    {
        CombatEntity entityComp = CreateEntity(CombatManager.Entity.WhaleBoat, name, Vector3.zero, 0);
        entityComp.IDDB = whaleboat.ID;
        entityComp.Health = whaleboat.HP;
        entityComp.HealthMax = DBUtils.Instance.GetWhaleboatsMaxHealth();
        return entityComp;
    }

    private CombatEntity CreateManOnBoardFromDB(CrewMember member, CombatEntity whaleboat, int slot)
    {
        // The crew class doubles as the prefab sub-type, so the ManOnBoard prefab list must follow
        // CrewClassDB.ClassType's order. The cast needs that prefab's component to be a
        // ManOnBoardCombatEntity.
        ManOnBoardCombatEntity entityComp = (ManOnBoardCombatEntity) CreateSubEntity(whaleboat, (int)member.Class, member.Name, CombatManager.Entity.ManOnBoard, slot);
        entityComp.IDDB = member.ID;
        entityComp.Health = member.HP;
        entityComp.HealthMax = DBUtils.Instance.GetMemberMaxHealth(member);
        // Only the skill that matches the class gets the crew level. For example, a level 3
        // harpooner ends with Hunting 3 and Science, Sailing and Crafting 0.
        entityComp.Hunting = member.Class == CrewClassDB.ClassType.Harpooner ? DBUtils.Instance.GetCrewMemberLevel(member) : 0;
        entityComp.Science =  member.Class == CrewClassDB.ClassType.Scientist ? DBUtils.Instance.GetCrewMemberLevel(member) : 0;
        entityComp.Sailing = member.Class == CrewClassDB.ClassType.Sailor ? DBUtils.Instance.GetCrewMemberLevel(member) : 0;
        entityComp.Crafting = member.Class == CrewClassDB.ClassType.Craftsman ? DBUtils.Instance.GetCrewMemberLevel(member) : 0;
        entityComp.HasAmphibiousAttack = false;

        return entityComp;
    }

    private CombatEntity CreateCaptainOnBoardFromDB(CombatEntity whaleboat, int slot)
    {
        ManOnBoardCombatEntity entityComp = (ManOnBoardCombatEntity)CreateSubEntity(whaleboat, (int)CrewClassDB.ClassType.Captain, gameDB.Captain.Name, CombatManager.Entity.ManOnBoard, slot);
        // IDDB -1 marks the captain. The kill-whale victory condition looks for a living entity
        // with this ID to decide that the combat is not lost.
        entityComp.IDDB = -1;
        entityComp.Health = gameDB.Captain.HP;
        entityComp.HealthMax = DBUtils.Instance.GetCaptainMaxHealth();
        // Unlike crew, the captain takes all four skills from the saved captain record.
        entityComp.Hunting = gameDB.Captain.Hunting;
        entityComp.Science = gameDB.Captain.Science;
        entityComp.Sailing = gameDB.Captain.Sailing;
        entityComp.Crafting = gameDB.Captain.Crafting;
        entityComp.HasAmphibiousAttack = false;

        return entityComp;

    }

    private CombatEntity CreateShipFromDB(string name)
    {
        CombatEntity entityComp = CreateEntity(CombatManager.Entity.Ship, name, Vector3.zero, 0);
        entityComp.Health = gameDB.Ship.Health;
        entityComp.HealthMax = DBUtils.Instance.GetShipMaxHealth();
        return entityComp;
    }

    /// <summary>
    /// Returns entities in creation order. For each whaleboat it adds the boat, then the captain if
    /// seated there, then its crew, and the ship comes last. Boats are named by list index, e.g.
    /// "Whaleboat 0".
    /// </summary>
    public List<CombatEntity> CreateEntitiesFromDB()
    {
        List<CombatEntity> entityList = new List<CombatEntity>();

        // Get where the captain is
        Whaleboat captainWhaleboat;
        int captainSlot;
        // Outputs the boat and the slot the captain sits in, which the loop below compares against
        // each whaleboat.
        DBUtils.Instance.GetCaptainWhaleboatAssignment(out captainWhaleboat, out captainSlot);

        // Create all the whaleboats
        for (int i = 0; i < gameDB.Ship.Whaleboats.Count; i++)
        {
            Whaleboat whaleboat = gameDB.Ship.Whaleboats[i];
            CombatEntity entityComp = CreateWhaleboatFromDB(whaleboat, "Whaleboat " + i);
            entityList.Add(entityComp);

            // Casting to object forces a reference comparison, so only the very same Whaleboat
            // instance matches, whatever == may be overloaded to do.
            if ((object)whaleboat == (object)captainWhaleboat)
            {
                entityList.Add(CreateCaptainOnBoardFromDB(entityComp, captainSlot));
            }

            List<CrewMember> members = DBUtils.Instance.GetMembersInWhaleboat(whaleboat);
            
            for (int j = 0; j < members.Count; j++)
            {
                // The assignment supplies the seat index used as the sub-entity position.
                CrewWhaleboatAssignment assignment = gameDB.Ship.GetAssigment(whaleboat, members[j]);
                CombatEntity  manOnboardComp = CreateManOnBoardFromDB(members[j], entityComp, assignment.Slot);
                entityList.Add(manOnboardComp);
            }
        }

        // Create the ship
        entityList.Add(CreateShipFromDB("Ship"));

        return entityList;
    }



    /// <summary>
    /// Destroys the first child of every command slot. Unity's Destroy takes effect at the end of
    /// the frame, so the children stay in place until then.
    /// </summary>
    public void DetachCommandsFromEntity(CombatEntity entity)
    {
        CombatEntityGUIComponent GUIComp = entity.GetComponent<CombatEntityGUIComponent>();

        for (int i = 0; i < GUIComp.CommandSlots.Length; i++)
        {
            if (GUIComp.CommandSlots[i].childCount > 0)
            {
                Destroy(GUIComp.CommandSlots[i].GetChild(0).gameObject);
            }
        }


    }
    /// <summary>
    /// Command i goes into CommandSlots[i], so commands must not outnumber the slots. Each icon
    /// gets the GUI manager, the entity's GUI component and its UI index.
    /// </summary>
    public void AttachCommandsToEntity(CombatEntity entity, List<CombatManager.Command> commands)
    {
        CombatEntityGUIComponent GUIComp = entity.GetComponent<CombatEntityGUIComponent>();

        for (int i = 0; i < commands.Count; i++)
        {
            GameObject obj = CreateCommandGUI(commands[i]);

            // Setting parent this way keeps the world position, so the next line resets the local
            // position to put the icon at the slot's origin.
            obj.transform.parent = GUIComp.CommandSlots[i];
            obj.transform.localPosition = Vector3.zero;

            CommandIconGUIComponent commandGUIComponent = obj.GetComponent<CommandIconGUIComponent>();
            
            commandGUIComponent.Manager = GuiManager;
            commandGUIComponent.EntityComponent = GUIComp;
            commandGUIComponent.UIIndex = GUIComp.UIIndex;

            obj.SetActive(true);
            
        }
    }


    /// <summary>
    /// The entity must carry a WhaleCombatAIController.
    /// </summary>
    public void DetachAICommandsFromEntity(CombatEntity entity)
    {
        // Get the AI Conroller
        WhaleCombatAIController controller = entity.GetComponent<WhaleCombatAIController>();

        controller.ClearCommands();
    }

    /// <summary>
    /// Builds live command objects instead of icons and hands them to the AI controller as an array
    /// in the given order.
    /// </summary>
    public void AttachAiCommandsToEntity(CombatEntity entity, List<CombatManager.Command> commands)
    {
        // Get the AI Conroller
        WhaleCombatAIController controller = entity.GetComponent<WhaleCombatAIController>();

        List<CombatCommand> combatCommands = new List<CombatCommand>();

        for (int i = 0; i < commands.Count; i++)
        {
            CombatCommand combatCommand =  CreateCommand(entity, commands[i]); 
            combatCommands.Add(combatCommand);
        }

        controller.SetCommands(combatCommands.ToArray());
    }

    public CombatCommand CreateCommand(CombatEntity entity,  CombatManager.Command commandType)
    {
        // The enum value indexes CommandClasses, so the table must follow CombatManager.Command's
        // order; for example, index 1 gives HarpoonCombatCommand. Each class needs a public
        // constructor that takes a single CombatEntity.
        return (CombatCommand)Activator.CreateInstance(CommandClasses[(int) commandType], new object[] { entity });
    }

    /// <summary>
    /// Same scheme as CreateCommand, with EffectClasses indexed by CombatManager.Effect.
    /// </summary>
    public CombatEffect CreateEffect(CombatEntity entity, CombatManager.Effect effectType)
    {
        return (CombatEffect)Activator.CreateInstance(EffectClasses[(int)effectType], new object[] { entity });
    }

    /// <summary>
    /// The public CreateEntity overloads reach this one when they pass only a type and sub-type. It
    /// returns the bare clone and leaves all setup to the caller.
    /// </summary>
    private GameObject CreateEntity(CombatManager.Entity entityType, int subType = 0)
    {
        Transform trans = Instantiate(EntityPrefabs[(int)entityType].Prefabs[subType]);

        return trans.gameObject;
    }

    /// <summary>
    /// Uses the same enum index as CommandClasses.
    /// </summary>
    private GameObject CreateCommandGUI(CombatManager.Command commandType)
    {
        Transform trans = Instantiate(CommandPrefabs[(int) commandType]);

        return trans.gameObject;
    }


   
}
