using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton panel listing combat events as rich-text lines, shown at the right edge of the screen
/// while toggled on.
/// </summary>
public class CombatLog : Singleton<CombatLog> {
	public KeyCode ShowHideKey;
	public int PixelsBetweenItems;
	/// <summary>
	/// CommandColor, EntityColor and EffectColor are inserted into "&lt;color=#...ff&gt;", so each
	/// must be six hex digits; the appended "ff" supplies full alpha.
	/// </summary>
	public string CommandColor;
	public string EntityColor;
	public string EffectColor;
	public GUIStyle style;

	List<string> logItems;
	bool showLog;
	int width;
	/// <summary>
	/// Index of the first visible item, kept between 0 and the last item's index by
	/// ClampScrollOffset.
	/// </summary>
	int scrollOffset;


	protected CombatLog() {}


	void Awake() {
		Texture2D black_texture = new Texture2D(1, 1);
		black_texture.SetPixel(1, 1, new Color(0, 0, 0, 0.8f));
		black_texture.Apply();

		// The panel background comes from this texture, so the style must be assigned in the
		// inspector before Awake runs.
		style.normal.background = black_texture;
		
		logItems = new List<string>();
		showLog = false;
		scrollOffset = 0;
	}

	/// <summary>
	/// Screen height minus a 10 px top margin and a 40 px header, in rows. For example, 1080 px at
	/// 20 px per row gives (1080 - 50) / 20 = 51.
	/// </summary>
	int GetMaxItemsToShow() {
		return (int)Mathf.Floor((float)((Screen.height - 10 - 40) / PixelsBetweenItems));
	}

	/// <summary>
	/// The upper bound is the last item's index, so at least one item stays visible. An empty log
	/// gives 0.
	/// </summary>
	void ClampScrollOffset() {
		scrollOffset = Mathf.Clamp(scrollOffset, 0, Mathf.Max(0, logItems.Count - 1));
	}

	/// <summary>
	/// Only items from scrollOffset onward are measured, so the panel width follows the rows
	/// currently in view. Text width plus 50 px of padding, never narrower than 150 px.
	/// </summary>
	void CalcWidth() {
		int maxx = 0;
		for (int i = scrollOffset; i < logItems.Count; ++i) {
			Vector2 str = style.CalcSize(new GUIContent(logItems[i]));
			float nw = str.x + 50;
			if (nw > maxx) {
				maxx = Mathf.RoundToInt(nw);
			}
		}
		width = Mathf.Max(150, maxx);
	}

	void OnGUI() {
		if (showLog) {
			// Width is recomputed every GUI pass because items may be added or scrolled since the
			// last frame.
			CalcWidth();

			GUI.Box(new Rect(Screen.width - width, 10, width - 20, Screen.height - 10), "<b>Combat Log</b>", style);
			// Stops at the end of the list or after one screen of rows, whichever comes first.
			int endOffset = Mathf.Min(logItems.Count, scrollOffset + GetMaxItemsToShow());
			for (int i = scrollOffset; i < endOffset; ++i) {
				// Rows start below the 40 px header and are offset by their position relative to
				// scrollOffset.
				GUI.Label(new Rect(Screen.width - width + 5, 40 + PixelsBetweenItems * (i - scrollOffset), width - 30, PixelsBetweenItems), logItems[i]);
			}
		}
	}

	/// <summary>
	/// Clears all logs
	/// </summary>
	public void ClearLog() {
		logItems.Clear();
	}

	/// <summary>
	/// Adds a simple string
	/// </summary>
	/// <param name="log">Log description</param>
	public void AddStringItem(string log) {
		logItems.Add(log);
	}

	/// <summary>
	/// Adds announcement
	/// </summary>
	/// <param name="log">Log description</param>
	public void AddAnnouncement(string log) {
		// Bold tags make announcements stand out from ordinary event lines.
		string line = "<b>" + log + "</b>";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User used [command]" string
	/// </summary>
	/// <param name="user">Command user</param>
	/// <param name="command">Command</param>
	public void AddUseCommand(CombatEntity user, CombatCommand command) {
		string line = "<color=#" + EntityColor + "ff>" +
						user.Name + "</color> uses <color=#" + 
						CommandColor + "ff>" + command.GetCommandName() + "</color>";
		logItems.Add(line);
	}

	/// <summary>
	/// Logs a command aimed at a position, printed as x and y with two decimals.
	/// </summary>
	public void AddUseCommand(CombatEntity user, CombatCommand command, Vector2 target) {
		string line = "<color=#" + EntityColor + "ff>" +
						user.Name + "</color> uses <color=#" + 
						CommandColor + "ff>" + command.GetCommandName() + "</color> on " +
						target.x.ToString("#0.00") + " " + target.y.ToString ("#0.00");
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User used [command] <b>on</b> Target" string
	/// </summary>
	/// <param name="user">Command user</param>
	/// <param name="command">Command</param>
	/// <param name="target">Command target</param>
	public void AddUseCommand(CombatEntity user, CombatCommand command, CombatEntity target) {
		string line = "<color=#" + EntityColor + "ff>" +
						user.Name + "</color> uses <color=#" + 
						CommandColor + "ff>" + command.GetCommandName() + "</color> on " +
						"<color=#" + EntityColor + "ff>" + 
						target.Name + "</color>";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User used [command] <b>on</b> Target <b>[custom]</b>" string
	/// </summary>
	/// <param name="user">Command user</param>
	/// <param name="command">Command</param>
	/// <param name="target">Command target</param>
	/// <param name="custom">User description</param>
	public void AddUseCommand(CombatEntity user, CombatCommand command, CombatEntity target, string custom) {
		string line = "<color=#" + EntityColor + "ff>" +
						user.Name + "</color> uses <color=#" + 
						CommandColor + "ff>" + command.GetCommandName() + "</color> on " +
						"<color=#" + EntityColor + "ff>" + 
						target.Name + "</color> " + custom;
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User used [command] <b>[custom]</b>" string
	/// </summary>
	/// <param name="user">Command user</param>
	/// <param name="command">Command</param>
	/// <param name="custom">User description</param>
	public void AddUseCommand(CombatEntity user, CombatCommand command, string custom) {
		string line = "<color=#" + EntityColor + "ff>" +
						user.Name + "</color> uses <color=#" + 
						CommandColor + "ff>" + command.GetCommandName() + "</color> " + custom;
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User deals [damage] damage on Target". Doesn't check damage for negative values or 0.
	/// </summary>
	/// <param name="dealer">Damage dealer</param>
	/// <param name="damage">Damage (adds "damage" to end string)</param>
	/// <param name="target">Damage target</param>
	public void AddDamage(CombatEntity dealer, int damage, CombatEntity target) {
		string line = "<color=#" + EntityColor + "ff>" +
						dealer.Name + "</color> deals " + damage + " damage on " +
						"<color=#" + EntityColor + "ff>" + 
						target.Name + "</color>";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User deals critical damage"
	/// </summary>
	/// <param name="dealer">Damage dealer</param>
	public void AddCritical(CombatEntity dealer) {
		string line = "<color=#" + EntityColor + "ff>" +
						dealer.Name + "</color> deals critical damage";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "User misses target"
	/// </summary>
	/// <param name="dealer">Damage dealer</param>
	public void AddMiss(CombatEntity dealer) {
		string line = "<color=#" + EntityColor + "ff>" +
						dealer.Name + "</color> misses target";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "Target has effect" event
	/// </summary>
	/// <param name="target">Effect target</param>
	/// <param name="effect">Effect</param>
	public void AddEffect(CombatEntity target, CombatEffect effect) {
		string line = "<color=#" + EntityColor + "ff>" +
						target.Name + "</color> gets <color=#" +
						EffectColor + "ff>" + effect.GetEffectName() + "</color>";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "Entity 1 collides with Entity 2" string
	/// </summary>
	/// <param name="entity1">First entity</param>
	/// <param name="entity2">Second entity</param>
	public void AddCollision(CombatEntity entity1, CombatEntity entity2) {
		string line = "<color=#" +
						EntityColor + "ff>" + entity1.Name + "</color> collides with " +
						"<color=#" + EntityColor + "ff>" + entity2.Name + "</color>";
		logItems.Add(line);
	}

	/// <summary>
	/// Adds the "Entity [customString]" string
	/// </summary>
	/// <param name="target">Entity using custom effect</param>
	/// <param name="customString">Custom string</param>
	public void AddCustom(CombatEntity target, string customString) {
		string line = "<color=#" + EntityColor + "ff>" +
						target.Name + "</color> " + customString;
		logItems.Add(line);
	}

	void Update() {
		if (Input.GetKeyDown(ShowHideKey)) {
			showLog = !showLog;
			// Opening jumps to the newest items. With 60 items and 51 rows the offset becomes 9.
			// With fewer items than rows it goes negative and is clamped to 0.
			scrollOffset = logItems.Count - GetMaxItemsToShow();
			ClampScrollOffset();
		}
		if (showLog) {
			// Scrolling the wheel up moves the offset toward newer items. Each frame with wheel
			// input moves it by one row.
			if (Input.GetAxis("Mouse ScrollWheel") > 0.0f) {
				scrollOffset += 1;
			} else if (Input.GetAxis("Mouse ScrollWheel") < 0.0f) {
				scrollOffset -= 1;
			}
			ClampScrollOffset();
		}
	}
}
