using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps every message logged during the session and writes them into LogFileName, the log that
/// bug reports attach.
/// </summary>
public class CustomLogger : MonoBehaviour {

	public string LogFileName = "LogFile.txt";

	private StringBuilder log = new StringBuilder(4096);

	void OnEnable() {
		Application.logMessageReceived += OnLogMessage;
	}

	void OnDisable() {
		Application.logMessageReceived -= OnLogMessage;
	}

	void OnLogMessage(string condition, string stackTrace, LogType type) {
		lock(log) {
			log.Append("[").Append(type).Append("] ").AppendLine(condition);
			if(!string.IsNullOrEmpty(stackTrace) && (type == LogType.Error || type == LogType.Exception)) {
				log.AppendLine(stackTrace);
			}
		}
	}

	public void WriteLogFile() {
		lock(log) {
			File.WriteAllText(LogFileName, log.ToString());
		}
	}
}
