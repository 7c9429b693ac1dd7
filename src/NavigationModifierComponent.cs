/*
 * Scene-side view of one map modifier, linked to the game data only through ModifierID. Each frame
 * it moves its collider to the centre of the grid cell under it when AdaptToGrid is set. It then
 * looks up the modifier and shows or hides each attachment from visibility, fog of war, the whale
 * filter and a debug override. SetAlpha fades the main icon and every used attachment.
 */
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

public class NavigationModifierComponent : MonoBehaviour
{
	public int ModifierID;
	public VisibilityGraphData GraphData;
	public Sprite SelectedSprite;
	public Sprite UnselectedSprite;
	public ModifierAttachment[] Attachments;
	public bool AdaptToGrid;
	public GameObject MainImageObject;
	public List<GameObject> AreaObjects;
	public GameObject Blink;

	private GridCell currentCell;

	private void Awake()
	{
		currentCell = null;
	}

	private void UpdateCollider()
	{
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		// The offset is the cell centre minus the object position. For example, an object at (1.2,
		// 0.7) in a cell centred on (1, 1) gives (-0.2, 0.3), so the collider sits on the cell.
		// With no cell the offset is zero.
		coll.offset = currentCell != null ? (Vector2) GraphData.Grid.GetCellCenter(currentCell) - (Vector2) transform.position : Vector2.zero;
	}

	private void Update()
	{
		if (AdaptToGrid)
		{
			currentCell = GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, false);

			UpdateCollider();
		}

		Modifier modifier = Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers.Slinq().FirstOrDefault(m => m.ID == ModifierID);

		if (modifier != null)
		{
			foreach (ModifierAttachment att in Attachments)
			{
				bool areasVisible = true;
				if (ModifierInfo.IsWhalingArea(modifier.Type))
				{
					areasVisible = Singleton<LevelManager>.Instance.gameDB.GUIConfig.WhalesFilterActive;
				}
				
				att.CheckVisibility((modifier.Visible && modifier.FogOfWarVisible && areasVisible)  || Singleton<LevelManager>.Instance.gameStaticDB.Debug.ShowAllModifiers);
			}
		}
	}

	public void SetAlpha(float alpha)
	{
		SpriteRenderer sr = MainImageObject.GetComponent<SpriteRenderer>();
		Color localColor = sr.color;
		localColor.a = alpha;
		sr.color = localColor;

		for (int i = 0; i < Attachments.Length; i++)
		{
			if (Attachments[i].IsUsed())
			{
				SpriteRenderer srAtt = Attachments[i].AttachmentObject.GetComponent<SpriteRenderer>();

				// Attachments with neither a SpriteRenderer nor a TextMesh are left unchanged.
				if (srAtt == null)
				{
					TextMesh tmAtt = Attachments[i].AttachmentObject.GetComponent<TextMesh>();

					if (tmAtt != null)
					{
						localColor = tmAtt.color;
						localColor.a = alpha;
						tmAtt.color = localColor;
					}
				}
				else
				{
					localColor = srAtt.color;
					localColor.a = alpha;
					srAtt.color = localColor;
				}
			}
		}
	}
}
