/*
 * Serializable definition of a combat status: display text, target actor categories, modifiers,
 * effect lists for assignment, end of turn and expiration, plus expiry turns and a duplicate flag.
 * Init binds two parameterless callbacks by reflection, using method names built from the Status
 * value, and falls back to empty delegates. Status must be set before Init runs.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Reflection;
using System.Xml.Serialization;

[Serializable]
public class NewCombatStatusSpec {
   public NewCombatStatusSpec () {

   }

   public enum StatusType {
      Immune,
      Underwater,
      Fastened,
      Overboard,
      Bleeding,
      Dead,
      Stunned,
      Escaping,
      Surrender,
      Escaped
   }
   public StatusType Status;

   public string Name;

   public string Description;

   public NewCombatActorSpec.ActorCategory[] Targets;

   public NewCombatStatusModifier [] BaseModifiers;

   public NewCombatEffectWithTarget [] AssignEffects;

   public NewCombatEffectWithTarget [] EndTurnEffects;

   public NewCombatEffectWithTarget [] ExpirationEffects;

   public int DefaultExpirationTurns;

   public bool AllowDuplicates;

   public NewCombatManager Manager;
   public UnityEngine.Events.UnityAction OnAssignCallback_OLD;
   
   // Methods for determining behaior when a status switches camps
   public UnityEngine.Events.UnityAction OnSwitchSideCallback_OLD;

   public NewCombatStatus in_Status;

   public void Init () {
      // The lookup name is the prefix plus the enum name, so Bleeding looks for OnAssign_Bleeding
      // taking no arguments.
      MethodInfo methodInfo = UnityEventBase.GetValidMethodInfo (this, "OnAssign_" + Status.ToString (), new Type[0]);
      if (methodInfo != null) {
         OnAssignCallback_OLD = (UnityAction)Delegate.CreateDelegate (typeof(UnityAction), this, methodInfo);
      }
      else {
         // With no matching method, an empty delegate keeps the callback non-null after Init.
         OnAssignCallback_OLD = delegate {  };
      }

      methodInfo = UnityEventBase.GetValidMethodInfo (this, "OnSwitchSide_" + Status.ToString (), new Type[0]);
      if (methodInfo != null) {
         OnSwitchSideCallback_OLD = (UnityAction)Delegate.CreateDelegate (typeof(UnityAction), this, methodInfo);
      }
      else {
         OnSwitchSideCallback_OLD = delegate {  };
      }
   }
}
