/*
 * Shifts the sorting order of the child renderers captured in Awake by a multiple of
 * OrderGroupOffset, keeping their relative order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ZOrderController:MonoBehaviour
{
  public int OrderGroupOffset;

  List<int> baseOrders;
  List<Renderer> renderers;

  void Awake()
  {
    renderers = gameObject.GetAllComponentsInChildren<Renderer>().ToList();
    baseOrders = renderers.Select(r => r.sortingOrder).ToList();
  }

  public void SetOrderGroup(int group)
  {
    for (int i = 0; i < renderers.Count; i++)
    {
      // Each order is computed from its base, so repeated calls don't add up. With base 3, offset
      // 100 and group 2 the order becomes 203.
      renderers[i].sortingOrder = baseOrders[i] + group * OrderGroupOffset;
    }
  }
}
