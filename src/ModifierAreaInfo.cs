/*
 * Inspector-serializable modifier area settings: material, sprite, animator, sorting offset,
 * attachment transforms.
 */
using UnityEngine;
using System;

[Serializable]
public class ModifierAreaInfo
{
    public Material Material;
    public Sprite AreaSprite;
    public RuntimeAnimatorController AnimatorController;
    public int ZOrderOffset;
    public Transform[] Attachments;
}
