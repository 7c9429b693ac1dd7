using UnityEngine;

using System.Xml.XPath;


/// <summary>
/// Serializable so Unity can store and edit arrays of these rules in the inspector, alongside the
/// fields below.
/// </summary>
[System.Serializable]
public class HighlightRulesRound {
	public NewCombatManager.CombatResult Phase;					//overall result of a fight e.g. player win
	public NewCombatManager.CombatRound[] Rounds;					// round results for individual rounds such as best of 3
	public NewCombatGUIHighlightManager.CardType Card;				//which card it is i.e. main, intel, special, recovery
	public NewCombatGUIHighlightManager.Highlighting HighlightType;	//type of highlight animation
	public NewCombatGUIHighlightManager.Condition[] Conditions;		//conditions to meet
	
	/// <summary>
	/// Empty constructor kept for serializers needing a parameterless one.
	/// </summary>
	public HighlightRulesRound(){}
}
