/*
 * Serializable issue-report record tracking a compress-then-report stage, plus a separate title
 * and description pair.
 */
using UnityEngine;

using System;

[Serializable]
public class IssueReport {

	public enum IssueReportState {
		NotStarted = 0,
		Compressing = 1,
		Compressed = 2,
		Reporting = 3,
		Reported = 4
	}
	
	public IssueReportState State;
	public string IssueName;

	public bool Processing;
	public BugReporter.ReportType ReportType;

}

public class TitleDescriptionJsonScheme {
	public string Title;
	public string Description;
}
