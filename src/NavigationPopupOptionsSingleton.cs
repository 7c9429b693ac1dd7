/*
 * Scene-wide holder of the two label colors read by NavigationPopupOptionsGUIComponent.Select.
 */
using UnityEngine;

public class NavigationPopupOptionsSingleton : Singleton<NavigationPopupOptionsSingleton> {

    public Color SelectedColor;
    public Color UnselectedColor;

    protected NavigationPopupOptionsSingleton() {
    }
}
