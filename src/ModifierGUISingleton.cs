/*
 * Inspector-configured lookup of modifier GUI assets: icons per modifier type, icons per modifier
 * type and whale category, sprites and collider geometry per whale route piece size, plus shared
 * whale area pins, offsets, alphas and z orders. Each lookup method scans its list in order and
 * returns the first entry whose keys match, so a later entry with the same key is never reached.
 * When nothing matches, the returned sprites are null, and callers must handle a missing icon.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ModifierGUIElements
{
    public ModifierInfo.ModifierType Type;
    public Sprite Icon;
    public Sprite SelectedIcon;
    public ModifierAreaInfo[] AreaInfos;
    public int BaseZOrderIcon;
}

[System.Serializable]
public class WhaleModifierGUIElements
{
    public ModifierInfo.ModifierType Type;
    public EnemiesDB.EnemyCategory Enemy; 
    public Sprite Icon;
    public Sprite SelectedIcon;
}

[System.Serializable]
public class WhaleRoutePiece
{
    public WhaleRouteInfo.RoutePieceSize Size;
    public Sprite InactiveUnselectedIcon;
    public Sprite InactiveSelectedIcon;
    public Sprite ActiveUnselectedIcon;
    public Sprite ActiveSelectedIcon;
    public Vector2 ColliderCenter;
    public Vector2 ColliderSize;
    public float AttachmentOffset;
}

public class ModifierGUISingleton : Singleton<ModifierGUISingleton>
{
    public List<ModifierGUIElements> Elements;
    public List<WhaleModifierGUIElements> WhalesElements;
	public List<WhaleRoutePiece> WhaleRouteElements;
	public Vector2 WhaleAreaPinAttachmentOffset;
	public Vector2 WhaleAreaTextOffset;
	public Sprite WhaleMatingAreaPin;
	public Sprite WhaleFeedingAreaPin;
	public Sprite WhaleMigrationRoutePin;
	public float WhaleAreaActiveAlpha;
	public float WhaleAreaInactiveAlpha;

	public int WhaleAreaZOrder;
	public int WhaleRouteZOrder;

    protected ModifierGUISingleton()
    {
    }

    public Sprite GetIcon(ModifierInfo.ModifierType modType)
    {
        foreach (ModifierGUIElements curElem in Elements)
        {
            if (curElem.Type == modType)
            {
                return curElem.Icon;
            }
        }

        return null;
    }

    public Sprite GetSelectedIcon(ModifierInfo.ModifierType modType)
    {
        foreach (ModifierGUIElements curElem in Elements)
        {
            if (curElem.Type == modType)
            {
                return curElem.SelectedIcon;
            }
        }

        return null;
    }

    /// <summary>
    /// Both outputs are cleared first, so an unmatched type yields null for each; the break stops
    /// at the first match, so the results agree with GetIcon and GetSelectedIcon.
    /// </summary>
    public void GetIcons(ModifierInfo.ModifierType modType, out Sprite unselectedIcon, out Sprite selectedIcon)
    {
        unselectedIcon = null;
        selectedIcon = null;

        foreach (ModifierGUIElements curElem in Elements)
        {
            if (curElem.Type == modType)
            {
                unselectedIcon = curElem.Icon;
                selectedIcon = curElem.SelectedIcon;
                break;
            }
        }
    }

    /// <summary>
    /// An entry matches only when both the modifier type and the whale category agree, so a type
    /// listed only for one whale gives null sprites for every other whale.
    /// </summary>
    public void GetIcons(ModifierInfo.ModifierType modType, EnemiesDB.EnemyCategory whaleType, out Sprite unselectedIcon, out Sprite selectedIcon)
    {
        unselectedIcon = null;
        selectedIcon = null;

        foreach (WhaleModifierGUIElements curElem in WhalesElements)
        {
            if (curElem.Type == modType && curElem.Enemy == whaleType)
            {
                unselectedIcon = curElem.Icon;
                selectedIcon = curElem.SelectedIcon;
                break;
            }
        }
    }
}
