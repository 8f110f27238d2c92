/*
 * Serializable scene reference holding a scene asset, name and build index, which converts
 * implicitly to its name as a string or its build index as an int, e.g. for
 * SceneManager.LoadScene.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneField {

	[SerializeField]
	private UnityEngine.Object m_SceneAsset;

	[SerializeField]
	private int m_BuildIndex;

	[SerializeField]
	private string m_SceneName = string.Empty;

	public string SceneName {
		get { return m_SceneName; }
	}

	public int BuildIndex {
		get { return m_BuildIndex; }
	}

	public static implicit operator string( SceneField sceneField ) {
		return sceneField.SceneName;
	}

	public static implicit operator int( SceneField sceneField ) {
		return sceneField.BuildIndex;
	}
	
}
