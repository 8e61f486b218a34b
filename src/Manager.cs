using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide manager kept across levels: the release flag (debug logging off when set) and the
/// commands queued to run after a scene.
/// </summary>
public class Manager : MonoBehaviour
{
	public class Command
	{
		public string afterScene;
		public Action action;
	}

	private static Manager instance;

	public static Manager Instance {
		get {
			if (instance == null) {
				new GameObject ("Manager").AddComponent<Manager> ();
			}
			return instance;
		}
	}

	public bool Release;

	public List<Command> commands = new List<Command> ();

	void Awake ()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void RemoveAllCommandsAfterScene (string scene)
	{
		commands.RemoveAll (c => c.afterScene == scene);
	}
}
