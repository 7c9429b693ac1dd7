/*
 * Models a six-sided die and its faces, where each face pairs a face kind with an integer value.
 * Every constructor deep-copies faces, so two dice never share face objects. Roll hands back a
 * copy of one face picked by Utils.GetRandomArrayElement. Prerequisite checks compare face kinds,
 * and they compare values only for Ability faces.
 */
using System;
using UnityEngine;

[Serializable]
public class NewCombatDice
{
    public enum FaceType
    {
        Hunting,
        Sailing,
        Science = 2,
        Crafting,
        CabinBoy,
        Ability,
        Empty
    } 

	public NewCombatDiceFace[] Faces;

    public NewCombatDice()
    {
        Faces = new NewCombatDiceFace[6];
        for (int i = 0; i < 6; i++) {
            Faces[i] = new NewCombatDiceFace();
        }
    }

    /// <summary>
    /// Keeps the other die's face count rather than forcing six.
    /// </summary>
    public NewCombatDice(NewCombatDice other)
    {
        this.Faces = new NewCombatDiceFace[other.Faces.Length];
        for (int i = 0; i < Faces.Length; i++) {
            Faces[i] = new NewCombatDiceFace(other.Faces[i]);
        }
    }

    /// <summary>
    /// Always yields six faces: input past six is dropped and missing slots become Empty, so four
    /// faces leave slots 4 and 5 Empty.
    /// </summary>
    public NewCombatDice(NewCombatDiceFace[] faces)
    {
        this.Faces = new NewCombatDiceFace[6];
        for (int i = 0; i < Faces.Length; i++)
        {
            if (i < faces.Length) {
                Faces[i] = new NewCombatDiceFace(faces[i]);   
            } else {
                Faces[i] = new NewCombatDiceFace();
            }

        }
    }

    /// <summary>
    /// Only Ability faces have their Value compared in IsPrerequisiteSatisfied.
    /// </summary>
    public static bool FaceHasValue(FaceType face)
    {
        return face == FaceType.Ability;
    }

    public void Clear()
    {
        if (this.Faces == null) Faces = new NewCombatDiceFace[6];
        for (int i = 0; i < 6; i++)
        {
            Faces[i] = new NewCombatDiceFace();
        }
    }

    public NewCombatDiceFace Roll()
    {
        // Returns a copy of the picked face, so changing the result does not alter the die.
        return new NewCombatDiceFace(Utils.GetRandomArrayElement(Faces));
    }

    public override string ToString()
    {
        string s = string.Empty;
        for (int i = 0; i < this.Faces.Length; i++)
        {
            s += Faces[i].ToString();
            if (i < Faces.Length - 1) s += " ";
        }
        return s;
    }
}

[Serializable]
public class NewCombatDiceFace
{
	public NewCombatDice.FaceType Face;
	public int Value;

    public NewCombatDiceFace()
    {
        this.Face = NewCombatDice.FaceType.Empty;
        this.Value = 0;
    }

	public NewCombatDiceFace(NewCombatDiceFace other)
	{
        this.Face = other.Face;
        this.Value = other.Value;
	}

    public NewCombatDiceFace(NewCombatDice.FaceType face, int value)
    {
        this.Face = face;
        this.Value = value;
    }

    public NewCombatDiceFace(NewCombatDice.FaceType face)
    {
        this.Face = face;
        this.Value = 0;
    }

	public void Reset() {
		Face = NewCombatDice.FaceType.Empty;
		Value = 0;
	}

	public void Set(NewCombatDice.FaceType face) {
		Face = face;
		Value = 0;
	}

	public void Set(NewCombatDice.FaceType face, int value) {
		Face = face;
		Value = value;
	}

	public void Set(NewCombatDiceFace other) {
		Face = other.Face;
		Value = other.Value;
	}

	/// <summary>
	/// Value is compared only when FaceHasValue is true, so Hunting 2 satisfies a Hunting 5
	/// prerequisite but Ability 2 does not satisfy Ability 5.
	/// </summary>
	public bool IsPrerequisiteSatisfied(NewCombatDiceFace prerequisite) {
		if (prerequisite.Face != Face) return false;	//make sure faces match
		if (NewCombatDice.FaceHasValue(Face)) 			//if relevant, make sure values match too
		{
			if (prerequisite.Value != Value) return false;
		}
		return true;
	}

    public override string ToString()
    {
        // Gives the first letter of the enum name followed by the value, so Ability with 3 gives
        // "A3".
        return Face.ToString()[0] + Value.ToString();
    }
}
