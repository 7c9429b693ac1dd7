using UnityEngine;

public class CSVTest : MonoBehaviour {


	public TextAsset input;

	public void DebugOutputGrid(string[,] grid)
	{
		string textOutput = string.Empty;
		
		// y stops before GetUpperBound(1) while x includes GetUpperBound(0).
		for (int y = 0; y < grid.GetUpperBound(1); y++) {
			
			for (int x = 0; x <= grid.GetUpperBound(0); x++) {
				
				// Append each row and column value to a text string
				textOutput += grid [x, y];
				
				// Append a semicolon after each cell
				textOutput += ";";
			}
			
			// Append a new line after each row
			textOutput += "\n";
		}

		UnityEngine.Debug.Log(textOutput);
	}

	[ContextMenu ("Start CSV Test")]
	void StartTest () {


		// Real time is used so the measurement is unaffected by timeScale.
		var time = Time.realtimeSinceStartup;
		var grid = input.text.SplitCsvGrid();
		UnityEngine.Debug.Log("CSV Grid Generation time: "+ (Time.realtimeSinceStartup - time) + " seconds");

		DebugOutputGrid( grid );
	}
	
}
