using System.Text;
using UnityEngine;

/// <summary>
/// The main menu's info box: the game's name and version string, and the release notes of the
/// versions, shown over the menu the first time a version runs (the menu takes no input while they
/// are up). Closing the notes remembers the version and hands the menu back.
/// </summary>
public class InfoBoxGUIManager : GUIManager {

	public enum InfoBoxGUIType {
		CloseButton
	}

	public GameObject[] GUIObjects;
	public MainMenuGUIManager MainMenuGUI;
	public TextMesh VersionText;
	public TextMesh ReleaseNotesText;

	public static readonly string ReleaseNotesSeenKey = "ReleaseNotesSeen";

	VersionManager versionManager;

	void Start() {
		versionManager = FindObjectOfType<VersionManager>();
		if(versionManager == null) {
			return;
		}
		VersionText.text = versionManager.GetGameName() + " " + versionManager.GetCurrentGameVersion();

		if(PlayerPrefs.GetString(ReleaseNotesSeenKey, string.Empty) != versionManager.GetCurrentGameVersion()) {
			ShowGUI();
			MainMenuGUI.OnReleaseNotesAppeared();
		}
	}

	public override void ShowGUI() {
		foreach(GameObject o in GUIObjects) {
			o.SetActive(true);
		}
		Init();
		base.ShowGUI();
	}

	public override void HideGUI() {
		foreach(GameObject o in GUIObjects) {
			o.SetActive(false);
		}
		base.HideGUI();
	}

	public bool OnHover(InfoBoxButtonGUIComponent guiComp) {
		return guiComp.GUIType == InfoBoxGUIType.CloseButton;
	}

	public bool OnClick(InfoBoxButtonGUIComponent guiComp) {
		if(guiComp.GUIType != InfoBoxGUIType.CloseButton) {
			return false;
		}
		if(versionManager != null) {
			PlayerPrefs.SetString(ReleaseNotesSeenKey, versionManager.GetCurrentGameVersion());
		}
		HideGUI();
		MainMenuGUI.OnBack();
		return true;
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp) {
	}

	protected override void UpdateAllGUIComponents() {
	}

	protected override void Init() {
		if(versionManager == null) {
			return;
		}
		StringBuilder notes = new StringBuilder(512);
		foreach(ReleaseNotes release in versionManager.GetReleaseNotes()) {
			notes.AppendLine(versionManager.GetGameVersion(release.MajorVersion, release.MinorVersion));
			foreach(string note in release.Notes) {
				notes.AppendLine("- " + note);
			}
		}
		ReleaseNotesText.text = notes.ToString();
		SetAllComponentsDirty();
	}
}
