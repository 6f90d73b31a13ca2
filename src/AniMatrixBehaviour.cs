/*
 * Forwards Unity's Start, Update and FixedUpdate messages to virtual hooks that subclasses
 * override.
 */
using UnityEngine;

public class AniMatrixBehaviour : MonoBehaviour
{
	public virtual void OnStart()
	{}

	public virtual void OnUpdate()
	{}

	public virtual void OnFixedUpdate()
	{}

	private void Start()
	{
		OnStart();
	}

	private void Update()
	{
		OnUpdate();
	}

	private void FixedUpdate()
	{
		OnFixedUpdate();
	}
}
