/*
 * Holds no state; its constructor and its protected static retrieval method both have empty
 * bodies.
 */
using UnityEngine;

public class StageData
{
	// ================================
	// == Constructors
	// ================================
	
	public StageData()
	{
		
	}

	// ================================
	// == Local Method
	// ================================
	protected static void RetrieveStageData()
	{
		
	}
}
