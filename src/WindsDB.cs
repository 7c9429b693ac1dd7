using System;
using System.Collections.Generic;

// The state of each wind of the map in this game. Stored in GameDB.Winds.
[Serializable]
public class WindsDB
{
	public List<Wind> Winds = new List<Wind>();
}
