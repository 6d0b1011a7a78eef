/*
 * Base component that finds the scene's GameController and MapController in Start. These stay null
 * during Awake, so overrides must call base.Start.
 */
using UnityEngine;

public abstract class GameBehaviour : MonoBehaviour
{
	#region Get/Set

	protected GameController GameController { get; private set; }
	protected MapController MapController { get; private set; }

	#endregion

	#region Events

	protected virtual void Awake()
	{
	}


	protected virtual void Start()
	{
		CatchReferences();
	}
	#endregion

	#region Setup

	private void CatchReferences()
	{
		GameController = FindObjectOfType<GameController>();
		MapController = FindObjectOfType<MapController>();
	}
	#endregion
}
