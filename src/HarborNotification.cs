using System;

// Something the navigation report tells on arrival in a harbour, and the building it concerns.
[Serializable]
public class HarborNotification
{
	public enum HarborNotificationType
	{
		UpgradeReadyToInstall = 0
	}

	public HarborNotificationType Type;
	public HarborBackgroundController.HarborItem Building;
	public int MemberIndex = -1;
}
