/*
 * CardInDeck pairs a command type with a count, and NewCombatDeck holds an array of them. The
 * default constructor leaves Cards null.
 */
using System;
[System.Serializable]
public class CardInDeck
{
	public NewCombatCommandSpec.CommandType Command;
	public int Number;

	public CardInDeck()
	{
	}

	public CardInDeck(CardInDeck other)
	{
		this.Command = other.Command;
		this.Number = other.Number;
	}
}

[System.Serializable]
public class NewCombatDeck {
	public CardInDeck[] Cards;

	public NewCombatDeck()
	{
		this.Cards = null;
	}

	public NewCombatDeck(NewCombatDeck other)
	{
		// Creates a new CardInDeck for each entry, so the copy's cards can change without touching
		// the source deck.
		this.Cards = new CardInDeck[other.Cards.Length];
		for(int i=0; i<Cards.Length; i++){
			this.Cards[i] = new CardInDeck(other.Cards[i]);
		}
	}
}
