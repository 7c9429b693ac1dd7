using System;

// The whale kind living in a feeding or mating area modifier. NewsAppearanceOrder orders the
// areas in the news and quests. Stored in ModifierDB.WhalesInAreas.
[Serializable]
public class WhaleTypeInArea : WhalingAreaSpec
{
	public int IDModifier;
	public EnemiesDB.EnemyCategory WhaleType;
	public int NewsAppearanceOrder;
}
