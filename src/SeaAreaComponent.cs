/*
 * Marks one sea area and disables itself on startup; when selected in the editor, it outlines each
 * grid cell of that area, using the area data and grid from the parent's SeaAreasFiller.
 */
using UnityEngine;
using System.Linq;



public class SeaAreaComponent : MonoBehaviour
{
    public SeaAreasDB.SeaAreaType SeaArea;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    void OnDrawGizmosSelected()
    {
        var seaFiller = transform.parent.GetComponent<SeaAreasFiller>();
        var sm = seaFiller.SeaAreas;

        if (seaFiller.SeaAreas == null)
            return;

        // First throws if no entry matches SeaArea.
        var sai = sm.Areas.First(a => a.SeaArea == SeaArea);
        foreach (var cell in sai.Cells)
        {
            var corners = seaFiller.GraphData.Grid.GetCellCorners(cell);
            for (int i = 0; i < corners.Length; i++)
            {
                // The modulo closes each outline: with four corners, i = 3 links corner 3 back to
                // corner 0.
                Gizmos.DrawLine(corners[i], corners[(i + 1) % corners.Length]);
            }
        }

    }

}
