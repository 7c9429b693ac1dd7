/*
 * Models an attack die of six faces, each Empty, Hunting, Sailing or Special with an int value.
 * Constructors and Roll copy faces into new objects, so dice and rolled faces do not share face
 * instances with their source.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatAttackDice
{
    public CombatAttackDiceFace[] Faces;

    [Serializable]
    public enum FaceType
    {
        Hunting,
        Sailing,
        Special,
        Empty
    }

    public CombatAttackDice()
    {
        Faces = new CombatAttackDiceFace[6];
        for (int i = 0; i < 6; i++)
            Faces[i] = new CombatAttackDiceFace();
    }

    public CombatAttackDice(CombatAttackDice other)
    {
        // Keeps the source's face count rather than forcing six.
        Faces = new CombatAttackDiceFace[other.Faces.Length];
        for (int i = 0; i < Faces.Length; i++)
            Faces[i] = new CombatAttackDiceFace(other.Faces[i]);
    }

    public CombatAttackDice(CombatAttackDiceFace[] faces)
    {
        // Always six faces: shorter input is padded with Empty faces and longer input is cut, so
        // four faces give four copies plus two Empty ones.
        Faces = new CombatAttackDiceFace[6];
        for (int i = 0; i < Faces.Length; i++)
        {
            if (i < faces.Length) Faces[i] = new CombatAttackDiceFace(faces[i]);
            else Faces[i] = new CombatAttackDiceFace();
        }
    }

    public CombatAttackDiceFace Roll()
    {
        // Returns a copy, so the caller may change the rolled face without altering the die.
        return new CombatAttackDiceFace(Utils.GetRandomArrayElement(Faces));
    }

    public override string ToString()
    {
        string str = String.Empty;
        for (int i = 0; i < Faces.Length; i++)
        {
            str += Faces[i].ToString();
            if (i < Faces.Length - 1)
                str += " ";
        }
        return str;
    }

}

[Serializable]
public class CombatAttackDiceFace
{
    public CombatAttackDice.FaceType Face;
    public int Value;

    public CombatAttackDiceFace()
    {
        Face = CombatAttackDice.FaceType.Empty;
        Value = 0;
    }

    public CombatAttackDiceFace(CombatAttackDiceFace other)
    {
        Face = other.Face;
        Value = other.Value;
    }

    public void Reset()
    {
        Face = CombatAttackDice.FaceType.Empty;
        Value = 0;
    }

    public bool AddFace(CombatAttackDice.FaceType face, int value)
    {
        // Hunting and Sailing stack: H2 plus Hunting 1 gives H3, while adding Sailing to H2 fails
        // and returns false.
        if (face == CombatAttackDice.FaceType.Hunting || face == CombatAttackDice.FaceType.Sailing)
        {
            if (this.Face == CombatAttackDice.FaceType.Empty)
            {
                this.Face = face;
                this.Value = value;
                return true;
            }
            else if (this.Face == face)
            {
                this.Value += value;
                return true;
            }
        }
        if (face == CombatAttackDice.FaceType.Special)
        {
            if (this.Face == CombatAttackDice.FaceType.Empty)
            {
                this.Face = face;
                this.Value = value;
                return true;
            }
            else if (this.Face == CombatAttackDice.FaceType.Special)
            {
                // A Special replaces the previous ability rather than adding to it; a Special onto
                // a Hunting or Sailing face, or adding Empty, returns false.
                this.Value = value;
                return true;
            }
        }
        return false;
    }

    public override string ToString()
    {
        //special faces
        if (Face == CombatAttackDice.FaceType.Special)
        {
            return EnumUtil<CombatAbilitySpec.AbilityType>.ToString((CombatAbilitySpec.AbilityType)Value);
        }

        // Prints the first letter of the face type and the value, for example H3, S1 or E0.
        return Face.ToString()[0] + Value.ToString();
    }
}
