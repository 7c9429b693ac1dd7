/*
 * Holds the sorting orders used for selected and unselected tavern class tabs.
 */
using UnityEngine;

public class TavernClassTabSingleton : Singleton<TavernClassTabSingleton>
{
  public int ZTabSelected;
  public int ZTabUnselected;
  protected TavernClassTabSingleton() { }
}
