/*
 * Each frame sweeps a 2D box using the inspector-set values and records in RESULT whether the cast
 * hit anything.
 */
using UnityEngine;

public class BoxCastTest : MonoBehaviour {

	public Vector2 origin;
	public Vector2 size;
	public float angle;
	public Vector2 direction;
	public float distance;


	public bool RESULT;

	// Update is called once per frame
	void Update () {



	var hit = Physics2D.BoxCastAll( origin ,size ,angle ,direction ,distance );

		if( hit.Length > 0 )
		{
			RESULT = true;
		}
		else
		{
			RESULT = false;
		}


	}
}
