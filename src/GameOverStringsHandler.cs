/*
 * Builds the game-over description for a condition by filling tags marked with '%', as found by
 * Utils.GetTags. GetDescription stores the numeric parameter in in_Parameter and picks the
 * condition's text. FillParameters then invokes the UnityEvent of each matching Parameters entry
 * and puts out_String in place of the tag. The resolver methods below take no arguments and return
 * nothing. They read in_Parameter or game state and write out_String, which FillParameters reads
 * right after each invoke.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

[Serializable]
public class GameOverParameters
{
    public String Tag;
    public UnityEngine.Events.UnityEvent ResolveTagCallback;
}

[Serializable]
public class GameOverDescription
{
    public GameOverSpecsDB.GameOverCondition Condition;

    [TextArea]
	public String Description;
}

public class GameOverStringsHandler : MonoBehaviour
{
	public List<GameOverParameters> Parameters;
    public List<GameOverDescription> Descriptions;

    public NewCombatSpecs CombatSpecs;

    private int         in_Parameter;

    private string      out_String;

    private GameDB gameDB;
    private GameStaticDB gameStaticDB;

    private GameOverCaptainNameHandler TitlesHandler;

    void OnLevelLoaded()
    {
        this.gameDB         = Singleton<LevelManager>.Instance.gameDB;
        this.gameStaticDB   = Singleton<LevelManager>.Instance.gameStaticDB;

        this.TitlesHandler = GetComponent<GameOverCaptainNameHandler>();
    }

    public String FillParameters(String description)
    {
        // Tags with no Parameters entry stay in the text unchanged. Replace substitutes every
        // occurrence of a tag, not just the first.
        var tags            = Utils.GetTags(description, '%');
        var builder         = new StringBuilder(description);


        foreach (var curTag in tags)
        {
            //find the corresponding parameter
            var curParam = this.Parameters.FirstOrDefault(p => p.Tag == curTag);
            if (curParam != null)
            {
                curParam.ResolveTagCallback.Invoke();
                // If the callback writes nothing, out_String still holds the previous resolver's
                // text, and that text is inserted.
                builder.Replace(curTag, this.out_String);
            }
        }
        
        return builder.ToString();
    }
    
    public String GetDescription(GameOverSpecsDB.GameOverCondition condition, int parameter)
    {
        this.in_Parameter = parameter;
        // First throws when no description is set for the condition.
        var descr = this.Descriptions.First(d => d.Condition == condition).Description;
        return this.FillParameters(descr);
    }

    public void CaptainName()
    {
        this.out_String     = this.gameDB.Captain.Name;
    }

    public void CurrentDate()
    {
        this.out_String     = Singleton<DBUtils>.Instance.GetFullDateString(this.gameDB.CurrentTime);
    }

    public void CaptainTitle()
    {
        var title = this.TitlesHandler.GetCaptainTitle();
        this.out_String = this.gameStaticDB.GameOverSpecs.CaptainTitles
                .First(c => c.Type == title).Title;
    }

    public void VIPName()
    {
        // Takes the first dead member that counts as a unique character, or an empty string if
        // there is none.
        var member = this.gameDB.DeadMembers.FirstOrDefault(m => Singleton<DBUtils>.Instance.IsUniqueCharacter(m));
        if (member != null)
        {
            this.out_String = member.Name;
        }
        else
        {
            this.out_String = String.Empty;
        }
    }

    public void EnemyType()
    {
        // The parameter passed to ShowGameOver is read here as an actor type, so for this tag it
        // must be a valid ActorType value.
        var type = (NewCombatActorSpec.ActorType)this.in_Parameter;
        var spec = this.CombatSpecs.ActorSpecs.First(a => a.Actor == type);
        this.out_String = spec.DefaultName.ToLower();
    }

	public void SeaName()
	{
		this.out_String = this.gameStaticDB.SeaAreas.SeaAreas.First(a => a.Area == this.gameDB.CurrentSeaArea).CalendarName;
	}
}
