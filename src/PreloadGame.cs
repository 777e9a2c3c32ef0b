/*
 * Creates the persistent Updater, then loads the scene at build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreloadGame : MonoBehaviour
{
	void Start()
	{
		Updater.Instance.gameObject.SetActive(true);
		SceneManager.LoadScene(1);
	}
}
