/*
 * Builds and maintains combat dice for crew members and the captain, and also resolves captain
 * working-skill points, the modifiers that start a combat, and object unlocking and ownership.
 * Point-based dice are grown one face-point at a time: the difference between expected and current
 * dice points is spent on random faces chosen by GetIndexesOfUpgradableDiceSides, and a Special
 * ability face is then placed into an Empty face. Six-face NewCombatDice are rebuilt from scratch
 * in a fixed order: UpdateBasicCombatDice clears the dice, copies the class base faces, lets
 * skills overwrite faces 3 and 4, and lets the owned object overwrite face 5. The methods share
 * the gameDB, gameStaticDB and combatSpecs members of the partial class, and they change that
 * state in place. Modifier helpers check shipwreck modifiers first and fall back to a default
 * creature when no matching modifier converts.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Smooth.Slinq;

public partial class DBUtils : Singleton<DBUtils>
{
    /// <summary>
    /// Returns the index of every face that is Empty or already of the type being added with a
    /// Value below 5, so a face is capped at 5. For example, faces [Empty, faceToAdd 5, faceToAdd
    /// 4, other 1] give [0, 2]. Faces of any other type are never chosen.
    /// </summary>
    public List<int> GetIndexesOfUpgradableDiceSides(NewCombatDiceFace[] sides, NewCombatDice.FaceType faceToAdd)
    {
        List<int> indexes = new List<int>();

        for (int i = 0; i < sides.Length; ++i)
        {
            // Both conditions are tested on each face, so an Empty face qualifies whatever its
            // Value is.
            if (sides[i].Face == NewCombatDice.FaceType.Empty || (sides[i].Face == faceToAdd && sides[i].Value < 5))
            {
                indexes.Add(i);
            }
        }

        return indexes;
    }


    /// <summary>
    /// Filters faces in order: Special faces are never upgraded, Empty or Sailing faces stop at
    /// Value 5, and Empty or Sailing faces only qualify when they match faceToAdd. Every other face
    /// type qualifies at any Value. Indexes come out in ascending order, and the trailing step
    /// below relies on that order.
    /// </summary>
    public List<int> GetIndexesOfUpgradableDiceSides(CombatAttackDiceFace[] sides, CombatAttackDice.FaceType faceToAdd)
    {
        List<int> indexes = new List<int>();

        for (int i = 0; i < sides.Length; ++i)
        {
            if (sides[i].Face == CombatAttackDice.FaceType.Special)
            {
                continue;
            }


            if ((sides[i].Face == CombatAttackDice.FaceType.Empty || sides[i].Face == CombatAttackDice.FaceType.Sailing) && sides[i].Value == 5)
            {
                continue;
            }


            // An Empty face is a candidate only when faceToAdd is Empty, and the same holds for
            // Sailing.
            if (faceToAdd != sides[i].Face && (sides[i].Face == CombatAttackDice.FaceType.Empty || sides[i].Face == CombatAttackDice.FaceType.Sailing))
            {
                continue;
            }


            indexes.Add(i);
        }

        // When the dice has no Special face yet, the highest-index Empty candidate is dropped. For
        // example, with faceToAdd Empty and candidates [0, 2, 4] where faces 0 and 2 are Empty,
        // index 2 is removed and [0, 4] is returned. When no candidate is Empty, the list is
        // unchanged.
        if (sides.Slinq().Count(s => s.Face == CombatAttackDice.FaceType.Special) == 0)
        {
            //find last empty dice face index
            int indexInIndexes = -1;
            for (int i = indexes.Count - 1; i >= 0; --i)
            {
                if (sides[indexes[i]].Face == CombatAttackDice.FaceType.Empty)
                {
                    indexInIndexes = i;
                    break;
                }
            }

            if (indexInIndexes >= 0)
                indexes.RemoveAt(indexInIndexes);
        }



        return indexes;
    }

    public void AddMemberCombatDiceSides(NewCombatDice dice, NewCombatDiceFace[] baseSides, int sidesToAdd)
    {
    }

    /// <summary>
    /// Spends sidesToAdd single points, one at a time. Each point draws a random base face type,
    /// recomputes the candidates on the current faces, and adds 1 of that type to a random
    /// candidate. Candidates are recomputed after every point because each increment can push a
    /// face to the cap. A zero or negative count adds nothing.
    /// </summary>
    public void AddMemberCombatDiceSides(CombatAttackDice dice, CombatAttackDiceFace[] baseSides, int sidesToAdd)
    {
        for (int i = 0; i < sidesToAdd; ++i)
        {
            var facesToAdd = Utils.GetRandomArrayElement(baseSides).Face;

            var upgradableIndexes = GetIndexesOfUpgradableDiceSides(dice.Faces, facesToAdd);
            var faceIndexToUpgrade = Utils.GetRandomListElement(upgradableIndexes);

            dice.Faces[faceIndexToUpgrade].AddFace(facesToAdd, 1);
        }
    }

    /// <summary>
    /// Places at most one Special face. It does nothing if one already exists; otherwise it takes
    /// the active skills in order and, for the first skill whose ability has a dice face, turns the
    /// highest-index Empty face into Special with the ability's numeric value.
    /// </summary>
    public void AddMemberSpecialDiceSide(CrewMember member)
    {
        if (member.CombatDice.Faces.Slinq().Count(s => s.Face == CombatAttackDice.FaceType.Special) > 0)
        {
            return;
        }

        var activeSkills = GetActiveSkills(member);

        foreach (var skill in activeSkills)
        {
            CombatAbilitySpec.AbilityType curAbility;
            if (SkillsDB.ToCombatAbility(skill, out curAbility))
            {
                // The ability spec is looked up by ability type, so every ability returned by
                // ToCombatAbility is expected to have an entry in combatSpecs.
                var specAbility = combatSpecs.AbilitySpecs.Slinq().First(s => s.Ability == curAbility);
                if (specAbility.HasDiceFace)
                {
                    // If the dice has no Empty face, nothing is written and the loop moves on to
                    // the next skill.
                    for (int i = member.CombatDice.Faces.Length-1; i >= 0; --i)
                    {
                        if (member.CombatDice.Faces[i].Face == CombatAttackDice.FaceType.Empty)
                        {
                            member.CombatDice.Faces[i].Face = CombatAttackDice.FaceType.Special;
                            // The ability enum is stored as an int in Value.
                            // UpdateCaptainCombatDice casts it back the same way when it reads a
                            // Special face.
                            member.CombatDice.Faces[i].Value = ((int)curAbility);
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tops up the first dice until its points equal the class base points plus the member's
    /// assignable points. For example, base 6, assignable 2 and current 7 give a difference of 1,
    /// so one point is added and the method returns true. A difference of zero or less adds nothing
    /// and returns false, but the Special face is still checked.
    /// </summary>
    public bool UpdateCrewMemberCombatDice(CrewMember member)
    {
        var diceFaces = member.CombatDice;
        var classInfo = gameStaticDB.Classes.Slinq().First(c => c.Class == member.Class);

        var classBasicPoints = GetDicePoints(classInfo.BaseCombatDiceFaces);
        var memberTotalPoints = GetDicePointsToAssign(member);
        var curPoints = GetDicePoints(member.CombatDice);

        var pointsDiff = (classBasicPoints + memberTotalPoints) - curPoints;

        AddMemberCombatDiceSides(diceFaces, classInfo.BaseCombatDiceFaces, pointsDiff);
        // Runs after the points are spent. While no Special face exists, upgrades with Empty skip
        // the last Empty candidate, so Empty faces can remain for this step.
        AddMemberSpecialDiceSide(member);

        return pointsDiff > 0;
    }
    /// <summary>
    /// Same point top-up as UpdateCrewMemberCombatDice, but it uses the second base faces and
    /// assignable points and never adds a Special face.
    /// </summary>
    public bool UpdateCrewMemberCombatDice2(CrewMember member)
    {
        var diceFaces = member.CombatDice2;
        var classInfo = gameStaticDB.Classes.Slinq().First(c => c.Class == member.Class);

        var classBasicPoints = GetDicePoints(classInfo.BaseCombatDiceFaces2);
        var memberTotalPoints = GetDicePointsToAssign2(member);
        var curPoints = GetDicePoints(member.CombatDice2);

        var pointsDiff = (classBasicPoints + memberTotalPoints) - curPoints;

        AddMemberCombatDiceSides(diceFaces, classInfo.BaseCombatDiceFaces2, pointsDiff);

        return pointsDiff > 0;
    }

    /// <summary>
    /// Writes ability faces for skills of the given class only, starting at face 3. At most faces 3
    /// and 4 are filled, so a third qualifying skill is ignored, and face 5 stays free for
    /// UpdateCombatDiceObjectSide. Skills are applied in array order, so earlier skills win the two
    /// slots.
    /// </summary>
    public void UpdateCombatDiceSkillSides(NewCombatDice dice, CrewClassDB.ClassType classType, SkillsDB.SkillLevelType[] skills)
    {
        int lastClassSide = 3;
        foreach (SkillsDB.SkillLevelType skill in skills)
        {
            SkillLevelInfo skillLevel = gameStaticDB.Skills.GetSkillLevel(skill);
            SkillInfo skillInfo = gameStaticDB.Skills.GetSkill(skillLevel.Skill);
            if (skillInfo.Class != classType)
                continue;

            NewCombatAbilitySpec.AbilityType curAbility;
            bool hasDiceFace = false;
            // hasDiceFace is only trusted when the conversion succeeds, so skills with no combat
            // ability leave faces untouched.
            if (SkillsDB.ToCombatAbility(skill, out curAbility, out hasDiceFace) && hasDiceFace)
            {
                if (lastClassSide < 5)
                    dice.Faces[lastClassSide++].Set(NewCombatDice.FaceType.Ability, (int)curAbility);
            }
        }
    }

    /// <summary>
    /// Overwrites face 5 with the owned object's ability when that ability has a dice face;
    /// ObjectType.None leaves the face as it is. The conversion's return value is not checked, so
    /// the decision rests only on hasDiceFace.
    /// </summary>
    public void UpdateCombatDiceObjectSide(NewCombatDice dice, ObjectsDB.ObjectType obj)
    {
        if (obj != ObjectsDB.ObjectType.None)
        {
            NewCombatAbilitySpec.AbilityType curAbility;
            bool hasDiceFace = false;
            ObjectsDB.ToCombatAbility(obj, out curAbility, out hasDiceFace);

            if (hasDiceFace)
            {
                dice.Faces[5].Set(NewCombatDice.FaceType.Ability, (int)curAbility);
            }
        }

    }

    /// <summary>
    /// Rebuilds one dice from its class. Clear runs first so no skill or object face survives from
    /// a previous build, then the base faces are copied by index, then skills and the object
    /// overwrite faces 3 to 5. The class base array is indexed straight into dice.Faces, so it must
    /// not be longer than the dice.
    /// </summary>
    public void UpdateBasicCombatDice(NewCombatDice dice, CrewClassDB.ClassType classType, SkillsDB.SkillLevelType[] skills, ObjectsDB.ObjectType obj)
    {
        dice.Clear();

        var classRecord = gameStaticDB.GetClassFromType(classType);

        for (int i = 0; i < classRecord.BaseCombatDiceFaces2.Length; ++i)
        {
            dice.Faces[i].Set(classRecord.BaseCombatDiceFaces2[i]);
        }


        UpdateCombatDiceSkillSides(dice, classType, skills);

        UpdateCombatDiceObjectSide(dice, obj);
    }

    /// <summary>
    /// Non-CabinBoy members get a dice of their own class first; non-Captain members then get a
    /// CabinBoy dice. For example, CabinBoy gives one CabinBoy dice, Captain gives one Captain
    /// dice, and any other class gives [own class, CabinBoy]. The array is replaced on each call,
    /// so earlier dice objects are not kept.
    /// </summary>
    public void UpdateCrewMemberCombatDices(CrewMember member)
    {
        int dicesToCreate = (member.Class == CrewClassDB.ClassType.CabinBoy || member.Class == CrewClassDB.ClassType.Captain) ? 1 : 2;

        member.CombatDices = new NewCombatDice[dicesToCreate];

        int curDice = 0;

        if (member.Class != CrewClassDB.ClassType.CabinBoy)
        {
            if (member.CombatDices[curDice] == null)
                member.CombatDices[curDice] = new NewCombatDice();

            UpdateBasicCombatDice(member.CombatDices[curDice], member.Class, GetActiveSkills(member), member.OwnedObject);
            curDice++;
        }


        if (member.Class != CrewClassDB.ClassType.Captain)
        {
            if (member.CombatDices[curDice] == null)
                member.CombatDices[curDice] = new NewCombatDice();

            UpdateBasicCombatDice(member.CombatDices[curDice], CrewClassDB.ClassType.CabinBoy, GetActiveSkills(member), member.OwnedObject);
        }
    }

    /// <summary>
    /// Gives the captain one dice per class derived from the captain's working skills, plus a
    /// CabinBoy dice unless Harpooner is among them. Existing entries in the list are rebuilt in
    /// place, and a new dice is created for each null entry after the resize. All dice share the
    /// same active skills and owned object, but UpdateCombatDiceSkillSides only applies skills
    /// whose class matches each dice.
    /// </summary>
    public void UpdateCaptainCombatDices()
    {
        // A minimum level of 0 is passed, so the classes follow whatever
        // GetCaptainWorkingSkillsWithMinLevel returns at that threshold.
        var captainClasses = GetCaptainWorkingSkillsWithMinLevel(0).Select(s => CrewClassDB.ToClass(s)).ToList();

        if (!captainClasses.Contains(CrewClassDB.ClassType.Harpooner))
        {
            captainClasses.Add(CrewClassDB.ClassType.CabinBoy);
        }

        gameDB.Captain.CombatDices.Resize(captainClasses.Count, null);

        var skills = GetCaptainActiveSkills().ToArray();
        for (int i = 0; i < gameDB.Captain.CombatDices.Count; ++i)
        {
            if (gameDB.Captain.CombatDices[i] == null)
                gameDB.Captain.CombatDices[i] = new NewCombatDice();

            UpdateBasicCombatDice(gameDB.Captain.CombatDices[i], captainClasses[i], skills, gameDB.Captain.OwnedObject);
        }
    }

    /// <summary>
    /// Makes sure captain traits that carry a working-skill parameter get one. Diligent or Smart
    /// without a parameter opens the level-up popup and returns, so traits after it are not
    /// processed on this call. Lazy or Dull without a parameter gets a random working skill whose
    /// level is above zero. If no such skill exists, the trait stays empty and is tried again on
    /// the next call.
    /// </summary>
    public void UpdateCaptainTraitsParameters()
    {
        for (int i = 0; i < gameDB.Captain.Traits.Count; ++i)
        {
            switch (gameDB.Captain.Traits[i].Trait)
            {
                case CrewTraitSpecsDB.CrewTraitType.Diligent:
                case CrewTraitSpecsDB.CrewTraitType.Smart:
                    if (gameDB.Captain.Traits[i].Parameters.Count == 0)
                    {
                        popupManager.OnCaptainLevelUp(true);
                        return;
                    }
                    break;

                case CrewTraitSpecsDB.CrewTraitType.Lazy:
                case CrewTraitSpecsDB.CrewTraitType.Dull:
                    var nonZeroSkills = GetNonZeroCaptainWorkingSkill();
                    if (nonZeroSkills.Count > 0 && gameDB.Captain.Traits[i].Parameters.Count == 0)
                    {
                        var ranadom = Utils.GetRandomListElement(nonZeroSkills);
                        // The chosen skill is stored as its int value, which is what
                        // AssignCaptainWorkingSkillPoint and RemoveCaptainWorkingSkillPoint
                        // compare against.
                        gameDB.Captain.Traits[i].Parameters.Add((int)ranadom);
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Checks working-skill values 0 to 3, cast to the enum, and returns those whose captain level
    /// is above zero, in enum order.
    /// </summary>
    public List<CrewClassDB.WorkingSkillType> GetNonZeroCaptainWorkingSkill()
    {
        var list = new List<CrewClassDB.WorkingSkillType>();
        for (int i = 0; i < 4; ++i)
        {
            var curSkill = (CrewClassDB.WorkingSkillType)i;
            if (GetCaptainWorkingSkillLevel(curSkill) > 0)
            {
                list.Add(curSkill);
            }
        }
        return list;
    }

    /// <summary>
    /// Level points are spent first: while the captain level exceeds the points already assigned,
    /// the matching stat is incremented. Otherwise, a point owed by a trait is stored as the
    /// parameter of the first Smart or Diligent trait that has none. When neither condition holds,
    /// the call does nothing.
    /// </summary>
    public void AssignCaptainWorkingSkillPoint(CrewClassDB.WorkingSkillType skill)
    {
        var curLevel = GetCaptainLevel();
        var assigned = GetCaptainWorkingSkillPointsAssigned();

        if (curLevel > assigned)
        {
            switch (skill)
            {
                case CrewClassDB.WorkingSkillType.Hunting:
                    gameDB.Captain.Hunting++;
                    break;
                case CrewClassDB.WorkingSkillType.Sailing:
                    gameDB.Captain.Sailing++;
                    break;
                case CrewClassDB.WorkingSkillType.Science:
                    gameDB.Captain.Science++;
                    break;
                case CrewClassDB.WorkingSkillType.Crafting:
                    gameDB.Captain.Crafting++;
                    break;
                default:
                    break;
            }
        }
        else if (GetCaptainWorkingSkillPointsUnassignedFromTraits() > 0)
        {
            // LINQ First throws if no such trait exists, so this step depends on the
            // unassigned-from-traits count being positive only when a parameterless Smart or
            // Diligent trait is present.
            var trait = gameDB.Captain.Traits.First(t => (t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart || t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent) && t.Parameters.Count == 0);
            trait.Parameters.Add((int)skill);
        }
    }

    /// <summary>
    /// Undoes a point. A trait of type None or Diligent whose parameters contain the skill is
    /// cleared first, and Clear drops all of its parameters. Only when no such trait exists is the
    /// stat decremented, and then only if the skill level is above zero.
    /// </summary>
    public void RemoveCaptainWorkingSkillPoint(CrewClassDB.WorkingSkillType skill)
    {
        // ID -1 stands for the captain, as in GetMemberOwnedObject.
        var assignedOnSkill = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(-1, skill);

        var traitToRemoveFrom = gameDB.Captain.Traits.FirstOrDefault(t => (t.Trait == CrewTraitSpecsDB.CrewTraitType.None || t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent) && t.Parameters.Count(p => p == (int)skill) > 0);

        if (traitToRemoveFrom != null)
        {
            traitToRemoveFrom.Parameters.Clear();
        }
        else if (assignedOnSkill > 0)
        {
            switch (skill)
            {
                case CrewClassDB.WorkingSkillType.Hunting:
                    gameDB.Captain.Hunting--;
                    break;
                case CrewClassDB.WorkingSkillType.Sailing:
                    gameDB.Captain.Sailing--;
                    break;
                case CrewClassDB.WorkingSkillType.Science:
                    gameDB.Captain.Science--;
                    break;
                case CrewClassDB.WorkingSkillType.Crafting:
                    gameDB.Captain.Crafting--;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Free points equal base points plus points from level minus the points already on the
    /// captain's faces. For example, base 4, level 3 and current 5 give 2. The result goes negative
    /// if the faces hold more points than the base and level allow.
    /// </summary>
    public int GetCaptainDicePointsToAssign()
    {
        var basePoints = GetDicePoints(gameStaticDB.CaptainInfo.BaseCombatDiceFaces);
        var curPoints = GetDicePoints(gameDB.Captain.CombatDiceFaces.Select(f => f.DiceFace).ToArray());
        var levelPoints = gameStaticDB.CaptainInfo.GetDicePointsFromLevel(GetCaptainLevel());

        return basePoints + levelPoints - curPoints;
    }

    /// <summary>
    /// Same formula for the second face set, using the second base faces and
    /// GetDicePointsFromLevel2.
    /// </summary>
    public int GetCaptainDicePointsToAssign2()
    {
        var basePoints = GetDicePoints(gameStaticDB.CaptainInfo.BaseCombatDiceFaces2);
        var curPoints = GetDicePoints(gameDB.Captain.CombatDiceFaces2.Select(f => f.DiceFace).ToArray());
        var levelPoints = gameStaticDB.CaptainInfo.GetDicePointsFromLevel2(GetCaptainLevel());

        return basePoints + levelPoints - curPoints;
    }

    /// <summary>
    /// Walks every SkillLevelType value and keeps the abilities that have a dice face. It uses no
    /// member or captain data, and an ability reached from several skill levels is listed once per
    /// level.
    /// </summary>
    public List<CombatAbilitySpec.AbilityType> GetMemberAbilitiesWithDiceSides()
    {
        var list = new List<CombatAbilitySpec.AbilityType>();

        var abilitySkills = (SkillsDB.SkillLevelType[])Enum.GetValues(typeof(SkillsDB.SkillLevelType));
        foreach (SkillsDB.SkillLevelType curabilitySkill in abilitySkills)
        {
            CombatAbilitySpec.AbilityType curAbility;
            if (SkillsDB.ToCombatAbility(curabilitySkill, out curAbility))
            {
                var specAbility = combatSpecs.AbilitySpecs.Slinq().First(s => s.Ability == curAbility);
                if (specAbility.HasDiceFace)
                {
                    list.Add(curAbility);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Syncs the captain's Special faces with the active skills in two passes. The first pass
    /// removes Special faces whose ability maps back to a skill that is no longer active; faces
    /// whose ability does not map back are kept. The second pass adds a Special face for each
    /// active dice-face ability that does not have one yet.
    /// </summary>
    public void UpdateCaptainCombatDice()
    {
        List<CaptainDiceFace> facesToRemove = new List<CaptainDiceFace>();

        foreach (var diceFace in gameDB.Captain.CombatDiceFaces)
        {
            if (diceFace.DiceFace.Face == CombatAttackDice.FaceType.Special)
            {
                var curAbility = (CombatAbilitySpec.AbilityType)diceFace.DiceFace.Value;
                SkillsDB.SkillLevelType curSkill;
                if (SkillsDB.FromCombatAbility(curAbility, out curSkill))
                {
                    if (gameDB.Captain.ActiveSkills.Slinq().FirstOrDefault(s => s.Skill == curSkill) == null)
                    {
                        facesToRemove.Add(diceFace);
                    }
                }
            }
        }
        // Removal is collected first and applied afterwards, because removing from a List while a
        // foreach is enumerating it throws.
        gameDB.Captain.CombatDiceFaces.RemoveAll(f => facesToRemove.Contains(f));

        var toAdd = new List<CaptainDiceFace>();
        foreach (var activeSkill in gameDB.Captain.ActiveSkills)
        {            
            CombatAbilitySpec.AbilityType curAbility;
            if (SkillsDB.ToCombatAbility(activeSkill.Skill, out curAbility))
            {
                var specAbility = combatSpecs.AbilitySpecs.Slinq().First(s => s.Ability == curAbility);
                if (specAbility.HasDiceFace)
                {
                    var existingFace = gameDB.Captain.CombatDiceFaces.Slinq().FirstOrDefault(f => f.DiceFace.Face == CombatAttackDice.FaceType.Special && f.DiceFace.Value == (int)curAbility);
                    if (existingFace == null)
                    {
                        var newFace = new CaptainDiceFace();
                        var newDiceFace = new CombatAttackDiceFace();
                        newDiceFace.Face = CombatAttackDice.FaceType.Special;
                        newDiceFace.Value = (int)curAbility;
                        newFace.DiceFace = newDiceFace;
                        // A Slot of -1 marks the new face as not yet placed in a slot.
                        newFace.Slot = -1;
                        toAdd.Add(newFace);
                    }
                }
            }
        }
        // New faces are appended in active-skill order. The existence check above only looks at
        // faces that were already on the list.
        gameDB.Captain.CombatDiceFaces.AddRange(toAdd);
    }

    /// <summary>
    /// Builds a priority list: shipwreck modifiers first, then creature areas for sea creatures or
    /// Pirates for pirates. It returns the ID of the first ship modifier found in that priority
    /// order, not in ship order. If a shipwreck and a whale area are both present, the shipwreck ID
    /// wins. When nothing matches, it returns -1.
    /// </summary>
    public int GetModifierIDCausingCombat(EnemiesDB.EnemyType enemyType)
    {
        var correspondingModifiers = new List<ModifierInfo.ModifierType>();
        correspondingModifiers.Add(ModifierInfo.ModifierType.QuestShipwreck);
        correspondingModifiers.Add(ModifierInfo.ModifierType.Shipwreck);

        if (enemyType == EnemiesDB.EnemyType.SeaCreature)
        {
            correspondingModifiers.Add(ModifierInfo.ModifierType.SpecialCreatureArea);
            correspondingModifiers.Add(ModifierInfo.ModifierType.WhaleFeedingArea);
            correspondingModifiers.Add(ModifierInfo.ModifierType.WhaleMatingArea);
            correspondingModifiers.Add(ModifierInfo.ModifierType.WhaleMigrationRoute);
        }
        else if (enemyType == EnemiesDB.EnemyType.Pirate)
        {
            correspondingModifiers.Add(ModifierInfo.ModifierType.Pirates);
        }

        var modifiers = ModifiersManager.GetModifiersOnShip();
        foreach (var curMod in correspondingModifiers)
        {
            var modifier = modifiers.Slinq().FirstOrDefault(m => m.Type == curMod);
            if (modifier != null)
            {
                return modifier.ID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same priority search as the EnemyType overload, classifying the actor with IsSeaCreature and
    /// IsPirate.
    /// </summary>
    public int GetModifierIDCausingCombat(CombatActorSpec.ActorType enemyType)
    {
        var correspondingModifiers = new List<ModifierInfo.ModifierType>();
        correspondingModifiers.Add(ModifierInfo.ModifierType.QuestShipwreck);
        correspondingModifiers.Add(ModifierInfo.ModifierType.Shipwreck);

        if (CombatActorSpec.IsSeaCreature(enemyType))
        {
            correspondingModifiers.Add(ModifierInfo.ModifierType.SpecialCreatureArea);
            correspondingModifiers.Add(ModifierInfo.ModifierType.WhaleFeedingArea);
            correspondingModifiers.Add(ModifierInfo.ModifierType.WhaleMatingArea);
            correspondingModifiers.Add(ModifierInfo.ModifierType.WhaleMigrationRoute);
        }
        else if (CombatActorSpec.IsPirate(enemyType))
        {
            correspondingModifiers.Add(ModifierInfo.ModifierType.Pirates);
        }

        var modifiers = ModifiersManager.GetModifiersOnShip();
        foreach (var curMod in correspondingModifiers)
        {
            var modifier = modifiers.Slinq().FirstOrDefault(m => m.Type == curMod);
            if (modifier != null)
            {
                return modifier.ID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Searches all ship modifiers in two passes. A legendary creature area whose creature converts
    /// to an actor wins first and sets legendary to true. Otherwise the first whale area or route
    /// whose whale converts is used. If neither pass converts, a random sea creature is returned.
    /// legendary is assigned on every return path.
    /// </summary>
    public CombatActorSpec.ActorType GetCreatureActorTypeFromModifiers(out bool legendary)
    {
        var modifiers = ModifiersManager.GetModifiersOnShip();

        foreach (var curModifier in modifiers)
        {
            if (curModifier.Type == ModifierInfo.ModifierType.SpecialCreatureArea)
            {
                var creatureFromMod = gameDB.Modifiers.LegendaryCreature.Creatures.Slinq().FirstOrDefault(c => c.IDModifier == curModifier.ID);
                if (creatureFromMod != null)
                {
                    var creatureType = creatureFromMod.CreatureType;
                    CombatActorSpec.ActorType convertedActor;
                    if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
                    {
                        legendary = true;
                        return convertedActor;
                    }
                }
            }
        }

        foreach (var curModifier in modifiers)
        {
            if (curModifier.Type == ModifierInfo.ModifierType.WhaleFeedingArea
                || curModifier.Type == ModifierInfo.ModifierType.WhaleMatingArea
                || curModifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute)
            {
                var creatureType = gameDB.Modifiers.GetWhaleTypeInModifier(curModifier.ID);
                CombatActorSpec.ActorType convertedActor;
                if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
                {
                    legendary = false;
                    return convertedActor;
                }
            }
        }

        legendary = false;

        // The fallback draws from every ActorType value that IsSeaCreature accepts, so the result
        // can differ between calls.
        var seaCreatures = Enum.GetValues(typeof(CombatActorSpec.ActorType)).Cast<CombatActorSpec.ActorType>().Slinq().Where(a => CombatActorSpec.IsSeaCreature(a)).ToList();
        return Utils.GetRandomListElement(seaCreatures);
    }

    /// <summary>
    /// Single-modifier version of GetCreatureActorTypeFromModifiers. An unknown ID yields null,
    /// which skips both checks and falls through to a random sea creature with legendary false.
    /// </summary>
    public CombatActorSpec.ActorType GetCreatureActorTypeFromModifier(int modifier, out bool legendary)
    {
        var curModifier = gameDB.Modifiers.Modifiers.Slinq().FirstOrDefault(m => m.ID == modifier);

        if (curModifier != null && curModifier.Type == ModifierInfo.ModifierType.SpecialCreatureArea)
        {
            var creatureFromMod = gameDB.Modifiers.LegendaryCreature.Creatures.Slinq().FirstOrDefault(c => c.IDModifier == curModifier.ID);
            if (creatureFromMod != null)
            {
                var creatureType = creatureFromMod.CreatureType;
                CombatActorSpec.ActorType convertedActor;
                if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
                {
                    legendary = true;
                    return convertedActor;
                }
            }
        }

        if (curModifier != null)
        {
            if (curModifier.Type == ModifierInfo.ModifierType.WhaleFeedingArea
                || curModifier.Type == ModifierInfo.ModifierType.WhaleMatingArea
                || curModifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute)
            {
                var creatureType = gameDB.Modifiers.GetWhaleTypeInModifier(curModifier.ID);
                CombatActorSpec.ActorType convertedActor;
                if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
                {
                    legendary = false;
                    return convertedActor;
                }
            }
        }

        legendary = false;

        var seaCreatures = Enum.GetValues(typeof(CombatActorSpec.ActorType)).Cast<CombatActorSpec.ActorType>().Slinq().Where(a => CombatActorSpec.IsSeaCreature(a)).ToList();
        return Utils.GetRandomListElement(seaCreatures);
    }

    /// <summary>
    /// Like GetCreatureActorTypeFromModifier, but for the newer actor types. A migration route
    /// resolves its whale through GetWhaleTypeInMigrationRoute instead of GetWhaleTypeInModifier.
    /// Any unresolved case returns Shark rather than a random creature.
    /// </summary>
    public NewCombatActorSpec.ActorType GetCreatureActorTypeFromModifier2(int modifier, out bool legendary)
    {
        var curModifier = gameDB.Modifiers.Modifiers.Slinq().FirstOrDefault(m => m.ID == modifier);

        if (curModifier != null && curModifier.Type == ModifierInfo.ModifierType.SpecialCreatureArea)
        {
            var creatureFromMod = gameDB.Modifiers.LegendaryCreature.Creatures.Slinq().FirstOrDefault(c => c.IDModifier == curModifier.ID);
            if (creatureFromMod != null)
            {
                var creatureType = creatureFromMod.CreatureType;
                NewCombatActorSpec.ActorType convertedActor;
                if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
                {
                    legendary = true;
                    return convertedActor;
                }
            }
        }

        if (curModifier != null)
        {
            if (curModifier.Type == ModifierInfo.ModifierType.WhaleFeedingArea
                || curModifier.Type == ModifierInfo.ModifierType.WhaleMatingArea)
            {
                var creatureType = gameDB.Modifiers.GetWhaleTypeInModifier(curModifier.ID);
                NewCombatActorSpec.ActorType convertedActor;
                if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
                {
                    legendary = false;
                    return convertedActor;
                }
            }
        }

        if (curModifier != null && curModifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute)
        {
            var creatureType = gameDB.Modifiers.GetWhaleTypeInMigrationRoute(curModifier.ID);
            NewCombatActorSpec.ActorType convertedActor;
            if (EnemiesDB.ToCombatActor(creatureType, out convertedActor))
            {
                legendary = false;
                return convertedActor;
            }
        }

        legendary = false;
        return NewCombatActorSpec.ActorType.Shark;
    }

    /// <summary>
    /// Returns true only when the object is newly added. None and objects already unlocked return
    /// false and fire nothing. The unlock event fires only while the current level is Navigation.
    /// </summary>
    public bool UnlockObject(ObjectsDB.ObjectType objType)
    {
        if (objType == ObjectsDB.ObjectType.None)
            return false;

        if (gameDB.Captain.UnlockedObjects.Contains(objType))
            return false;

        gameDB.Captain.UnlockedObjects.Add(objType);

        if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            Singleton<NavigationGUICoordinator>.Instance.EventManager.Fire(SimulationEventManager.Slot.TreasureChestUnlocked);
        }

        return true;
    }

    /// <summary>
    /// ID -1 selects the captain; any other ID is looked up in the crew.
    /// </summary>
    public ObjectsDB.ObjectType GetMemberOwnedObject(int ID)
    {
        if (ID == -1)
            return gameDB.Captain.OwnedObject;

        var member = gameDB.Crew.GetCrewMemberFromID(ID);
        return member.OwnedObject;
    }

    /// <summary>
    /// Checks hired crew in hire order and then the captain, whose ID is -1. The first owner found
    /// is returned. int.MaxValue means no owner, because -1 already stands for the captain.
    /// </summary>
    public int GetMemberOwningObject(ObjectsDB.ObjectType objType)
    {
        if (objType == ObjectsDB.ObjectType.None)
            return int.MaxValue;

        var crewMembers = new List<int>(gameDB.HiredCrew);
        crewMembers.Add(-1);

        foreach (var memberID in crewMembers)
        {
            if (GetMemberHasObject(objType, memberID))
            {
                return memberID;
            }
        }

        return int.MaxValue;
    }
}
