/*
 * Works out at start which game packages are installed, the matching version letter and the Steam
 * beta branch, then logs a session summary and, if ReportGameSessions is set, sends it through
 * BugReporter as a game-started report; OnQuit sends a game-finished report with the same fields
 * plus seconds played. Without Steam integration the letter is fixed and only time, branch and
 * version are reported, flagged anonymous. The letter, MajorVersion, MinorVersion and
 * VersionPattern form the version string, and the branch selects the game name.
 */
using UnityEngine;
using Steamworks;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Release notes for one major.minor version; GetReleaseNotes returns them newest first.
/// </summary>
[System.Serializable]
public class ReleaseNotes {
	public int MajorVersion;
	public int MinorVersion;
	public List<string> Notes;
}

/// <summary>
/// Maps an exact combination of installed package flags to a version letter.
/// </summary>
[System.Serializable]
public class PackageVersionLetter {
	public VersionManager.GamePackage PackageFlag;
	public string Letter;
}

/// <summary>
/// Steam app or DLC id whose installation adds Package to the installed flags.
/// </summary>
[System.Serializable]
public class PackageAppID {
	public VersionManager.GamePackage Package;
	public AppId_t AppID;
}

/// <summary>
/// Links a Steam beta branch name to a GameBranch and the game name used for it.
/// </summary>
[System.Serializable]
public class GameBranchInfo {
	public VersionManager.GameBranch Branch;
	public string BranchName;
	public string GameName;
}

public class VersionManager : MonoBehaviour {

	/// <summary>
	/// Each package is its own bit so installed packages OR into one value; Full and DLC1 give 4 |
	/// 8 = 12.
	/// </summary>
	[Flags]
	public enum GamePackage {
		BetaTest = 1 << 0,
		Demo = 1 << 1,
		Full = 1 << 2,
		DLC1 = 1 << 3,
		DLC2 = 1 << 4,
		DLC3 = 1 << 5,
		DLC4 = 1 << 6,
		DLC5 = 1 << 7,		
	}

	public enum GameBranch {
		Default,
		Dev,
		Beta,
		DevDebug,
	}
	
	public List<ReleaseNotes> Notes;

	public List<PackageVersionLetter> VersionLetters;

	public List<PackageAppID> PackageAppIDs;

	public List<GameBranchInfo> Branches;

	public string DefaultGameName;

	public string VersionPattern;
	public int MajorVersion;
	public int MinorVersion;

	public bool ReportGameSessions;

	public SteamManager Steam;
	public BugReporter BugReporterMan;
	private string currentVersionLetter;
	private GameBranch currentBranch;

	void Start () {
		GamePackage flag = 0;
		
		if(Steam.EnableSteamIntegration) {
			// Returning here leaves currentVersionLetter null, which formats as empty in the
			// version string, and currentBranch at Default.
			if(!SteamManager.Initialized) {
				Debug.Log("Steam not initialized, Avast?");
				return;
			}

			// Each configured id is checked as both app and DLC, and its bit is added when either
			// check is true.
			foreach(PackageAppID p in PackageAppIDs) {
				if(SteamApps.BIsAppInstalled(p.AppID) || SteamApps.BIsDlcInstalled(p.AppID)) {
					flag = flag | p.Package;
				}
			}

			// Only an entry whose PackageFlag equals the whole combination matches; with Full and
			// DLC1 installed only an entry for 12 fits, and no match keeps "XX".
			currentVersionLetter = "XX";
			PackageVersionLetter letter = VersionLetters.FirstOrDefault(v => v.PackageFlag == flag);
			if(letter != null) {
				currentVersionLetter = letter.Letter;
			}


			currentBranch = GameBranch.Default;
			string curBranchName;
			// The branch name, read into a 64-character buffer, is looked up in Branches; a false
			// return or no match keeps Default.
			if(SteamApps.GetCurrentBetaName(out curBranchName, 64)) {
				GameBranchInfo branchInfo = Branches.FirstOrDefault(b => b.BranchName == curBranchName);
				if(branchInfo != null) {
					currentBranch = branchInfo.Branch;
				}
			}

			StringBuilder sb = new StringBuilder(1024);
			sb.AppendLine("CurrentTime: " + DateTime.Now.ToString());
			sb.AppendLine("Steam ID: " + SteamUser.GetSteamID());
			sb.AppendLine("Country: " + SteamUtils.GetIPCountry());
			sb.AppendLine("App ID: " + SteamUtils.GetAppID());
			sb.AppendLine("Persona Name: " + SteamFriends.GetPersonaName());
			sb.AppendLine("User license: " + SteamUser.UserHasLicenseForApp(SteamUser.GetSteamID(), SteamUtils.GetAppID()));
			sb.AppendLine("Subscribed for App: " + SteamApps.BIsSubscribed());
			sb.AppendLine("App Build ID: " + SteamApps.GetAppBuildId());
			sb.AppendLine ("Earliest Purchase Time: " + Utils.UnixTimeStampToDateTime(SteamApps.GetEarliestPurchaseUnixTime(SteamUtils.GetAppID())));
			// Up to 10 depot ids are filled, and only the first numDepots are logged.
			DepotId_t[] depots = new DepotId_t[10];
			uint numDepots = SteamApps.GetInstalledDepots(SteamUtils.GetAppID(), depots, 10);
			for(int i = 0; i < numDepots; ++i) {
				sb.AppendLine("Depot installed: " + depots[i].m_DepotId);
			}

			sb.AppendLine("Current Branch: " + currentBranch);
			sb.AppendLine("Current Version Letter: " + currentVersionLetter);
			sb.AppendLine("Nantucket Version: " + GetCurrentGameVersion());
			
			Debug.Log(sb.ToString());

			// Sent with anonymous false, while the non-Steam path passes true.
			if(ReportGameSessions) {
				BugReporterMan.ReportBugFeedbackBackground(BugReporter.ReportType.GameStarted, false, sb.ToString());	
			}	

	
		}else{
			currentVersionLetter = "a";
			
			currentBranch = GameBranch.Default;
			StringBuilder sb = new StringBuilder(1024);
			sb.AppendLine("CurrentTime: " + DateTime.Now.ToString());
			sb.AppendLine("Current Branch: " + currentBranch);
			sb.AppendLine("Current Version Letter: " + currentVersionLetter);
			sb.AppendLine("Nantucket Version: " + GetCurrentGameVersion());
			
			Debug.Log(sb.ToString());

			if(ReportGameSessions) {
				BugReporterMan.ReportBugFeedbackBackground(BugReporter.ReportType.GameStarted, true, sb.ToString());	
			}	
		}
	}

	public void OnQuit() {
		// Takes the Steam path only when integration is enabled and initialized; otherwise the
		// short report uses whatever letter and branch Start left.
		if(Steam.EnableSteamIntegration && SteamManager.Initialized) {
			
			StringBuilder sb = new StringBuilder(1024);
			sb.AppendLine("CurrentTime: " + DateTime.Now.ToString());
			sb.AppendLine("Steam ID: " + SteamUser.GetSteamID());
			sb.AppendLine("Country: " + SteamUtils.GetIPCountry());
			sb.AppendLine("App ID: " + SteamUtils.GetAppID());
			sb.AppendLine("Persona Name: " + SteamFriends.GetPersonaName());
			sb.AppendLine("Seconds played: " + SteamUtils.GetSecondsSinceAppActive());
			sb.AppendLine("User license: " + SteamUser.UserHasLicenseForApp(SteamUser.GetSteamID(), SteamUtils.GetAppID()));
			sb.AppendLine("Subscribed for App: " + SteamApps.BIsSubscribed());
			sb.AppendLine("App Build ID: " + SteamApps.GetAppBuildId());
			sb.AppendLine ("Earliest Purchase Time: " + Utils.UnixTimeStampToDateTime(SteamApps.GetEarliestPurchaseUnixTime(SteamUtils.GetAppID())));
			DepotId_t[] depots = new DepotId_t[10];
			uint numDepots = SteamApps.GetInstalledDepots(SteamUtils.GetAppID(), depots, 10);
			for(int i = 0; i < numDepots; ++i) {
				sb.AppendLine("Depot installed: " + depots[i].m_DepotId);
			}

			sb.AppendLine("Current Branch: " + currentBranch);
			sb.AppendLine("Current Version Letter: " + currentVersionLetter);
			sb.AppendLine("Nantucket Version: " + GetCurrentGameVersion());

			if(ReportGameSessions) {
				BugReporterMan.ReportBugFeedbackBackground(BugReporter.ReportType.GameFinished, false, sb.ToString());

			}
		}else {
			StringBuilder sb = new StringBuilder(1024);
			sb.AppendLine("CurrentTime: " + DateTime.Now.ToString());
			sb.AppendLine("Current Branch: " + currentBranch);
			sb.AppendLine("Current Version Letter: " + currentVersionLetter);
			sb.AppendLine("Nantucket Version: " + GetCurrentGameVersion());

			if(ReportGameSessions) {
				BugReporterMan.ReportBugFeedbackBackground(BugReporter.ReportType.GameFinished, true, sb.ToString());

			}
		}
	}

	/// <summary>
	/// GetGameVersion passes major, minor and letter as format arguments 0, 1 and 2 of
	/// VersionPattern; a pattern "{0}.{1}{2}" with 1, 4 and "a" gives "1.4a".
	/// </summary>
	public string GetCurrentGameVersion() {
		return GetGameVersion(MajorVersion, MinorVersion);
	}
	
	public string GetGameVersion(int major, int minor) {
		return string.Format(VersionPattern, major.ToString(), minor.ToString(), currentVersionLetter);
	}

	/// <summary>
	/// With Steam integration, First throws InvalidOperationException unless Branches has an entry
	/// for currentBranch, Default included.
	/// </summary>
	public string GetGameName() {
		if(Steam.EnableSteamIntegration) {
			return Branches.First(b => b.Branch == currentBranch).GameName;
		}else{
			return DefaultGameName;
		}
	}

	/// <summary>
	/// Orders by major, then minor, both descending, so 2.0, 1.10 and 1.2 come out in that order.
	/// </summary>
	public ReleaseNotes[] GetReleaseNotes() {
		return Notes.OrderByDescending(n => n.MajorVersion).ThenByDescending(n => n.MinorVersion).ToArray();
	}
}
